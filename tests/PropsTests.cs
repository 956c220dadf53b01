/*
 * Tests the physics props and camera scripts on objects built in the test itself rather than taken
 * from a game scene. Body makes a unit-sized body with a collider at a given point. Each case sets
 * the component's fields, advances frames and compares velocities, joints, line points or particle
 * shapes with worked values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PropsTests : GameTest
{
    static Rigidbody2D Body(float x, float y, RigidbodyType2D type = RigidbodyType2D.Dynamic)
    {
        var body = Scenes.Body(Scenes.Make("Body", null, x, y), type);
        Scenes.Collider(body.gameObject, 1, 1);
        return body;
    }

    [Fact]
    public void CameraFollowsTheBodyFramesANearbyFocusAndEndsOnTheFinish()
    {
        SceneManager.LoadScene("Camera");
        Host.Frame();
        var camera = Camera.main;
        camera.transform.position = new Vector3(0, 10, -10);
        // The camera starts at (0, 10, −10) with size 5 and stays there until the level has
        // started and the body is no longer hanging.
        camera.gameObject.AddComponent<CameraFollow>();
        var body = Body(0, 0, RigidbodyType2D.Static);
        body.velocity = new Vector2(15, 0);
        var playerBody = body.gameObject.AddComponent<PlayerBody>();
        Scenes.Make("Finish", null, 20, 20).tag = "Finish";
        var focus = Scenes.Make("Focus", null, 4, 0).AddComponent<CameraFocus>();
        (focus.OrthoSize, focus.MaxOrthoSize, focus.DirectionLimit, focus.LimitOffset) = (8, 6, new Vector2(1, 0), new Vector2(2, 0));

        // MaxOrthoSize is 6, below the focus's OrthoSize of 8, and it is raised to 8 within the
        // first half second.
        Host.Run(0.5f);
        Assert.Equal(8, focus.MaxOrthoSize);
        Assert.Equal((new Vector3(0, 10, -10), 5f), (camera.transform.position, camera.orthographicSize));

        // Once play is under way, the camera centres on the body and, at a speed of 15, settles at
        // size 14.
        AppController.LevelStarted = true;
        AppController.IsHanging = false;
        Host.Run(3);
        Assert.True((camera.transform.position - new Vector3(0, 0, -10)).magnitude < 0.1f);
        Assert.Equal(14, camera.orthographicSize, 0.1);

        // With the body at x = 7 near the focus at x = 4, the camera stops halfway at 5.5 and
        // takes the focus's size of 8.
        body.transform.position = new Vector3(7, 0);
        Host.Run(3);
        Assert.True((camera.transform.position - new Vector3(5.5f, 0, -10)).magnitude < 0.1f);
        Assert.Equal(8, camera.orthographicSize, 0.1);

        (focus.OrthoSize, body.transform.position) = (2, new Vector3(7, 3));
        // With OrthoSize 2 and the body at (7, 3), the size settles at 3 × 1920 / 1080, which is
        // about 5.33.
        Host.Run(3);
        Assert.Equal(3 * 1920 / 1080f, camera.orthographicSize, 0.1);

        // After the finish, the camera moves to the finish at (20, 20) and returns to size 5.
        playerBody.IsFinished = true;
        Host.Run(4);
        Assert.True((camera.transform.position - new Vector3(20, 20, -10)).magnitude < 0.1f);
        Assert.Equal(5, camera.orthographicSize, 0.1);
    }

    [Fact]
    public void FanPushesOnlyDynamicBodiesInItsPathHarderWhenCloser()
    {
        var fan = Scenes.Make("Fan").AddComponent<Fan>();
        fan.FanDirection = new Vector2(1, 0);
        var (near, far, kinematic, aside, beyond, behind) =
            (Body(5, 0), Body(10, 0), Body(5, 0.5f, RigidbodyType2D.Kinematic), Body(5, 3), Body(60, 0), Body(-5, 0));

        // In one frame, the body 5 units in front gains 40/60 and the one at 10 units gains 20/60.
        // Bodies that are kinematic, off the axis, 60 units away or behind the fan get nothing.
        Host.Frame();

        Assert.Equal(40 / 60f, near.velocity.x, 4);
        Assert.Equal(20 / 60f, far.velocity.x, 4);
        foreach (var body in new[] { kinematic, aside, beyond, behind }) Assert.Equal(Vector2.zero, body.velocity);
    }

    [Fact]
    public void FreeRopeLaysItsNodesAndHangsTheConnectedObject()
    {
        // Four nodes stepping (0, −2) from the anchor lie at −2, −4, −6 and −8. Joints 2 long link
        // each node to the previous one, each node has mass 3, and the line has 5 points: the
        // anchor plus the nodes.
        var rope = Body(2, 3, RigidbodyType2D.Static);
        rope.gameObject.AddComponent<LineRenderer>();
        var node = Host.Prefab("RopeNode");
        Scenes.Body(node, RigidbodyType2D.Dynamic);
        node.AddComponent<DistanceJoint2D>();
        var weight = Body(2, -6);
        var free = rope.gameObject.AddComponent<FreeRope>();
        (free.NodeCount, free.StartDirection, free.Length, free.NodeMass, free.RopeNode, free.ConnectedObject) = (4, new Vector2(0, -2), 8, 3, node, weight.gameObject);

        Host.Frame();

        var line = rope.GetComponent<LineRenderer>();
        Assert.Equal(5, line.positionCount);
        var previous = rope;
        for (var i = 0; i < 4; i++)
        {
            var link = rope.transform.children[i];
            AssertNear(new Vector3(0, -2 * (i + 1)), link.localPosition);
            AssertNear(link.localPosition, line.GetPosition(i + 1));
            var joint = link.GetComponent<DistanceJoint2D>();
            Assert.Equal((2f, true, previous, 3f), (joint.distance, joint.enableCollision, joint.connectedBody, link.GetComponent<Rigidbody2D>().mass));
            previous = link.GetComponent<Rigidbody2D>();
        }
        // The weight hangs 2 units below the last node on a fixed-length joint without collision.
        var hanging = weight.GetComponent<DistanceJoint2D>();
        Assert.Equal((2f, false, false, previous), (hanging.distance, hanging.autoConfigureDistance, hanging.enableCollision, hanging.connectedBody));
    }

    [Fact]
    public void ParticleAreasTakeTheirObjectsScale()
    {
        var background = Scenes.Make("Background").AddComponent<Background>();
        background.transform.localScale = new Vector3(10, 4, 1);
        background.Particles = Scenes.Add<ParticleSystem>("Particles", background.transform);
        var boost = Scenes.Make("Boost").AddComponent<GravBoost>();
        boost.transform.localScale = new Vector3(2, 3, 1);
        var boostParticles = Scenes.Add<ParticleSystem>("particles", boost.transform);

        Host.Frame();

        // Background particles take the object's scale, (10, 4, 1), and a cap of 8. The boost's
        // particle shape becomes (7, 23, 1) from a scale of (2, 3).
        Assert.Equal((new Vector3(10, 4, 1), 8), (background.Particles.shape.scale, background.Particles.main.maxParticles));
        Assert.Equal(new Vector3(7, 23, 1), boostParticles.shape.scale);
    }
}
