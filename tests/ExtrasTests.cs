/*
 * Drives three small components through the stub host. A scene selector moves the camera and play
 * button to a tapped selector and loads its scene. A material factory makes one material per
 * shader name and destroys them all. A wheel controller spins its rigidbody with the arrow keys
 * and writes its motion into a renderer's material.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

public class ExtrasTests : GameTest
{
    [Fact]
    public void SceneSelectorMovesToATappedSelectorAndPlaysIt()
    {
        SceneManager.LoadScene("Selector");
        Host.Frame();
        GameObject Selector(string scene, float x)
        {
            var selector = Scenes.Collider(Scenes.Make(scene, null, x), 2, 2).gameObject;
            selector.tag = "SceneSelector";
            selector.AddComponent<SceneSelector>().LevelScene = scene;
            return selector;
        }
        var (first, second) = (Selector("SceneA", 0), Selector("SceneB", 10));
        var play = Scenes.Collider(Scenes.Make("Play"), 2, 1).gameObject;
        play.tag = "SceneSelectorPlayButton";
        var controller = Scenes.Make("Controller").AddComponent<SceneSelectorController>();
        (controller.FirstSceneButton, controller.PlayLevelButton) = (first, play);

        Host.Frame();
        // After the first frame, the camera sits on the first selector and the play button sits 2
        // units below it.
        Assert.Equal((new Vector3(0, 0, 0), new Vector3(0, -2, 0)), (Camera.main.transform.position, play.transform.position));

        Tap(second.transform.position);
        Assert.Equal((new Vector3(10, 0, 0), new Vector3(10, -2, 0)), (Camera.main.transform.position, play.transform.position));

        Tap(play.transform.position);
        // The play button loads the LevelScene of the selector the camera now sits on, which here
        // is the second one.
        Assert.Equal("SceneB", Scene);
    }

    [Fact]
    public void MaterialFactoryMakesEachMaterialOnceAndDestroysThemAll()
    {
        // Shader.Find in the stub knows only the listed shaders, so asking for the missing one
        // below makes Get throw.
        Host.BuiltInShaders.Add("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();

        var bloom = factory.Get("Hidden/Post FX/Bloom");

        Assert.Equal(("PostFX - Bloom", HideFlags.DontSave), (bloom.name, bloom.hideFlags));
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("Shader not found (Hidden/Missing)", Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Missing")).Message);
        factory.Dispose();
        // Destruction waits for the end of a frame, so bloom stays alive until this frame runs;
        // after it, Get builds a new material.
        Host.Frame();
        Assert.False(bloom);
        Assert.True(factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeysAndShowsItsMotion()
    {
        var wheel = Scenes.Make("Wheel");
        var body = wheel.AddComponent<Rigidbody>();
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 600;
        controller.motionVectorRenderer = Scenes.Add<Renderer>("Motion");
        var material = controller.motionVectorRenderer.material = new Material(null);
        var motion = Shader.PropertyToID("_MotionAmount");

        Host.Key(KeyCode.UpArrow);
        Host.Frame();
        Assert.Equal(100f, body.maxAngularVelocity);
        // The stub rigidbody adds torque times delta time, so an acceleration of 600 over 1/60 s
        // gives 10 per frame, negative for the up key.
        Assert.Equal(-10f, body.angularVelocity.x, 4);
        Assert.Equal(0.1f, material.GetFloat(motion), 4);
        Host.Run(1);
        // A second later the speed is held at the cap of 100 and the motion amount at 0.25.
        Assert.Equal((-100f, 0.25f), (body.angularVelocity.x, material.GetFloat(motion)));

        Host.Key(KeyCode.UpArrow, false);
        Host.Key(KeyCode.DownArrow);
        Host.Run(1);
        Assert.Equal((100f, -0.25f), (body.angularVelocity.x, material.GetFloat(motion)));

        controller.motionVectorRenderer = null;
        // With no renderer, the frame must still run without throwing.
        Host.Frame();
    }
}
