using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static Scenes;

// The start: does Unity's part for one short session of the game, from the main menu through a level and
// back to its map, giving the input a player gives and printing what each screen shows.
// Progress is kept in the folder given as the first argument, else save/ here.
Host.DataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
Directory.CreateDirectory(Host.DataPath);
SceneManager.sceneLoaded += Scenes.Build;
SceneManager.LoadScene("MainMenu");
Run(0.1f);
Show("Main menu");

Click(Find<Button>("Start"));
Run(3);
Show("Start -> trophy room");

Click(Find<Trophy>("Section1").transform.Find("enter").GetComponent<Button>());
Run(0.1f);
Show("Section1");

Tap(Find<Level>("Level1").transform.position);
Run(0.1f);
Show("Tap Level1");

Click(Find<Button>("Play"));
Run(0.1f);
Show("Play");

Hold(0.3f);
Hold(0.5f);
Show("Two throws of the rope");

for (var t = 0f; t < 10 && !Object.FindObjectOfType<Player>().MapButton.isActiveAndEnabled; t += 0.1f) Run(0.1f);
Run(0.3f);
Show("The body reaches the finish");

Click(Find<Button>("Map"));
Run(0.1f);
Show("Map");

// The host's frames; where the physics engine would see a contact, it delivers the trigger: a flying hook
// reaching the wall, the body reaching the finish.
static void Run(float seconds)
{
    for (var t = 0f; t < seconds; t += 1 / 60f)
    {
        Host.Frame();
        if (Object.FindObjectOfType<Player>() is Player player && player)
        {
            var wall = Find<Collider2D>("Wall");
            foreach (var hook in Object.FindObjectsOfType(typeof(RopeHook)).Cast<RopeHook>())
                if (hook.transform.position.y >= wall.transform.position.y - 0.5f && hook.GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                    Host.Trigger(hook.gameObject, wall);
            var finish = Find<Collider2D>("Finish");
            if (!player.PlayerBody.GetComponent<PlayerBody>().IsFinished && Vector2.Distance(player.PlayerBody.transform.position, finish.transform.position) < 2)
                Host.Trigger(player.PlayerBody, finish);
        }
    }
}

static void Click(Button button)
{
    Console.WriteLine($"> tap {button.name}");
    Host.Click(button);
}

// A tap on what the main camera shows at a world point.
static void Tap(Vector3 world)
{
    var point = Scenes.ScreenPoint(world);
    Console.WriteLine($"> tap at {(Vector2)world}");
    Host.Touch(point.x, point.y);
    Run(0.05f);
    Host.Release();
    Run(0.05f);
}

// The finger held up and to the right of the body, then lifted.
static void Hold(float seconds)
{
    Console.WriteLine($"> hold for {seconds} s");
    Host.Touch(Screen.width * 0.75f, Screen.height * 0.9f);
    Run(seconds);
    Host.Release();
    Run(0.1f);
}

static void Show(string step)
{
    Console.WriteLine($"== {step}: scene {SceneManager.GetActiveScene().name}");
    if (Object.FindObjectOfType<MainMenu>() is MainMenu menu)
    {
        var music = Object.FindObjectOfType<MusicSelection>();
        Console.WriteLine($"   menu {menu.MainCanvas.GetComponent<CanvasGroup>().alpha:F1}, settings {menu.ConfigCanvas.GetComponent<CanvasGroup>().alpha:F1}; " +
                          $"music {music.GetComponent<AudioSource>().clip.name}, low-pass {music.GetComponent<AudioLowPassFilter>().cutoffFrequency}");
    }
    foreach (var trophy in Object.FindObjectsOfType(typeof(Trophy)).Cast<Trophy>())
        Console.WriteLine($"   trophy {trophy.LevelPicker}: {trophy.ProgressTest.text}{(trophy.RequiresIAP != "" ? ", needs " + trophy.RequiresIAP : "")}");
    if (Object.FindObjectOfType<LevelPicker>() is LevelPicker picker)
    {
        Console.WriteLine($"   section progress {picker.SectionIndicator.text}");
        foreach (var level in Object.FindObjectsOfType(typeof(Level)).Cast<Level>())
        {
            Console.WriteLine($"   {level.LevelName} ({level.SceneName}): {(level.LevelEnabled ? "open" : "locked")}{Done(level.LevelProgress)}");
        }
    }
    if (Object.FindObjectOfType<Player>() is Player p)
    {
        Console.WriteLine($"   {p.LevelNameText.text}: time goal {p.TimeGoalText.text}, swing goal {p.SwingGoalText.text}, " +
                          $"best time {(p.BestTimeText.alpha > 0 ? p.BestTimeText.text : "-")}, best swings {(p.BestSwingsText.alpha > 0 ? p.BestSwingsText.text : "-")}");
        Console.WriteLine($"   overlay {p.Background.color.a:F1}; time {Shown(p.TimeText)}, swings {Shown(p.SwingText)}; " +
                          $"goals met: time {p.TimeIndicator.sprite == Scenes.CompletedSprite}, swings {p.SwingIndicator.sprite == Scenes.CompletedSprite}");
        var buttons = new[] { p.PlayButton, p.ReplayButton, p.NextButton, p.MapButton, p.RemoveAdsButton }.Where(b => b.isActiveAndEnabled);
        Console.WriteLine($"   buttons: {string.Join(", ", buttons.Select(b => b.name))}");
    }
}

static string Shown(TextMeshProUGUI text) => text.isActiveAndEnabled ? text.text ?? "0" : "hidden";

// Which of a level's goal indicators show the completed sprite.
static string Done(GameObject progress) =>
    string.Concat(new[] { "Completed", "Time", "Swings" }.Where(g => progress.transform.Find(g).GetComponent<SpriteRenderer>().sprite == Scenes.CompletedSprite)
        .Select(g => ", " + g.ToLower() + " done"));
