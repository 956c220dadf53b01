using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void CompletingALevelSavesItAndUnlocksTheConnectedLevel()
    {
        Load("Section1");
        AppController.EnterLevel("Level1");

        AppController.CompleteLevelGoal(LevelGoal.Level);

        Assert.True(File.Exists(SavePath));
        Assert.True(AppController.Levels["Level2"].LevelEnabled);
        Assert.False(AppController.Levels["Level3"].LevelEnabled);
        Assert.Equal(1, AppController.GetSectionProgress("Section1"));
    }
}
