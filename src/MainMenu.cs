/*
 * Runs the main menu. Start loads remote settings, and the config coroutines fade between the main
 * and config canvases in 0.05 alpha steps per frame. A save wipe needs a native confirmation
 * dialog first. StartGame plays the menu animation, then loads TrophyRoom after 1.5 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins.UI;

public class MainMenu : MonoBehaviour {

	public Animator MenuAnimator;
	public ParticleSystem Particles;

	public Canvas MainCanvas;
	public Canvas ConfigCanvas;

    public void Start() {
        AppController.LoadRemoteSettings();
    }

	public void ShowConfig() {
		MenuAnimator.Play("play");

		StartCoroutine(WaitToShowConfig());
	}

    /// <summary>
    /// The wait lets the "play" animation start before the canvases swap, and the fade-in takes
    /// about 20 frames.
    /// </summary>
    IEnumerator WaitToShowConfig() {
		yield return new WaitForSeconds(0.3f);

        MainCanvas.GetComponent<CanvasGroup>().alpha = 0f;
        CanvasGroup ConfigGroup = ConfigCanvas.GetComponent<CanvasGroup>();

		while (ConfigGroup.alpha < 1.0f) {
			ConfigGroup.alpha += 0.05f;
			yield return ConfigGroup.alpha;
		}
	}

    public void HideConfig() {
        StartCoroutine(WaitToHideConfig());
	}

    IEnumerator WaitToHideConfig() {
        CanvasGroup ConfigGroup = ConfigCanvas.GetComponent<CanvasGroup>();
        while (ConfigGroup.alpha > 0.0f) {
			ConfigGroup.alpha -= 0.05f;
			yield return ConfigGroup.alpha;
		}
        
		// Setting the values explicitly after the loop makes the final alphas exact, whatever
		// rounding the 0.05 steps left behind.
		ConfigCanvas.GetComponent<CanvasGroup>().alpha = 0f;
		MainCanvas.GetComponent<CanvasGroup>().alpha = 1f;

		MenuAnimator.Play("back");
	}

    #region Config
    public void WipeSaveData() {
        
        // Show confirmation first
        string[] buttonNames = { "Delete", "Cancel"};
        NPBinding.UI.ShowAlertDialogWithMultipleButtons("Erase Game Data?", "Are you sure you want to erase your game data? You will lose all progress in floof!", buttonNames, (string buttonPressed) => {
            // Only the "Delete" label wipes data; "Cancel" does nothing.
            if (buttonPressed == "Delete") {
                // User has permission to delete
                AppController.WipeSaveData();
            }
		});
    }
    #endregion

	#region Start Game

    public void StartGame() {
		Particles.Stop();
		MenuAnimator.Play("play");

		StartCoroutine(LoadTrophyRoom());
	}

	IEnumerator LoadTrophyRoom() {
		yield return new WaitForSeconds(1.5f);

		SceneManager.LoadScene("TrophyRoom");
	}

	#endregion
}
