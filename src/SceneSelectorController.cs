/*
 * Runs the level map. Start centers the camera on FirstSceneButton, and each click is tested
 * against 2D colliders. Clicking a SceneSelector marker moves the camera and the play button to it
 * and stores its LevelScene; clicking the play button loads the stored scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSelectorController : MonoBehaviour
{
    public GameObject FirstSceneButton;
    public GameObject PlayLevelButton;

    private string _selectedLevel;
    
    void Start()
    {
        moveToSceneSelector(FirstSceneButton);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0)){

            // Check the position of the mouse when the Left mouse button is clicked.
            // Store click position in 'touchPos'
            var touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Only a collider at the clicked world point counts; clicks on empty space do nothing.
            var overlap = Physics2D.OverlapPoint(touchPos);
            if (overlap)
            {
                if (overlap.gameObject.CompareTag("SceneSelector"))
                {
                    moveToSceneSelector(overlap.gameObject);
                }
                else if (overlap.gameObject.CompareTag("SceneSelectorPlayButton"))
                {
                    // _selectedLevel is set in Start, so a selection exists from the first frame.
                    SceneManager.LoadScene(_selectedLevel);
                }
            }
        }
    }

    private void moveToSceneSelector(GameObject gameObject)
    {
        Camera.main.transform.position = new Vector3(
            gameObject.transform.position.x,
            gameObject.transform.position.y,
            Camera.main.transform.position.z);

        // The play button goes two units below the marker and keeps its own z.
        PlayLevelButton.transform.position = new Vector3(
            gameObject.transform.position.x,
            gameObject.transform.position.y - 2,
            PlayLevelButton.transform.position.z
        );
        
        _selectedLevel = gameObject.GetComponent<SceneSelector>().LevelScene;
    }
}
