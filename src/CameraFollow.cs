/*
 * Moves and zooms an orthographic camera each frame once the level has started. After the player
 * finishes, it eases toward the object tagged Finish and zooms in to size 5. Otherwise the first
 * CameraFocus in range pulls the camera to the midpoint between that focus and the player, and
 * with no focus in range it follows the player. The player, the finish object and the foci are
 * found once in Start, so foci created later are ignored.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    public float SizeBase = 12f;

    [SerializeField]
    public float BoundarySize = 5f;

    private GameObject _player;
    private Camera _cameraComponent;
    private Rigidbody2D _playerRigidBody;
    private GameObject _finish;

    private CameraFocus[] _cameraFocuses;

    void Start () {
        _finish = GameObject.FindWithTag("Finish");
        _player = FindObjectOfType<PlayerBody>().gameObject;
        _cameraComponent = GetComponent<Camera>();
        _playerRigidBody = _player.GetComponent<Rigidbody2D>();
        _cameraFocuses = FindObjectsOfType(typeof(CameraFocus)) as CameraFocus[];
    }

    // Update is called once per frame
    void Update () {
        if (!AppController.LevelStarted)
        {
            return;
        }

        // While hanging the factor is fixed at 50; otherwise it is speed plus 5, so a speed of 10
        // gives 15. It sets the follow rate and the zoom when no focus applies.
        var speedFactor = AppController.IsHanging ? 50 : _playerRigidBody.velocity.magnitude + 5;
       
        Vector3 cameraNewPosition;
        float cameraNewOrthoSize;

        if (_player.GetComponent<PlayerBody>().IsFinished)
        {
            cameraNewPosition = new Vector3(_finish.transform.position.x, _finish.transform.position.y, transform.position.z);
            // Each frame moves a share of 2 times deltaTime of the remaining distance, so the
            // motion slows as the camera nears the target.
            transform.position = Vector3.Lerp(transform.position, cameraNewPosition, 2 * Time.deltaTime);
            cameraNewOrthoSize = 5;
        }
        else
        {
            Vector3? newFocusPosition = GetFocusPosition(out cameraNewOrthoSize);
            if (newFocusPosition != null)
            {
                transform.position = Vector3.Lerp(transform.position, newFocusPosition.Value, 2 * Time.deltaTime);
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, GetNewCameraPosition(), speedFactor * 0.1f * Time.deltaTime);
            }

            // GetFocusPosition reports 0 when no focus applies, so a size under 1 switches to the
            // speed-based size: SizeBase 12 with a factor of 50 gives 17.
            if (System.Math.Abs(cameraNewOrthoSize) < 1)
            {
                
                cameraNewOrthoSize = SizeBase + (speedFactor * 0.1f);
            }
        }


        // The size eases at the same rate in every branch, so zoom changes are never instant.
        _cameraComponent.orthographicSize = Mathf.Lerp(_cameraComponent.orthographicSize, cameraNewOrthoSize, 2 * Time.deltaTime);
    }

    /// <summary>
    /// Returns the midpoint between the first qualifying focus and the player, together with the
    /// size to use, or null and size 0 when no focus qualifies. Foci are tried in the order
    /// FindObjectsOfType returned them.
    /// </summary>
    Vector3? GetFocusPosition(out float orthoSize)
    {
        foreach (var focus in _cameraFocuses)
        {
            var focusGO = focus.gameObject;
            // A zero DirectionLimit skips the side checks; otherwise the player must be on the
            // indicated side of every limited axis.
            if (focus.DirectionLimit != Vector2.zero)
            {
                if (focus.DirectionLimit.x > 0 && focusGO.transform.position.x + focus.LimitOffset.x > _player.transform.position.x)
                {
                    continue;
                }

                if (focus.DirectionLimit.x < 0 && focusGO.transform.position.x + focus.LimitOffset.x < _player.transform.position.x)
                {
                    continue;
                }

                if (focus.DirectionLimit.y > 0 && focusGO.transform.position.y + focus.LimitOffset.y > _player.transform.position.y)
                {
                    continue;
                }

                if (focus.DirectionLimit.y < 0 && focusGO.transform.position.y + focus.LimitOffset.y < _player.transform.position.y)
                {
                    continue;
                }
            }

            orthoSize = focus.MaxOrthoSize;
            float cameraVerticalSize = orthoSize;
            // Reach is MaxOrthoSize vertically and that value scaled by the aspect ratio
            // horizontally; size 25 at 16:9 reaches 25 up or down and about 44 sideways.
            float cameraHorizontalSize = orthoSize * Screen.width / Screen.height;
            float playerDistanceY = Mathf.Abs(focusGO.transform.position.y - _player.transform.position.y);
            float playerDistanceX = Mathf.Abs(focusGO.transform.position.x - _player.transform.position.x);

            if (playerDistanceY < cameraVerticalSize && playerDistanceX < cameraHorizontalSize)
            {
                Vector3 middlePosition = Vector3.Lerp(focusGO.transform.position, _player.transform.position, 0.5f);
                // Both distances are scaled by height over width, the smaller one is taken, and
                // the result is floored at OrthoSize. Distances of 9 and 16 at 16:9 give about 5.1
                // and 9, so an OrthoSize of 18 is used.
                float cameraVerticalSizeNeeded = playerDistanceY * Screen.height / Screen.width;
                float cameraHorizontalSizeNeeded = playerDistanceX * Screen.height / Screen.width;
                orthoSize = Mathf.Max(focus.OrthoSize, Mathf.Min(cameraHorizontalSizeNeeded, cameraVerticalSizeNeeded));

                return new Vector3(middlePosition.x, middlePosition.y, transform.position.z);
            }
        }

        orthoSize = 0;

        return null;
    }

    Vector3 GetNewCameraPosition()
    {
        var playerPosition = _player.transform.position;
        var newPosition = new Vector3(playerPosition.x, playerPosition.y, transform.position.z);

        return newPosition;
    }
}
