/*
 * Shows one level node on a picker map and also runs in edit mode. Start registers the node with
 * AppController, loads its saved state into the three goal indicators, joins its body to the
 * connected levels and spawns a line renderer for each link. Update keeps those lines on the
 * moving bodies and swings the progress indicator around the node based on the camera offset.
 * OnRenderObject keeps the label and mask in step with LevelName and LevelEnabled.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Level : MonoBehaviour {

	public string LevelName = "X";
	public int SwingGoal = 1;
	public float TimeGoal = 5f;
    public bool LevelEnabled;
	public string SceneName;
	public GameObject Text;
	public GameObject Mask;
    public GameObject LevelProgress;

	public GameObject ConnectorContainer;
    public GameObject LevelConnector;
    public Rigidbody2D LevelBody;
	public List<GameObject> ConnectedLevels;

    public LevelStruct LevelData;
    
    private List<LineRenderer> _lineRenderers = new List<LineRenderer>();

    void Start() {
        // A LevelEnabled already set true in the inspector is kept; only a false value is replaced
        // by the saved state.
        LevelData = AppController.RegisterLevel(this, true);

        if (!LevelEnabled) {
            LevelEnabled = LevelData.LevelEnabled;
        }

        LevelProgress.GetComponent<ProgressIndicator>().SetCompleted(LevelGoal.Level, LevelData.LevelCompleted);
        LevelProgress.GetComponent<ProgressIndicator>().SetCompleted(LevelGoal.Swings, LevelData.SwingCompleted);
        LevelProgress.GetComponent<ProgressIndicator>().SetCompleted(LevelGoal.Time, LevelData.TimeCompleted);

        DistanceJoint2D myJoint = LevelBody.GetComponent<DistanceJoint2D>();


        foreach (GameObject level in ConnectedLevels) {
            if (!level) {
                return;
            }

			// The body has one DistanceJoint2D, so with several connected levels it ends up joined
			// to the last one in the list.
			myJoint.connectedBody = level.GetComponent<Level>().LevelBody;


            GameObject connector = Instantiate(LevelConnector);
            connector.transform.parent = ConnectorContainer.transform;
            LineRenderer line = connector.GetComponent<LineRenderer>();
            line.SetPositions(new Vector3[] {transform.position, level.transform.position});
            _lineRenderers.Add(line);
        }
	}

    public void Update() {
        LevelBody.transform.eulerAngles = new Vector3(0, 0, 0);

        // Index i pairs each line with ConnectedLevels[i] because both lists are filled in the
        // same loop order.
        for (int i = 0; i < _lineRenderers.Count; i++) {
            _lineRenderers[i].SetPositions(new Vector3[] {LevelBody.transform.position, ConnectedLevels[i].GetComponent<Level>().LevelBody.transform.position} );
        }

        // Worked example: with the camera 10 units to the right, X = 80 and clampedX = 80. The
        // angle is then 170°, the indicator sits near (2.95, -0.52) and alpha is 5/80 = 0.0625.
        // With X = 0, it sits at (0, -3), directly below, at full alpha.
        float X = (Camera.main.transform.position.x - transform.position.x) * 8f;
        float clampedX = X;

        if (clampedX > 180.0f) {
            clampedX = 180.0f;
        }
        if (clampedX < -180.0f) {
            clampedX = -180.0f;
        }
        
        float angle = (clampedX + 90) * Mathf.Deg2Rad;
        float alpha = 1.0f;

        if (!LevelEnabled) {
            alpha = 0.0f;
        } else if (!Mathf.Approximately(X, 0)) {
            // Alpha falls with distance from the camera, and for |X| under 5 it goes above 1.
            alpha = 5.0f / Mathf.Abs(X);
        }

        LevelProgress.transform.localEulerAngles = new Vector3(0f, 0f, clampedX);
        LevelProgress.transform.localPosition = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * -3f;
        LevelProgress.GetComponent<ProgressIndicator>().SetAlpha(alpha);
    }

    /// <summary>
    /// A random push of up to 100 per axis, used as tap feedback; LevelPicker calls this even for
    /// disabled levels.
    /// </summary>
    public void LevelSelected() {
        Vector2 force = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		LevelBody.AddForce(force * 100);
    }

    void OnRenderObject() {
		Text.GetComponent<TextMesh>().text = LevelName;
        if (LevelEnabled) {
            Mask.transform.localPosition = new Vector3(5.0f, 0.0f, 0.0f);
        } else {
            Mask.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }
}
