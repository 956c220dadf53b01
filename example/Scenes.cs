using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

// The host's part that Unity's scene files play: builds, in code, the objects of each scene the game
// loads, with the fields the scripts use and the buttons wired as the inspector would wire them.
public static class Scenes
{
    public const string PaidProduct = "section2";
    public static readonly Sprite CompletedSprite = new Sprite { name = "completed" };

    public static void Build(Scene scene, LoadSceneMode mode)
    {
        Camera();
        switch (scene.name)
        {
            case "MainMenu": MainMenu(); break;
            case "TrophyRoom": TrophyRoom(); break;
            case "Section1": Section(scene.name, 3); break;
            default: if (scene.name.StartsWith("Level")) Level(); break;
        }
    }

    public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y);
        return gameObject;
    }

    public static T Find<T>(string name = null) where T : Object =>
        Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(o => name == null || o.name == name);

    public static T Add<T>(string name, Transform parent = null) where T : Component => Make(name, parent).AddComponent<T>();

    public static Button Button(string name, Transform parent, UnityAction onClick = null, bool active = true)
    {
        var button = Add<Button>(name, parent);
        if (onClick != null) button.onClick.AddListener(onClick);
        button.gameObject.SetActive(active);
        return button;
    }

    public static Collider2D Collider(GameObject gameObject, float width, float height)
    {
        var collider = gameObject.AddComponent<Collider2D>();
        collider.size = new Vector2(width, height);
        return collider;
    }

    public static Rigidbody2D Body(GameObject gameObject, RigidbodyType2D type, float mass = 1)
    {
        var body = gameObject.AddComponent<Rigidbody2D>();
        body.bodyType = type;
        body.mass = mass;
        return body;
    }

    // Where the main camera shows a world point on the screen.
    public static Vector2 ScreenPoint(Vector3 world)
    {
        var camera = UnityEngine.Camera.main;
        var unit = 2 * camera.orthographicSize / Screen.height;
        var at = world - camera.transform.position;
        return new Vector2(Screen.width / 2f + at.x / unit, Screen.height / 2f + at.y / unit);
    }

    static Camera Camera()
    {
        var camera = Add<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        return camera;
    }

    static void MainMenu()
    {
        var menu = Make("Menu").AddComponent<MainMenu>();
        menu.MenuAnimator = menu.gameObject.AddComponent<Animator>();
        menu.Particles = Add<ParticleSystem>("Particles", menu.transform);
        menu.Particles.Play();
        menu.MainCanvas = Add<Canvas>("MainCanvas", menu.transform);
        menu.MainCanvas.gameObject.AddComponent<CanvasGroup>();
        menu.ConfigCanvas = Add<Canvas>("ConfigCanvas", menu.transform);
        menu.ConfigCanvas.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        Button("Start", menu.MainCanvas.transform, menu.StartGame);
        Button("Settings", menu.MainCanvas.transform, menu.ShowConfig);
        Button("Erase", menu.ConfigCanvas.transform, menu.WipeSaveData);
        Button("Back", menu.ConfigCanvas.transform, menu.HideConfig);

        var music = Make("Music");
        music.AddComponent<AudioSource>().clip = new AudioClip { name = "theme" };
        music.AddComponent<AudioLowPassFilter>();
        music.AddComponent<MusicSelection>();
    }

    static void TrophyRoom()
    {
        Make("TrophyRoom").AddComponent<TrophyRoom>();
        NPSettings.Billing.Products = new[]
        {
            new BillingProduct { ProductIdentifier = "remove_ads", LocalizedPrice = "$0.99" },
            new BillingProduct { ProductIdentifier = PaidProduct, LocalizedPrice = "$1.99" }
        };
        var iap = Make("IAP").AddComponent<IAP>();
        var ui = Add<CanvasGroup>("UI", iap.transform);
        var panel = Make("Panel", ui.transform);
        foreach (var product in NPSettings.Billing.Products)
        {
            var id = product.ProductIdentifier;
            Add<TextMeshProUGUI>("price", Make(id, panel.transform).transform);
            Button("buy", panel.transform.Find(id), () => iap.BuyItem(id));
        }
        Button("restore", ui.transform, iap.RestorePurchases);
        Add<CanvasGroup>("LoadingScreen", iap.transform);

        foreach (var (section, product) in new[] { ("Section1", ""), ("Section2", PaidProduct) })
        {
            var trophy = Make(section).AddComponent<Trophy>();
            trophy.LevelPicker = section;
            trophy.RequiresIAP = product;
            trophy.InAppPurchaseObj = iap;
            trophy.TrophyEmpty = Add<Image>("TrophyEmpty", trophy.transform);
            trophy.TrophyFull = Add<Image>("TrophyFull", trophy.transform);
            trophy.Particles = Add<ParticleSystem>("Particles", trophy.transform);
            trophy.ProgressTest = Add<TextMeshProUGUI>("Progress", trophy.transform);
            Button("enter", trophy.transform, trophy.EnterSection);
        }
    }

    // A level picker with its levels in a row, 8 units apart, each connected to the next.
    public static void Section(string section, int levelCount)
    {
        var picker = Make("LevelPicker").AddComponent<LevelPicker>();
        picker.TheCamera = Object.FindObjectOfType<Camera>();
        picker.ParticleSystem = Make("Particles", picker.transform);
        picker.ParticleSystem.AddComponent<ParticleSystem>();
        picker.SectionIndicator = Add<TextMeshProUGUI>("SectionIndicator", picker.transform);
        picker.RightCameraLimit = 8 * (levelCount - 1);
        var canvas = Make("Canvas", picker.transform);
        Button("remove_ads_button", canvas.transform);
        Button("back", canvas.transform, picker.BackToTrophyRoom);

        var connector = Host.Prefab("LevelConnector");
        connector.AddComponent<LineRenderer>();
        var levels = new List<Level>();
        for (var i = 1; i <= levelCount; i++)
        {
            var level = Make("Level" + i, null, 8 * (i - 1)).AddComponent<Level>();
            level.LevelName = section + "-" + i;
            level.SceneName = "Level" + i;
            level.SwingGoal = 3;
            level.TimeGoal = 10;
            level.LevelEnabled = i == 1;
            level.Text = Make("Text", level.transform);
            level.Text.AddComponent<TextMesh>();
            level.Mask = Make("Mask", level.transform);
            level.LevelProgress = Make("LevelProgress", level.transform);
            var progress = level.LevelProgress.AddComponent<ProgressIndicator>();
            progress.CompletedIndicatorSprite = CompletedSprite;
            progress.CompletedIndicator = Add<SpriteRenderer>("Completed", level.LevelProgress.transform).gameObject;
            progress.TimeIndicator = Add<SpriteRenderer>("Time", level.LevelProgress.transform).gameObject;
            progress.SwingsIndicator = Add<SpriteRenderer>("Swings", level.LevelProgress.transform).gameObject;
            level.ConnectorContainer = Make("Connectors", level.transform);
            level.LevelConnector = connector;
            level.LevelBody = Body(Make("LevelBody", level.transform), RigidbodyType2D.Dynamic);
            level.LevelBody.drag = 5;
            level.LevelBody.gameObject.AddComponent<DistanceJoint2D>();
            Collider(Make("Collider", level.transform), 2, 2).gameObject.tag = "Level";
            level.ConnectedLevels = new List<GameObject>();
            if (i > 1) levels[i - 2].ConnectedLevels.Add(level.gameObject);
            levels.Add(level);
        }
    }

    // A level: the body hangs at the origin under a kinematic wall at y = 10; the finish is below it at y = -30.
    static void Level()
    {
        var camera = Object.FindObjectOfType<Camera>();
        camera.gameObject.AddComponent<CameraFollow>();

        var playerBody = Make("PlayerBody");
        playerBody.tag = "PlayerBody";
        playerBody.AddComponent<PlayerBody>();
        Body(playerBody, RigidbodyType2D.Kinematic, 100);
        Collider(playerBody, 1, 1);

        var wall = Make("Wall", null, 0, 10);
        Body(wall, RigidbodyType2D.Kinematic);
        Collider(wall, 40, 1);
        Collider(Make("Finish", null, 0, -30), 4, 4).gameObject.tag = "Finish";

        var hook = Host.Prefab("RopeHook");
        Body(hook, RigidbodyType2D.Kinematic);
        hook.AddComponent<DistanceJoint2D>();
        hook.AddComponent<RelativeJoint2D>();
        hook.AddComponent<RopeHook>();
        var node = Host.Prefab("RopeNode");
        Body(node, RigidbodyType2D.Dynamic);
        node.AddComponent<DistanceJoint2D>();

        var player = Make("Player").AddComponent<Player>();
        player.gameObject.AddComponent<LineRenderer>();
        player.PlayerBody = playerBody;
        player.RopeHook = hook;
        player.RopeNode = node;
        player.CompletedIndicatorSprite = CompletedSprite;
        var ui = player.transform;
        player.TimeText = Add<TextMeshProUGUI>("Time", ui);
        player.SwingText = Add<TextMeshProUGUI>("Swings", ui);
        player.LevelNameText = Add<TextMeshProUGUI>("LevelName", ui);
        player.Background = Add<Image>("Background", ui);
        player.Indicators = Add<CanvasGroup>("Indicators", ui);
        player.TimeIndicator = Add<Image>("TimeIndicator", player.Indicators.transform);
        player.SwingIndicator = Add<Image>("SwingIndicator", player.Indicators.transform);
        player.TimeGoalText = Add<TextMeshProUGUI>("TimeGoal", player.Indicators.transform);
        player.SwingGoalText = Add<TextMeshProUGUI>("SwingGoal", player.Indicators.transform);
        player.BestTimeLabel = Add<TextMeshProUGUI>("BestTimeLabel", player.Indicators.transform);
        player.BestSwingsLabel = Add<TextMeshProUGUI>("BestSwingsLabel", player.Indicators.transform);
        player.BestTimeText = Add<TextMeshProUGUI>("BestTime", player.Indicators.transform);
        player.BestSwingsText = Add<TextMeshProUGUI>("BestSwings", player.Indicators.transform);
        player.PlayButton = Button("Play", ui);
        player.RemoveAdsButton = Button("RemoveAds", ui);
        player.NextButton = Button("Next", ui, null, false);
        player.ReplayButton = Button("Replay", ui);
        player.MapButton = Button("Map", ui, null, false);
        foreach (var button in new[] { player.ReplayButton, player.MapButton })
        {
            button.gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<RectTransform>();
        }
    }
}
