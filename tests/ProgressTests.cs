/*
 * Checks how level results flow into AppController.Levels, the save file and the map: unlocking,
 * best results across a restart, the trophy room's section totals and purchase gate, the picker's
 * indicators, scrolling and taps, and levels that branch. Progress is written either through
 * AppController calls or by filling Levels and calling Save. Restart then simulates a fresh launch
 * on the same save folder, so reloaded scenes must rebuild their state from the file. Section
 * totals count three goals per level, so "n / 60" means n goals out of twenty levels.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void CompletingALevelSavesItAndUnlocksTheConnectedLevel()
    {
        Load("Section1");
        AppController.EnterLevel("Level1");

        // Completing Level1 writes the save, enables only its connected Level2 and counts one goal
        // for Section1.
        AppController.CompleteLevelGoal(LevelGoal.Level);

        Assert.True(File.Exists(SavePath));
        Assert.True(AppController.Levels["Level2"].LevelEnabled);
        Assert.False(AppController.Levels["Level3"].LevelEnabled);
        Assert.Equal(1, AppController.GetSectionProgress("Section1"));
    }

    [Fact]
    public void ResultsComeBackOnAFreshStartAndBestsOnlyImprove()
    {
        Load("Section1");
        AppController.EnterLevel("Level1");
        // 4 swings and 10.5 s miss the 3 swing and 10 s goals. After completion, 3 and 10 meet
        // both goals, so meeting a goal exactly counts. The later 5 and 12 are worse and must not
        // replace the bests.
        AppController.IncrementTries();
        AppController.MarkSwingCount(4);
        AppController.MarkTime(10.5f);
        Assert.False(AppController.Levels["Level1"].SwingCompleted || AppController.Levels["Level1"].TimeCompleted);
        AppController.CompleteLevelGoal(LevelGoal.Level);
        AppController.MarkSwingCount(3);
        AppController.MarkTime(10);
        AppController.MarkSwingCount(5);
        AppController.MarkTime(12);

        Restart();
        Load("Section1");

        var level1 = Find<Level>("Level1").LevelData;
        // After the restart these come only from the save file: bests of 10 and 3 and the single
        // try. Three goals give "3 / 60".
        Assert.Equal((10f, 3f, 1), (level1.BestTime, level1.BestSwings, level1.NumberOfTries));
        Assert.True(level1.LevelCompleted && level1.SwingCompleted && level1.TimeCompleted);
        Assert.True(Find<Level>("Level2").LevelEnabled);
        Assert.False(Find<Level>("Level3").LevelEnabled);
        Assert.Equal("3 / 60", Find<LevelPicker>().SectionIndicator.text);
    }

    [Fact]
    public void TrophyShowsItsSectionAndEntersOnlyAnOwnedSection()
    {
        // L0 to L20 are 21 completed levels in Section2. Moving L0 to Section1 leaves 20 × 3 = 60
        // goals in Section2, while Section1 shows L0's 3.
        for (var i = 0; i <= 20; i++)
            AppController.Levels["L" + i] = new LevelStruct { SceneName = "L" + i, SectionName = "Section2", LevelCompleted = true, TimeCompleted = true, SwingCompleted = true };
        AppController.Levels["L0"].SectionName = "Section1";
        AppController.Save();
        Load("TrophyRoom");
        var (free, paid) = (Find<Trophy>("Section1"), Find<Trophy>("Section2"));

        Assert.Equal(("3 / 60", "60 / 60"), (free.ProgressTest.text, paid.ProgressTest.text));
        // The full trophy is shown only for a finished section. The empty one fades to about half
        // by 0.5 s, and the particles start between 0.5 and 1.1 s.
        Assert.Equal((0f, 1f), (free.TrophyFull.color.a, paid.TrophyFull.color.a));
        Host.Run(0.5f);
        Assert.InRange(free.TrophyEmpty.color.a, 0.4f, 0.6f);
        Assert.False(free.Particles.isPlaying);
        Host.Run(0.6f);
        Assert.True(free.Particles.isPlaying);

        // Section2 is not owned, so entering it stays in the trophy room and brings up the store
        // UI instead.
        paid.EnterSection();
        Host.Frame();
        Assert.Equal("TrophyRoom", Scene);
        Assert.Equal(1f, Find<IAP>().transform.Find("UI").GetComponent<CanvasGroup>().alpha);

        // With no picker scene name, entering goes nowhere.
        free.LevelPicker = string.Empty;
        free.EnterSection();
        Host.Frame();
        Assert.Equal("TrophyRoom", Scene);

        Host.Key(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("MainMenu", Scene);

        Load("TrophyRoom");
        Find<Trophy>("Section1").EnterSection();
        Host.Frame();
        Assert.Equal("Section1", Scene);
    }

    [Fact]
    public void PickerShowsEachLevelsProgressAndLocks()
    {
        Load("Section1");
        AppController.EnterLevel("Level1");
        AppController.CompleteLevelGoal(LevelGoal.Level);
        AppController.CompleteLevelGoal(LevelGoal.Swings);
        // The restart comes before the purchase, so the map reads the levels from the file. Owning
        // remove_ads hides the picker's remove-ads button.
        Restart();
        AppController.SaveIAP("remove_ads");

        Load("Section1");

        var (level1, level2, level3) = (Find<Level>("Level1"), Find<Level>("Level2"), Find<Level>("Level3"));
        Assert.Equal(("Section1", "Level2", "Level3"), (level1.LevelData.SectionName, level1.LevelData.NextLevel.SceneName, level2.LevelData.NextLevel.SceneName));
        Assert.Equal(new[] { "Level2" }, level1.LevelData.ConnectedLevels);
        var indicator = level1.LevelProgress.GetComponent<ProgressIndicator>();
        // Level1 has the level and swing goals but not the time goal.
        Assert.Equal((true, false, true), (Done(indicator.CompletedIndicator), Done(indicator.TimeIndicator), Done(indicator.SwingsIndicator)));
        Assert.True(level2.LevelEnabled);
        // The mask's local position marks the lock: (5, 0, 0) for an open level and zero for a
        // locked one. A locked level also hides its swing indicator at alpha 0.
        AssertNear(new Vector3(5, 0, 0), level2.Mask.transform.localPosition);
        Assert.False(level3.LevelEnabled);
        AssertNear(Vector3.zero, level3.Mask.transform.localPosition);
        Assert.Equal(0f, level3.LevelProgress.GetComponent<ProgressIndicator>().SwingsIndicator.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal("Section1-3", level3.Text.GetComponent<TextMesh>().text);
        Assert.Equal("2 / 60", Find<LevelPicker>().SectionIndicator.text);
        Assert.False(Find<LevelPicker>().transform.Find("Canvas").Find("remove_ads_button").gameObject.activeSelf);

        // After one frame, the connector's second point follows Level2's moved body.
        level2.LevelBody.transform.position = new Vector3(9, 2);
        Host.Frame();
        var connector = level1.ConnectorContainer.transform.Find("LevelConnector").GetComponent<LineRenderer>();
        AssertNear(level2.LevelBody.transform.position, connector.GetPosition(1));
    }

    static bool Done(GameObject indicator) => indicator.GetComponent<SpriteRenderer>().sprite == Scenes.CompletedSprite;

    [Fact]
    public void ATapEntersAnOpenLevelALockedOneIsNudgedAndADragScrolls()
    {
        Load("Section1");
        var camera = Camera.main.transform;

        // Tapping a locked level only nudges its body and does not enter it.
        Tap(Find<Level>("Level3").transform.position);
        Assert.NotEqual(Vector2.zero, Find<Level>("Level3").LevelBody.velocity);
        Assert.Equal("Section1", Scene);

        var start = Scenes.ScreenPoint(Find<Level>("Level1").transform.position);
        // Dragging left 2000 px in steps of 20 px stops the camera at x = 16. The drag back stops
        // it at 0, so both ends of the map are limits.
        for (var x = 0; x <= 2000; x += 20)
        {
            Host.Touch(start.x - x, start.y);
            Host.Frame();
        }
        Host.Release();
        Host.Run(1);
        Assert.Equal(("Section1", 16f), (Scene, camera.position.x));
        for (var i = 0; i < 100; i++)
        {
            Host.Touch(start.x + i * 20, start.y);
            Host.Frame();
        }
        Host.Release();
        Host.Run(1);
        Assert.Equal(0f, camera.position.x);

        // Entering from the picker records the level, the section and the picker's camera
        // position, which is 0 here.
        Tap(Find<Level>("Level1").transform.position);
        Host.Frame();
        Assert.Equal(("Level1", "Level1", "Section1"), (Scene, AppController.CurrentLevel, AppController.LastSectionName));
        Assert.Equal(0f, AppController.LastLevelPickerPosition);
    }

    [Fact]
    public void PickerReturnsToTheTrophyRoom()
    {
        Load("Section1");
        Host.Key(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("TrophyRoom", Scene);

        Load("Section1");
        Find<LevelPicker>().BackToTrophyRoom();
        Host.Frame();
        Assert.Equal("TrophyRoom", Scene);
    }

    [Fact]
    public void ABranchJoinsAgainAtTheLevelAfterTheSecondOne()
    {
        // A map of four levels whose connections the case sets before they start.
        static Level[] Branch()
        {
            // Loads a scene named Branch and has Scenes build four levels. The connections must be
            // set before the next frame, when the levels are read into AppController.
            SceneManager.LoadScene("Branch");
            Host.Frame();
            Scenes.Section("Branch", 4);
            return Object.FindObjectsOfType(typeof(Level)).Cast<Level>().ToArray();
        }
        var levels = Branch();
        // Level1 branches to Level2 and Level3, and Level2 leads to Level4. Level3 is given no
        // link, yet it is expected to join at Level4. Each NextLevel is the first connected level.
        levels[0].ConnectedLevels = new[] { levels[1].gameObject, levels[2].gameObject }.ToList();
        levels[1].ConnectedLevels = new[] { levels[3].gameObject }.ToList();
        Host.Frame();

        var (a, b, c) = (AppController.Levels["Level1"], AppController.Levels["Level2"], AppController.Levels["Level3"]);
        Assert.Equal(new[] { "Level2", "Level3" }, a.ConnectedLevels);
        Assert.Equal(new[] { "Level4" }, b.ConnectedLevels);
        Assert.Equal(new[] { "Level4" }, c.ConnectedLevels);
        Assert.Equal(("Level2", "Level3", "Level4"), (a.NextLevel.SceneName, b.NextLevel.SceneName, c.NextLevel.SceneName));

        // Completing Level2 unlocks Level4 but leaves the other branch, Level3, locked.
        AppController.EnterLevel("Level2");
        AppController.CompleteLevelGoal(LevelGoal.Level);
        Assert.True(AppController.Levels["Level4"].LevelEnabled);
        Assert.False(AppController.Levels["Level3"].LevelEnabled);

        // The save is deleted so the second map is read fresh. Three direct links are kept as set,
        // with no rejoin added.
        Restart();
        File.Delete(SavePath);
        levels = Branch();
        levels[0].ConnectedLevels = new[] { levels[1].gameObject, levels[2].gameObject, levels[3].gameObject }.ToList();
        Host.Frame();
        Assert.Equal(new[] { "Level2", "Level3", "Level4" }, AppController.Levels["Level1"].ConnectedLevels);
    }
}
