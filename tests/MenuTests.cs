using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartGameLoadsTheTrophyRoomAfterOneAndAHalfSeconds()
    {
        Load("MainMenu");
        var menu = Find<MainMenu>();

        // StartGame stops the particles and plays "play" at once, and the scene switches between
        // 1.4 and 1.55 s.
        menu.StartGame();

        Assert.False(menu.Particles.isPlaying);
        Assert.Equal("play", menu.MenuAnimator.state);
        Host.Run(1.4f);
        Assert.Equal("MainMenu", Scene);
        Host.Run(0.15f);
        Assert.Equal("TrophyRoom", Scene);
    }

    [Fact]
    public void SettingsFadeInAfterTheAnimationAndBackOut()
    {
        Load("MainMenu");
        var menu = Find<MainMenu>();
        var main = menu.MainCanvas.GetComponent<CanvasGroup>();
        var config = menu.ConfigCanvas.GetComponent<CanvasGroup>();

        // At 0.25 s the main canvas is still shown. By 0.4 s it is hidden and the settings are
        // mid-fade, and by 0.9 s they are fully shown.
        menu.ShowConfig();
        Host.Run(0.25f);
        Assert.Equal((1f, 0f, "play"), (main.alpha, config.alpha, menu.MenuAnimator.state));
        Host.Run(0.15f);
        Assert.Equal(0f, main.alpha);
        Assert.InRange(config.alpha, 0.01f, 0.9f);
        Host.Run(0.5f);
        Assert.Equal(1f, config.alpha);

        // Hiding plays "back" and restores the main canvas within 0.5 s.
        menu.HideConfig();
        Host.Run(0.5f);
        Assert.Equal((1f, 0f, "back"), (main.alpha, config.alpha, menu.MenuAnimator.state));
    }

    [Fact]
    public void EraseAsksFirstThenForgetsTheProgressButKeepsPurchasesInARelease()
    {
        Load("Section1");
        AppController.EnterLevel("Level1");
        AppController.CompleteLevelGoal(LevelGoal.Level);
        AppController.SaveIAP("remove_ads");
        Load("MainMenu");
        var menu = Find<MainMenu>();

        // The dialog offers Delete and Cancel. Cancel keeps the save file, while Delete removes it
        // but keeps remove_ads in a non-debug build.
        menu.WipeSaveData();
        Assert.Equal(new[] { "Delete", "Cancel" }, Host.Dialogs.Single(d => d.Title == "Erase Game Data?").Buttons);
        Host.Answer("Cancel");
        Assert.True(File.Exists(SavePath));

        menu.WipeSaveData();
        Host.Answer("Delete");
        Assert.False(File.Exists(SavePath));
        Assert.True(AppController.HasIAP("remove_ads"));

        // The map no longer shows the erased level, and the next save doesn't write it back.
        Load("Section1");
        Assert.False(Find<Level>("Level1").LevelData.LevelCompleted);
        Assert.False(Find<Level>("Level2").LevelEnabled);
        AppController.EnterLevel("Level1");
        AppController.CompleteLevelGoal(LevelGoal.Time);
        Assert.Equal(1, AppController.GetSectionProgress("Section1"));

        // In a debug build the same erase forgets purchases as well.
        Host.DebugBuild = true;
        menu.WipeSaveData();
        Host.Answer("Delete");
        Assert.False(AppController.HasIAP("remove_ads"));
    }

    [Fact]
    public void MusicPlaysAcrossScenesAndOpensUpInsideALevel()
    {
        Load("MainMenu");
        var music = Find<MusicSelection>();
        var lowPass = music.GetComponent<AudioLowPassFilter>();
        Assert.True(music.GetComponent<AudioSource>().isPlaying);
        // The cutoff is 500 in menus. Inside a level it climbs through the 600 to 4900 range to
        // 5000 within a second, and it falls back to 500 on the map.
        Assert.Equal(500, lowPass.cutoffFrequency);

        // The next main menu brings the same clip again: its copy goes and the music goes on.
        Load("TrophyRoom");
        Load("MainMenu");
        Assert.Same(music, Find<MusicSelection>());

        EnterLevel1();
        Host.Frame();
        Assert.InRange(lowPass.cutoffFrequency, 600, 4900);
        Host.Run(1);
        Assert.Equal(5000, lowPass.cutoffFrequency);
        Load("Section1");
        Host.Run(1);
        Assert.Equal(500, lowPass.cutoffFrequency);

        // A MusicSelection with a different clip takes over: the old object is destroyed and the
        // new source plays.
        var other = Scenes.Make("Other Music");
        other.AddComponent<AudioSource>().clip = new AudioClip { name = "other" };
        other.AddComponent<AudioLowPassFilter>();
        other.AddComponent<MusicSelection>();
        Host.Frame();
        Assert.False(music);
        Assert.True(other.GetComponent<AudioSource>().isPlaying);
    }
}
