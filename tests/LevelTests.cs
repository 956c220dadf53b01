using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LevelTests : GameTest
{
    // Play is tapped with the finger lifted; the next touch starts the level.
    static Rigidbody2D StartPlaying(Player player)
    {
        // Play is clicked between frames while no touch is held. The separate touch at 540,1500
        // and its release are what start play. The returned body is the one that the physics cases
        // measure.
        Host.Frame();
        Host.Click(player.PlayButton);
        Host.Frame();
        Host.Touch(540, 1500);
        Host.Frame();
        Host.Release();
        Host.Frame();
        return player.PlayerBody.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// The object is named after its tag and gets a 4 by 4 collider, so triggering the player body
    /// against it exercises whatever reacts to that tag (AntiGrav, GravBoost, Plunger, Oob).
    /// </summary>
    static Collider2D Zone(string tag)
    {
        var zone = Scenes.Collider(Scenes.Make(tag), 4, 4);
        zone.gameObject.tag = tag;
        return zone;
    }

    [Fact]
    public void StartScreenShowsTheLevelAndPlayWaitsForTheFingerToLift()
    {
        var player = EnterLevel1();
        // On a first visit the start screen shows the level as Section1-1 with a 10 second time
        // goal and a 3 swing goal. The best results stay hidden at alpha 0, and the background
        // sits at 0.9.
        Assert.Equal(("Section1-1", "10.0", "3"), (player.LevelNameText.text, player.TimeGoalText.text, player.SwingGoalText.text));
        Assert.Equal((0f, 0f, 0.9f), (player.BestTimeText.alpha, player.BestSwingsLabel.alpha, player.Background.color.a));
        Assert.False(player.TimeText.gameObject.activeSelf || player.ReplayButton.gameObject.activeSelf);
        // The entry is logged with zero tries, since nothing has been played yet.
        Assert.Contains("analytics enteredLevel: level=Level1, completed=False, timeGoal=False, swingGoal=False, numberOfTries=0", Host.Log);

        // 8.5 s beats the 10 s goal, but 4 swings miss the 3 swing goal. After the reload, only
        // the time indicator gets the completed sprite.
        AppController.MarkTime(8.5f);
        AppController.MarkSwingCount(4);
        // The finger is held down across the reload, so the first Play click below happens with a
        // touch still active.
        Host.Touch(540, 1500);
        Load("Level1");
        player = Find<Player>();
        Assert.Equal(("8.5", "4", 1f), (player.BestTimeText.text, player.BestSwingsText.text, player.BestTimeText.alpha));
        Assert.Equal(Scenes.CompletedSprite, player.TimeIndicator.sprite);
        Assert.NotEqual(Scenes.CompletedSprite, player.SwingIndicator.sprite);

        // With the finger still down, the click changes nothing and the background stays at 0.9.
        // After the release and one frame, the same click clears the background, shows the timer
        // and swing counter, and starts the level.
        Host.Click(player.PlayButton);
        Assert.Equal(0.9f, player.Background.color.a);
        Host.Release();
        Host.Frame();
        Host.Click(player.PlayButton);
        Assert.Equal(0f, player.Background.color.a);
        Assert.True(player.TimeText.gameObject.activeSelf && player.SwingText.gameObject.activeSelf && AppController.LevelStarted);
        Assert.False(player.PlayButton.gameObject.activeSelf);

        // Replay destroys this Player within 0.05 s. The reloaded Player's Play button is already
        // inactive, so the start screen is skipped on a replay.
        Host.Click(player.ReplayButton);
        Host.Run(0.05f);
        Assert.False(player);
        Assert.False(Find<Player>().PlayButton.gameObject.activeSelf);
    }

    [Fact]
    public void TheRopeHooksOnLaysItsNodesAndCountsSwingsAfterTheStart()
    {
        var player = EnterLevel1();
        var wall = Find<Collider2D>("Wall");
        // Turning the wall 90° makes the expected linearOffset differ from the plain world offset:
        // its axes are swapped and one sign is flipped. A wall at 0° could not tell these apart.
        wall.transform.localEulerAngles = new Vector3(0, 0, 90);
        var hook = Find<RopeHook>();
        // The hook moves for 0.1 s before its position is recorded, and the expected offset and
        // rope length are taken from that point.
        Host.Run(0.1f);
        var hookAt = hook.transform.position;

        Host.Trigger(hook.gameObject, wall);

        var body = player.PlayerBody.GetComponent<Rigidbody2D>();
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        // The swing counter stays null because the hook caught before the start is not counted.
        Assert.Null(player.SwingText.text);
        var relative = hook.GetComponent<RelativeJoint2D>();
        Assert.Same(wall.GetComponent<Rigidbody2D>(), relative.connectedBody);
        AssertNear(new Vector2(wall.transform.position.y - hookAt.y, hookAt.x - wall.transform.position.x), relative.linearOffset);
        var joint = hook.GetComponent<DistanceJoint2D>();
        // Node spacing is the hook-to-body distance minus 1, split into 3. For example, 7 units
        // apart gives (7 − 1) / 3 = 2. The loop walks from the hook through two RopeNodes, and the
        // last joint must hold the player body itself.
        var expected = (Vector2.Distance(hookAt, player.PlayerBody.transform.position) - 1) / 3;
        for (var i = 0; i < 2; i++)
        {
            Assert.Equal(expected, joint.distance, 4);
            Assert.Equal("RopeNode", joint.connectedBody.name);
            joint = joint.connectedBody.GetComponent<DistanceJoint2D>();
        }
        Assert.Same(body, joint.connectedBody);
        Host.Frame();
        var line = player.GetComponent<LineRenderer>();
        // The rope line has 7 points: it begins at the hook's local position and ends at the
        // body's.
        Assert.Equal(7, line.positionCount);
        AssertNear(hook.transform.localPosition, line.GetPosition(0));
        AssertNear(player.PlayerBody.transform.localPosition, line.GetPosition(6));

        // Starting counts one try and removes the pre-start hook, its nodes and the rope line.
        StartPlaying(player);
        Assert.Equal(1, AppController.Levels["Level1"].NumberOfTries);
        Assert.False(hook || Find<Rigidbody2D>("RopeNode") || line.enabled);

        // The aim point is the body plus (3, 4). The thrown hook must fly at 80 units per second
        // toward the touched world point, which is about (48, 64) when it starts at the body.
        var aim = Scenes.ScreenPoint(player.PlayerBody.transform.position + new Vector3(3, 4));
        Host.Touch(aim.x, aim.y);
        Host.Frame();
        var thrown = Find<RopeHook>();
        var target = Camera.main.ScreenToWorldPoint(new Vector3(aim.x, aim.y));
        AssertNear((target - thrown.transform.position).normalized * 80, thrown.GetComponent<Rigidbody2D>().velocity);
        Host.Frame();
        // The first hook that catches after the start counts as swing 1.
        Host.Trigger(thrown.gameObject, wall);
        Assert.Equal("1", player.SwingText.text);
        // After 1 s of frames the timer must have grown by 1, within 0.11 to allow for frame steps
        // and the displayed rounding.
        var time = double.Parse(player.TimeText.text);
        Host.Run(1);
        Assert.Equal(time + 1, double.Parse(player.TimeText.text), 0.11);

        // A rock at (0, 30) takes a hook as well. The release before the new touch is needed so
        // that the touch throws again, which makes swing 2.
        var rock = Scenes.Collider(Scenes.Make("Rock", null, 0, 30), 1, 1);
        Host.Release();
        Host.Frame();
        Host.Touch(aim.x, aim.y);
        Host.Run(0.1f);
        Host.Trigger(Find<RopeHook>().gameObject, rock);
        Assert.Equal("2", player.SwingText.text);
    }

    [Fact]
    public void ZonesTurnThePullAndPropsLaunchOrResetTheBody()
    {
        var player = EnterLevel1();
        var body = StartPlaying(player);
        // Converts one 60 fps frame's change in velocity back into a pull: Δv × 60 × mass / 1300.
        // Plain gravity then reads (0, −1), as the first assert expects.
        Vector2 Pull()
        {
            var before = body.velocity;
            Host.Frame();
            return (body.velocity - before) * 60 * body.mass / 1300;
        }
        var (anti, boost) = (Zone("AntiGrav"), Zone("GravBoost"));
        // Turned 90° with a multiplier of 2, the boost's pull reads (2, 0), and AntiGrav flips the
        // pull to (0, 1).
        boost.transform.localEulerAngles = new Vector3(0, 0, 90);
        boost.gameObject.AddComponent<GravBoost>().GravityMultiplier = 2;
        Scenes.Make("particles", boost.transform).AddComponent<ParticleSystem>();

        AssertNear(new Vector2(0, -1), Pull());
        Host.Trigger(player.PlayerBody, anti);
        AssertNear(new Vector2(0, 1), Pull());
        Host.Trigger(player.PlayerBody, boost);
        AssertNear(new Vector2(2, 0), Pull());
        // Leaving the boost keeps its pull. Only leaving AntiGrav brings back (0, −1), so the zone
        // exits are checked in this order.
        Host.Trigger(player.PlayerBody, boost, false);
        AssertNear(new Vector2(2, 0), Pull());
        Host.Trigger(player.PlayerBody, anti, false);
        AssertNear(new Vector2(0, -1), Pull());

        var plunger = Zone("Plunger");
        plunger.transform.localEulerAngles = new Vector3(0, 0, 90);
        plunger.gameObject.AddComponent<Plunger>();
        // The sprite child is what the plunger moves. It sits at −0.5 after 0.05 s and at −9.5
        // after a further 1.2 s. The 90° turn points the launch up, giving (0, 50).
        var sprite = Scenes.Make("plunger_sprite", plunger.transform).transform;
        Host.Frame();
        Host.Trigger(player.PlayerBody, plunger);
        AssertNear(new Vector2(0, 50), body.velocity);
        Host.Run(0.05f);
        Assert.Equal(-0.5f, sprite.localPosition.x, 4);
        // Velocity is zeroed first, so a second touch that launches nothing shows up as exactly
        // zero. Only after the sprite has travelled does the plunger launch again.
        body.velocity = Vector2.zero;
        Host.Trigger(player.PlayerBody, plunger);
        Assert.Equal(Vector2.zero, body.velocity);
        Host.Run(1.2f);
        Assert.Equal(-9.5f, sprite.localPosition.x);
        Host.Trigger(player.PlayerBody, plunger);
        AssertNear(new Vector2(0, 50), body.velocity);

        // Oob logs the level to analytics and reloads Level1: this Player is destroyed and the
        // scene name stays Level1.
        Host.Trigger(player.PlayerBody, Zone("Oob"));
        Host.Frame();
        Assert.Contains("analytics OoB: level=Level1", Host.Log);
        Assert.False(player);
        Assert.Equal("Level1", Scene);
    }

    [Fact]
    public void TheFinishTakesInTheBodyThenRecordsAndShowsTheResults()
    {
        var player = EnterLevel1();
        var body = StartPlaying(player);
        var finish = Find<Collider2D>("Finish");
        // The finish is placed one unit to the body's right, and up to 5 s of frames are run until
        // the body deactivates. By then the hook is gone too.
        finish.transform.position = player.PlayerBody.transform.position + new Vector3(1, 0);
        Host.Trigger(player.PlayerBody, finish);
        for (var t = 0f; t < 5 && player.PlayerBody.activeSelf; t += 1 / 60f) Host.Frame();
        Assert.False(player.PlayerBody.activeSelf);
        Assert.False(Find<RopeHook>());
        var time = float.Parse(player.TimeText.text);

        // The result is recorded between 1.9 and 2.05 s after the take-in, not earlier.
        Host.Run(1.9f);
        Assert.False(AppController.Levels["Level1"].LevelCompleted);
        Host.Run(0.15f);
        var level = AppController.Levels["Level1"];
        // No hook is thrown after the start, so 0 swings and a time under 10 s complete every
        // goal, and completion enables Level2.
        Assert.True(level.LevelCompleted && level.TimeCompleted && level.SwingCompleted && AppController.Levels["Level2"].LevelEnabled);
        Assert.Equal(time, level.BestTime.Value, 1);
        Assert.Equal(0f, level.BestSwings);
        // Load reads the save file back, so this proves the result was written to disk and not
        // only kept in memory.
        Assert.True(AppController.Load().Single(l => l.SceneName == "Level1").LevelCompleted);
        // The background is still fading at this point and reaches 0.9 within another 0.2 s, when
        // the four result buttons are active.
        Assert.InRange(player.Background.color.a, 0.1f, 0.8f);
        Host.Run(0.2f);
        Assert.Equal(0.9f, player.Background.color.a);
        Assert.True(new[] { player.MapButton, player.ReplayButton, player.NextButton, player.RemoveAdsButton }.All(b => b.isActiveAndEnabled));
        Assert.Equal((Scenes.CompletedSprite, Scenes.CompletedSprite), (player.TimeIndicator.sprite, player.SwingIndicator.sprite));
        Assert.Equal(("0", 1f, 1f), (player.BestSwingsText.text, player.BestSwingsText.alpha, player.BestTimeLabel.alpha));
    }

    [Fact]
    public void ButtonsLeaveTheLevelOnlyWhenNoAdIsShowing()
    {
        var player = EnterLevel1();
        StartPlaying(player);
        Advertisement.Show();
        Host.Key(KeyCode.Escape);
        Host.Frame();
        // While an ad is showing, neither Escape nor direct onClick calls on the three buttons
        // leave the level; the Player survives.
        foreach (var button in new[] { player.ReplayButton, player.NextButton, player.MapButton }) button.onClick.Invoke();
        Host.Frame();
        Assert.True(player);
        Host.CloseAd();
        Host.Frame();

        Host.Click(player.ReplayButton);
        Host.Run(0.05f);
        Assert.Equal("Level1", Scene);
        Assert.False(player);

        // Next loads Level2 and also makes it AppController's current level.
        Find<Player>().NextButton.onClick.Invoke();
        Host.Run(0.05f);
        Assert.Equal(("Level2", "Level2"), (Scene, AppController.CurrentLevel));

        Find<Player>().MapButton.onClick.Invoke();
        Host.Frame();
        Assert.Equal("Section1", Scene);

        AppController.EnterLevel("Level2");
        Load("Level2");
        // Escape is sent released and then pressed, and the press alone leads back to Section1's
        // map.
        Host.Key(KeyCode.Escape, false);
        Host.Key(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("Section1", Scene);
    }
}
