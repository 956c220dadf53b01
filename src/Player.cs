/*
 * Runs one rope-swing level: Start fills the overlay from AppController's current level record,
 * throws an opening rope along StartRopeDirection and subscribes to PlayerBody's finish and
 * gravity-zone events. Update does nothing while an ad plays; otherwise it starts the run on a
 * fresh press, throws a rope toward the pointer while the button is held, draws the line through
 * hook, nodes and body, and destroys the rope on release. When a hook connects, HookConnected
 * chains DistanceJoint2D nodes from hook to body, and FixedUpdate pushes the body with a gravity
 * direction that the zone events switch.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class Player : MonoBehaviour
{
    public LayerMask RopeCollisionLayer;

    public GameObject PlayerBody;
    public GameObject RopeHook;
    public GameObject RopeNode;
    public TextMeshProUGUI TimeText;
    public TextMeshProUGUI SwingText;
    public TextMeshProUGUI LevelNameText;
    public Button ReplayButton;
    public Button NextButton;
    public Button MapButton;
    public Button PlayButton;
    public Button RemoveAdsButton;

    public UnityEngine.UI.Image Background;
    public CanvasGroup Indicators;
    public UnityEngine.UI.Image TimeIndicator;
    public UnityEngine.UI.Image SwingIndicator;
    public TextMeshProUGUI TimeGoalText;
    public TextMeshProUGUI SwingGoalText;
    public TextMeshProUGUI BestTimeLabel;
    public TextMeshProUGUI BestSwingsLabel;
    public TextMeshProUGUI BestTimeText;
    public TextMeshProUGUI BestSwingsText;
    
    public Sprite CompletedIndicatorSprite;

    /// <summary>
    /// Number of intermediate rope nodes; HookConnected splits the rope into HookNodeCount + 1
    /// equal segments.
    /// </summary>
    public int HookNodeCount = 2;

    public Vector2 StartRopeDirection = Vector2.up;

    private GameObject _currentHook;
    private LineRenderer _lineRenderer;
    /// <summary>
    /// Rope nodes in order from hook to body; Update reads them to draw the line and destroys them
    /// when the rope is dropped.
    /// </summary>
    private List<GameObject> _hookNodes = new List<GameObject>();

    /// <summary>
    /// Set by the first HookConnected call for the current hook, so later trigger hits of that hook
    /// add no swings or nodes; cleared whenever the rope is destroyed.
    /// </summary>
    private bool _hookConnected;
    /// <summary>
    /// True once the run may begin: set by PlayLevel, or directly in Start when the level was
    /// already started.
    /// </summary>
    private bool _isPlaying;
    /// <summary>
    /// True after the first press of the run; gates the timer and the switch to dynamic physics.
    /// </summary>
    private bool _started;
    /// <summary>
    /// Set whenever the button is up; a press only starts the run after a release, so a press still
    /// held from the Play button is ignored.
    /// </summary>
    private bool _fingerLiftedAtStart;

    private GameObject _finishGameObject;
    private bool _isFinished;

    /// <summary>
    /// Direction of the custom gravity applied in FixedUpdate; zones replace it, and it returns to
    /// straight down when the last zone is left.
    /// </summary>
    private Vector2 _gravity = new Vector2(0, -1);

    /// <summary>
    /// Count of gravity zones the body is currently inside.
    /// </summary>
    private int _enteredAntiGrav;

    private int _swingCount;
    private float _totalTime;

    /// <summary>
    /// Copy of AppController.IsPlayingAd as of the latest Update; BackToMap checks this copy.
    /// </summary>
    private bool _playingAd;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        // Editor-only ray, five units long, showing the opening rope direction.
        Gizmos.DrawRay(transform.position, StartRopeDirection * 5f);
    }

    // Start is called before the first frame update
    public void Start()
    {
        AppController.SetInLevel(true);
        AppController.IsHanging = true;
        // When CheckAds returns true, LevelStarted is cleared, so the overlay with the Play button
        // is shown below instead of going straight into play.
        if (AppController.CheckAds())
            AppController.LevelStarted = false;

        if (AppController.HasIAP("remove_ads"))
        {
            RemoveAdsButton.gameObject.SetActive(false);
        }

        _finishGameObject = GameObject.FindGameObjectWithTag("Finish");
        _lineRenderer = GetComponent<LineRenderer>();
        // Hook, HookNodeCount nodes and body; Update replaces this count on every frame it draws.
        _lineRenderer.positionCount = HookNodeCount + 2;

        // The opening rope is thrown while the body is not yet dynamic; when it connects,
        // HookConnected makes the body dynamic so it hangs from the rope.
        ThrowRope(StartRopeDirection);

        PlayerBody.GetComponent<PlayerBody>().FinishReached += FinishReached;
        PlayerBody.GetComponent<PlayerBody>().EnteredGrav += EnteredGrav;
        PlayerBody.GetComponent<PlayerBody>().LeftGrav += LeftGrav;

        ReplayButton.onClick.AddListener(ReplayLevel);
        MapButton.onClick.AddListener(BackToMap);
        PlayButton.onClick.AddListener(PlayLevel);
        NextButton.onClick.AddListener(NextLevel);

        TimeGoalText.text = AppController.GetTimeGoal().ToString("F1");
        SwingGoalText.text = AppController.GetSwingGoal().ToString();
        LevelNameText.text = AppController.CurrentLevelStruct().LevelName;

        // A null best value means no result is recorded yet, so its label and text are hidden.
        if (AppController.CurrentLevelStruct().BestTime != null)
        {
            BestTimeText.text = AppController.CurrentLevelStruct().BestTime.Value.ToString("F1");
        }
        else
        {
            BestTimeText.alpha = 0;
            BestTimeLabel.alpha = 0;
        }

        if (AppController.CurrentLevelStruct().BestSwings != null)
        {
            BestSwingsText.text = AppController.CurrentLevelStruct().BestSwings.Value.ToString();
        }
        else
        {
            BestSwingsLabel.alpha = 0;
            BestSwingsText.alpha = 0;
        }
        
        // A fresh entry shows the dimmed overlay and waits for PlayLevel; otherwise the overlay is
        // skipped and play is enabled at once.
        if (!AppController.LevelStarted)
        {
            ReplayButton.gameObject.SetActive(false);
            TimeText.gameObject.SetActive(false);
            SwingText.gameObject.SetActive(false);
            Background.color = new Color(0.0f, 0.0f, 0.0f, 0.9f);

            var levelStruct = AppController.CurrentLevelStruct();
            
            Analytics.CustomEvent("enteredLevel", new Dictionary<string, object>
            {
                {"level", levelStruct.SceneName},
                {"completed", levelStruct.LevelCompleted},
                {"timeGoal", levelStruct.TimeCompleted},
                {"swingGoal", levelStruct.SwingCompleted},
                {"numberOfTries", levelStruct.NumberOfTries},
            });
        }
        else
        {
            Background.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            Indicators.alpha = 0;
            RemoveAdsButton.gameObject.SetActive(false);
            ReplayButton.gameObject.SetActive(true);
            PlayButton.gameObject.SetActive(false);
            _isPlaying = true;
        }

        if (AppController.CurrentLevelStruct().TimeCompleted)
        {
            TimeIndicator.sprite = CompletedIndicatorSprite;
        }

        if (AppController.CurrentLevelStruct().SwingCompleted)
        {
            SwingIndicator.sprite = CompletedIndicatorSprite;
        }
    }

    private void FixedUpdate()
    {
        // Once MakePlayerPhysicsWork has set gravityScale to zero, this force replaces Unity's
        // gravity: each physics step adds _gravity times 1300, and FinishReached sets _gravity to
        // zero.
        PlayerBody.GetComponent<Rigidbody2D>().AddForce(_gravity * 1300);
    }

    private void EnteredGrav(Vector2 dir)
    {
        Debug.Log(dir);
        // The last zone entered wins: entering a second zone overrides the first zone's direction.
        _enteredAntiGrav++;
        _gravity = dir;
    }

    private void LeftGrav()
    {
        _enteredAntiGrav--;

        // Gravity returns to straight down only when no zone remains. Example: enter A, enter B,
        // leave B gives a count of 1, so the direction stays B's.
        if (_enteredAntiGrav == 0)
        {
            _gravity = new Vector2(0, -1);
        }
    }

    private void PlayLevel()
    {
        // Ignores the click until Update has seen the button up.
        if (!_fingerLiftedAtStart) return;

        Background.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        Indicators.alpha = 0;
        RemoveAdsButton.gameObject.SetActive(false);
        ReplayButton.gameObject.SetActive(true);
        PlayButton.gameObject.SetActive(false);
        TimeText.gameObject.SetActive(true);
        SwingText.gameObject.SetActive(true);
        // Cleared so the press that hit Play must be released before Update starts the run.
        _fingerLiftedAtStart = false;
        AppController.LevelStarted = true;
        _isPlaying = true;
    }

    private void NextLevel()
    {
        if (AppController.IsPlayingAd())
            return;

        AppController.EnterNextLevel();
    }
    
    private void ReplayLevel()
    {
        if (AppController.IsPlayingAd())
            return;
        
        AppController.IsHanging = true;
        SceneManager.LoadScene(
            SceneManager.GetActiveScene().name
        );
    }

    private void BackToMap()
    {
        // Uses the flag cached by Update, while NextLevel and ReplayLevel ask AppController
        // directly.
        if (_playingAd)
            return;
        
        SceneManager.LoadScene(AppController.CurrentLevelStruct().SectionName);
    }

    private IEnumerator HandleFinish()
    {
        // Two-second pause after the body disappears before results are recorded and the menu
        // appears.
        yield return new WaitForSeconds(2.0f);

        // Results go to AppController before the menu below reads the level record back.
        AppController.MarkSwingCount(_swingCount);
        AppController.CompleteLevelGoal(LevelGoal.Level);
        
        AppController.MarkTime(_totalTime);

        // Moves the Replay button to the screen center at 125 by 125 and makes it transparent for
        // the fade-in.
        var replayButtonRect = ReplayButton.GetComponent<RectTransform>();
        replayButtonRect.anchorMin = new Vector2(0.5f, 0.5f);
        replayButtonRect.anchorMax = new Vector2(0.5f, 0.5f);
        replayButtonRect.localPosition = Vector2.zero;
        replayButtonRect.sizeDelta = new Vector2(125, 125);
        ReplayButton.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 0.0f);

        // Next is offered only when the level record names a following level.
        if (AppController.CurrentLevelStruct().NextLevel != null)
            NextButton.gameObject.SetActive(true);
        
        MapButton.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 0.0f);
        MapButton.gameObject.SetActive(true);

        if (!AppController.HasIAP("remove_ads"))
            RemoveAdsButton.gameObject.SetActive(true);

        
        if (AppController.CurrentLevelStruct().TimeCompleted)
        {
            TimeIndicator.sprite = CompletedIndicatorSprite;
        }

        if (AppController.CurrentLevelStruct().SwingCompleted)
        {
            SwingIndicator.sprite = CompletedIndicatorSprite;
        }

        if (AppController.CurrentLevelStruct().BestTime != null)
        {
            BestTimeText.text = AppController.CurrentLevelStruct().BestTime.Value.ToString("F1");
            BestTimeText.alpha = 1;
            BestTimeLabel.alpha = 1;
        }
        else
        {
            BestTimeText.alpha = 0;
            BestTimeLabel.alpha = 0;
        }

        if (AppController.CurrentLevelStruct().BestSwings != null)
        {
            BestSwingsText.text = AppController.CurrentLevelStruct().BestSwings.Value.ToString();
            BestSwingsText.alpha = 1;
            BestSwingsLabel.alpha = 1;
            
        }
        else
        {
            BestSwingsLabel.alpha = 0;
            BestSwingsText.alpha = 0;
        }
        
        float elapsedTime = 0f;
        
        // Fades the background to 0.9 alpha, and the buttons and indicators to full, over 0.2
        // seconds of frame time; at 60 frames per second that is about twelve frames.
        while (elapsedTime < 0.2f)
        {
            Background.color = new Color(0.0f, 0.0f, 0.0f, Mathf.Lerp(0, 0.9f, elapsedTime / 0.2f));
            ReplayButton.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, Mathf.Lerp(0, 1, elapsedTime / 0.2f));
            MapButton.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, Mathf.Lerp(0, 1, elapsedTime / 0.2f));
            Indicators.alpha = Mathf.Lerp(0, 1, elapsedTime / 0.2f);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        // The loop stops before the ratio reaches 1, so the final values are set explicitly.
        Background.color = new Color(0.0f, 0.0f, 0.0f, 0.9f);
        ReplayButton.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 1f);
        MapButton.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 1f);
        Indicators.alpha = 1;
    }

    // Update is called once per frame
    public void Update()
    {
        // While an ad plays, nothing else runs: no input, no timer and no rope updates.
        if (AppController.IsPlayingAd())
        {
            _playingAd = true;
            return;
        }

        _playingAd = false;
        
        // Escape goes through BackToMap, which loads the current level's section scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackToMap();
        }
        
        if (_isFinished)
        {
            // The line renderer's enabled flag shows whether the rope has been torn down yet, so
            // this block runs only on the first finished frame.
            if (_lineRenderer.enabled)
            {
                _lineRenderer.enabled = false;
                Destroy(_currentHook);

                for (int i = 0; i < _hookNodes.Count; i++)
                {
                    Destroy(_hookNodes[i]);
                }

                _hookConnected = false;
                _hookNodes.Clear();
            }

            var dir = _finishGameObject.transform.position - PlayerBody.transform.position;

            var normDir = dir.normalized;
            var distance = dir.magnitude;
            var rb = PlayerBody.GetComponent<Rigidbody2D>();
            // A pull of 2000 toward the finish minus 50 times the velocity; the velocity term
            // damps the motion as the body closes in.
            Vector2 force = normDir * 2000;
            rb.AddForce(force - rb.velocity * 50);
            // Scale follows the distance, capped at 1: at 0.5 units the body is drawn at half
            // size.
            float scaleFactor = distance;
            if (scaleFactor > 1)
            {
                scaleFactor = 1;
            }

            PlayerBody.transform.localScale = new Vector2(scaleFactor, scaleFactor);
            
            // Below 0.1 units the body is hidden; the activeSelf check makes this start
            // HandleFinish only once.
            if (PlayerBody.activeSelf && scaleFactor < 0.1)
            {
                PlayerBody.SetActive(false);
                StartCoroutine(HandleFinish());
                return;
            }

            return;
        }


        // The timer counts only from the first press.
        if (_started) 
        {
            _totalTime += Time.deltaTime;
            TimeText.text = _totalTime.ToString("F1");
        }

        if (!Input.GetMouseButton(0))
        {
            _fingerLiftedAtStart = true;
        }

        // Starts the run on a press that follows a release, once play is enabled: the try is
        // counted and the body gets physics.
        if (_isPlaying && Input.GetMouseButton(0) && _fingerLiftedAtStart && !_started)
        {
            AppController.IsHanging = false;
            _started = true;
            AppController.IncrementTries();
            MakePlayerPhysicsWork();
        }
        
        // Before the run starts, the opening rope is kept even without a press; after that a rope
        // exists only while the button is held.
        if (Input.GetMouseButton(0) || !_started)
        {
            // A new rope is thrown from the body toward the pointer only when no hook exists, so
            // holding the button keeps the same rope.
            if (_currentHook == null)
            {
                var mousePos = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition);
                var playerPos = (Vector2) PlayerBody.transform.position;
                var dir = (mousePos - playerPos).normalized;
                _lineRenderer.enabled = true;
                ThrowRope(dir);
            }

            // Each gap between consecutive rope points gets this many interpolated points.
            const int pointsBetweenNodes = 1;
            float separationFactor = 1.0f / (pointsBetweenNodes + 1);

            var lineRendererNodeCount = 2 + _hookNodes.Count;
            // The total is 2 * points - 1: with two nodes, 4 rope points become 7 line points
            // (hook, mid, node, mid, node, mid, body); before any nodes exist, 3.
            lineRendererNodeCount += (lineRendererNodeCount * pointsBetweenNodes) - 1;

            Vector3[] positions = new Vector3[lineRendererNodeCount];

            _lineRenderer.positionCount = lineRendererNodeCount;

            // Local positions are used because the hook and nodes are parented to this transform.
            positions[0] = _currentHook.transform.localPosition;
            positions[lineRendererNodeCount - 1] = PlayerBody.transform.localPosition;

            for (var i = 0; i < _hookNodes.Count; i++)
            {
                var nodePos = _hookNodes[i].transform.localPosition;
                for (int j = 1; j <= pointsBetweenNodes; j++)
                {
                    // The stride i * 2 equals 1 + pointsBetweenNodes only while that constant is
                    // 1.
                    positions[j + i * 2] = Vector3.Lerp(positions[i * 2], nodePos, separationFactor);
                }

                positions[(i + 1) * (1 + pointsBetweenNodes)] = nodePos;
            }

            // The last gap, from the final node (or from the hook when there are no nodes) to the
            // body, gets its midpoint here, because the loop fills only gaps that end at a node.
            positions[lineRendererNodeCount - 2] = Vector3.Lerp(positions[lineRendererNodeCount - 3], positions[lineRendererNodeCount - 1], 0.5f);

            _lineRenderer.SetPositions(positions);
        }
        else
        {
            // Releasing drops the rope: the hook and nodes are destroyed and _hookConnected is
            // cleared, so the next hook's connection counts as a swing.
            _lineRenderer.enabled = false;
            Destroy(_currentHook);

            for (int i = 0; i < _hookNodes.Count; i++)
            {
                Destroy(_hookNodes[i]);
            }

            _hookConnected = false;
            _hookNodes.Clear();
        }
    }

    private void FinishReached()
    {
        // Update takes over from here; zero gravity and a drag of 2 leave the finish pull acting
        // on the body.
        _isFinished = true;
        _gravity = Vector2.zero;
        PlayerBody.GetComponent<Rigidbody2D>().drag = 2f;
    }

    private void ThrowRope(Vector2 dir)
    {
        var playerPos = (Vector2) PlayerBody.transform.position;

        // The hook starts at the body, is parented under this object and flies at 80 units per
        // second along dir.
        _currentHook = Instantiate(RopeHook, playerPos, Quaternion.identity);
        _currentHook.transform.parent = transform;
        var gameObjectRigidBody = _currentHook.GetComponent<Rigidbody2D>();

        gameObjectRigidBody.velocity = dir * 80;

        // Each hook gets its own subscription; RopeHook raises it on trigger contact.
        _currentHook.GetComponent<RopeHook>().HookConnected += HookConnected;
    }

    private void MakePlayerPhysicsWork()
    {
        var playerRigidBody = PlayerBody.GetComponent<Rigidbody2D>();
        // Dynamic with zero gravityScale, so Unity's gravity does not act and FixedUpdate's force
        // replaces it.
        playerRigidBody.bodyType = RigidbodyType2D.Dynamic;
        playerRigidBody.gravityScale = 0;
    }

    private void HookConnected()
    {
        // RopeHook raises this on every trigger entry, so only the first one counts.
        if (_hookConnected) return;

        _hookConnected = true;



        // The opening rope connects before the run starts; it makes the body hang but is not
        // counted as a swing.
        if (!_started)
        {
            MakePlayerPhysicsWork();
        }
        else
        {
            _swingCount++;

            SwingText.text = _swingCount.ToString();
        }


        var hookPos = (Vector2) _currentHook.transform.position;
        var playerPos = (Vector2) PlayerBody.transform.position;
        var hookToPlayerDir = (playerPos - hookPos).normalized;

        // The rope length is one unit less than the hook-to-body distance and is split into
        // HookNodeCount + 1 equal segments. Example: a distance of 10 with 2 nodes gives 9 / 3 =
        // 3, which puts nodes 3 and 6 units from the hook.
        float distBetweenHookPoints =
            Vector2.Distance(_currentHook.transform.position, PlayerBody.transform.position) - 1;
        float ropeNodeDistance = distBetweenHookPoints / (HookNodeCount + 1);

        var hookJoint = _currentHook.GetComponent<DistanceJoint2D>();
        hookJoint.distance = ropeNodeDistance;


        // Each iteration connects the previous joint to the new node, building a hook, node, node
        // chain.
        DistanceJoint2D prevJoint = hookJoint;
        var nodePosition = hookPos;

        for (var i = 0; i < HookNodeCount; i++)
        {
            nodePosition += hookToPlayerDir * ropeNodeDistance;

            var hookNode = Instantiate(RopeNode, nodePosition, Quaternion.identity);
            hookNode.transform.parent = transform;
            var nodeJoint = hookNode.GetComponent<DistanceJoint2D>();

            nodeJoint.distance = ropeNodeDistance;

            var rigidBody = hookNode.GetComponent<Rigidbody2D>();

            prevJoint.connectedBody = rigidBody;

            prevJoint = nodeJoint;
            _hookNodes.Add(hookNode);
        }

        // The last joint, which is the hook's own when HookNodeCount is 0, ties the chain to the
        // body.
        prevJoint.connectedBody = PlayerBody.GetComponent<Rigidbody2D>();
    }
}
