/*
 * Shows one level section's trophy and progress. Start hides the text and both trophy images, then
 * writes "progress / 60" and shows the full trophy at 60. Update fades in the empty trophy and
 * text, then plays the particles once. EnterSection loads the section's scene, or requests billing
 * products while a required purchase is missing.
 */
using UnityEngine;
using VoxelBusters.AssetStoreProductUtility;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class Trophy : MonoBehaviour {
    public Image TrophyEmpty;
    public Image TrophyFull;
    public ParticleSystem Particles;
    public TextMeshProUGUI ProgressTest;
    public string LevelPicker;
    public string RequiresIAP = string.Empty;

    public IAP InAppPurchaseObj;
    
    private float _initAlpha;
    private bool _done;

    public void EnterSection() {
        // An empty LevelPicker marks a tile with no section, so nothing loads.
        if (LevelPicker == string.Empty) {
            return;
        }

        if (RequiresIAP != string.Empty && !AppController.HasIAP(RequiresIAP)) {
            InAppPurchaseObj.RequestBillingProducts();
            return;
        }

        SceneManager.LoadScene(LevelPicker);
    }
    
    // Start is called before the first frame update
    void Start() {
        ProgressTest.color = new Color(1f, 1f, 1f, 0f);
        TrophyEmpty.color = new Color(1f, 1f, 1f, 0f);
        TrophyFull.color = new Color(1f, 1f, 1f, 0f);
        
        if (LevelPicker == string.Empty) {
            return;
        }
        
        var progress = AppController.GetSectionProgress(LevelPicker);
        
        ProgressTest.text = progress + " / 60";
        
        if (progress == 60) {
            TrophyFull.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    // Update is called once per frame
    void Update() {
        if (_done) {
            return;
        }
        
        // Alpha grows by elapsed seconds, so the fade takes about one second.
        _initAlpha += Time.deltaTime;

        TrophyEmpty.color = new Color(1f, 1f, 1f, _initAlpha);
        // The text stops at 0.8 of the trophy's alpha, e.g. 0.8 when the trophy reaches 1.
        ProgressTest.color = new Color(1f, 1f, 1f, _initAlpha * 0.8f);

        if (_initAlpha <= 1f) return;

        Particles.Play();
        // Stops further colour writes, so Play runs only once.
        _done = true;
    }
}
