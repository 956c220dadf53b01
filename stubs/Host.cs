// Stand-in for Unity's host side, in one place: what the engine, the player's finger and keys, the
// physics engine, the ad player and the phone's dialogs do to the game. The example and the tests
// play that part through these calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static string DataPath = ".";
        public static bool DebugBuild;
        public static int ScreenWidth = 1080, ScreenHeight = 1920;
        public static readonly List<string> BuiltInShaders = new List<string>();
        public static readonly Dictionary<string, int> RemoteValues = new Dictionary<string, int>();
        public static readonly List<string> Log = new List<string>();
        public static readonly List<AlertDialog> Dialogs = new List<AlertDialog>();

        // One frame: Start, FixedUpdate, physics, Update, coroutines, OnRenderObject, destroys, scene load.
        public static void Frame(float deltaTime = 1 / 60f) => Engine.Frame(deltaTime);

        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            for (var t = deltaTime / 2; t < seconds; t += deltaTime) Frame(deltaTime);
        }

        // A builder for an object that stays out of the scene until instantiated.
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        // The finger down (or held, and moved) at a screen point.
        public static void Touch(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            Input.down |= !Input.held;
            Input.held = true;
        }

        public static void Release()
        {
            Input.up |= Input.held;
            Input.held = false;
        }

        public static void Key(KeyCode key, bool held = true)
        {
            if (held && Input.Keys.Add(key)) Input.KeysDown.Add(key);
            if (!held) Input.Keys.Remove(key);
        }

        // A tap on a button that is on screen.
        public static void Click(UI.Button button)
        {
            if (button.isActiveAndEnabled) button.onClick.Invoke();
        }

        public static void Trigger(GameObject receiver, Collider2D other, bool enter = true) =>
            receiver.SendMessage(enter ? "OnTriggerEnter2D" : "OnTriggerExit2D", other);

        // The player presses a button of the newest open dialog that has it.
        public static void Answer(string button)
        {
            var dialog = Dialogs.Last(d => d.Buttons.Contains(button));
            Dialogs.Remove(dialog);
            dialog.OnCompletion(button);
        }

        public static void CloseAd() => Advertisement.isShowing = false;

        // Back to a freshly started engine: no objects, scene, input, prefs, dialogs or subscribers.
        public static void Reset()
        {
            Engine.Objects.ForEach(Object.Destroy);
            Engine.DestroyPending();
            Engine.Coroutines.Clear();
            Engine.FrameCount = 0;
            Engine.Clock = 0;
            SceneManager.Clear();
            RemoteSettings.Clear();
            Input.held = Input.down = Input.up = false;
            Input.Keys.Clear();
            Input.KeysDown.Clear();
            PlayerPrefs.Values.Clear();
            RemoteValues.Clear();
            BuiltInShaders.Clear();
            Log.Clear();
            Dialogs.Clear();
            Advertisement.isShowing = false;
            Advertisement.shownCount = 0;
            NPBinding.Billing = new Billing();
            NPSettings.Billing.Products = new BillingProduct[0];
            DebugBuild = false;
        }
    }
}
