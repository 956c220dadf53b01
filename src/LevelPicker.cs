/*
 * Controls the level picker scene. Start restores the camera to the last tapped level if the
 * player is returning to the same section, shows section progress and hides the remove-ads button
 * once it is owned. Update selects a tapped enabled level and enters it on release unless the
 * finger dragged away. Dragging pans the camera with decaying inertia, clamped to the limits, and
 * the particles follow it.
 */
using UnityEngine;
using System;
using VoxelBusters.NativePlugins.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class LevelPicker : MonoBehaviour {

    public Camera TheCamera;
	public float CameraOrthoSize = 5.0f;
    public GameObject ParticleSystem;
    public TextMeshProUGUI SectionIndicator;

    public float LeftCameraLimit;
    public float RightCameraLimit;

    private Vector3 _lastTouchPosition; 
    private float _delta;
    private float _initialMouseDown;
    /// <summary>
    /// When set, Update eases the camera toward this x instead of using drag inertia; every press
    /// clears it.
    /// </summary>
    private float? _camDestination;
    private Level _selectedLevel;

    private void Start() {
        AppController.SetInLevel(false);

        string sceneName = SceneManager.GetActiveScene().name;
        // The stored position is the x of the last tapped level, and it is reused only in the
        // section scene where it was saved.
        if (AppController.LastLevelPickerPosition != null && AppController.LastSectionName == sceneName) {
            var pos = TheCamera.transform.position;
            TheCamera.transform.position = new Vector3((float)AppController.LastLevelPickerPosition, pos.y, pos.z);
        }

        int sectionProgress = AppController.GetSectionProgress(sceneName);
        // The section total is fixed at 60 in this label.
        SectionIndicator.text = sectionProgress + " / 60";
        
        // Do IAP stuff
        if (AppController.HasIAP("remove_ads")) {
            transform.Find("Canvas").Find("remove_ads_button").gameObject.SetActive(false);
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            BackToTrophyRoom();
        }

        if (Input.GetMouseButtonDown(0)) {
            _camDestination = null;

            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            Collider2D col = Physics2D.OverlapPoint(worldPoint);
            _lastTouchPosition = Input.mousePosition;
            _initialMouseDown = _lastTouchPosition.x;

            // A press on any collider returns early, which skips that frame's camera update.
            if (col) {
                if (col.gameObject.CompareTag("Level")) {
                    // The level's collider sits on a child, so the Level component is read from
                    // its parent.
                    Level level = col.gameObject.transform.parent.gameObject.GetComponent<Level>();

                    if (!level) {
                        return;
                    }

                    level.LevelSelected();
                    if (!level.LevelEnabled) {
                        return;
                    }
                    _selectedLevel = level;
                    AppController.LastLevelPickerPosition = col.gameObject.transform.position.x;
                    AppController.LastSectionName = SceneManager.GetActiveScene().name;
                }
                return;
            }
        }

        // The level is entered on a later release, and only if the drag check has not cleared the
        // selection.
        if (_selectedLevel && Input.GetMouseButtonUp(0)) {
            AppController.EnterLevel(_selectedLevel.SceneName);
            SceneManager.LoadScene(_selectedLevel.SceneName);
        }

        if (Input.GetMouseButton(0)) {
            // 100 pixels of drag gives a delta of 1 world unit, and the camera moves opposite to
            // the drag.
            _delta = (Input.mousePosition.x - _lastTouchPosition.x) * 0.01f;

            // Moving more than 5 pixels from the press point cancels the selection, so a pan does
            // not open a level.
            if (Math.Abs(Input.mousePosition.x - _initialMouseDown) > 5) {
                _selectedLevel = null;
            }

            _lastTouchPosition = Input.mousePosition;
        }
            

        Vector3 camPos = TheCamera.transform.position;
        Vector3 targetPos = camPos;

        if (_camDestination == null) {
            targetPos = new Vector3(camPos.x - _delta, camPos.y, camPos.z);
            // Inertia decays each frame; at 60 fps about 95% of the delta remains per frame.
            _delta = Mathf.Lerp(_delta, 0, Time.deltaTime * 3f);
        } else {
            Vector3 cameraGoal = new Vector3((float)_camDestination, camPos.y, camPos.z);
            targetPos = Vector3.Lerp(camPos, cameraGoal, Time.deltaTime * 5f);
        }
        
        if (targetPos.x < LeftCameraLimit) {
            targetPos = new Vector3(LeftCameraLimit, targetPos.y, targetPos.z);
        }

        if (targetPos.x > RightCameraLimit) {
            targetPos = new Vector3(RightCameraLimit, targetPos.y, targetPos.z);
        }

        TheCamera.transform.position = targetPos;
        ParticleSystem.transform.position = new Vector3(targetPos.x, targetPos.y, 0.0f);
    }

    public void BackToTrophyRoom() {
        SceneManager.LoadScene("TrophyRoom");
    }

    void DetailsPlayButtonClicked()
	{
        SceneManager.LoadScene(_selectedLevel.SceneName);
	}
}
