/*
 * Registers the RollingBall scene with a builder that makes a camera, a TouchManager and the
 * analogue stick on its own canvas. It then adds a ball carrying a sphere collider, a rigidbody,
 * PlayerMovement at speed 10, and the follow and death scripts. Two boxes sit on either side of
 * the origin: a non-trigger collider at x = -5 and a trigger at x = 5 whose LoadLevel names Main.
 */
using UnityEngine;
using UnityEngine.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The rolling-ball prototype: a ball pushed by the on-screen stick, a death volume that sends it back
    // to its start, and a goal trigger that loads the main scene.
    public static partial class Scenes
    {
        static partial void RegisterRollingBall()
        {
            Engine.RegisterScene("RollingBall", () =>
            {
                Make("Main Camera").AddComponent<Camera>();
                Add<TouchManager>("TouchManager");
                var stick = Add<TwoAxisAnalogue>("Stick", Make("Canvas").transform);
                stick.AnalogueArea = Add<Image>("AnalogueArea", stick.transform);
                stick.AnalogueArea.rectTransform.position = new Vector3(800, 200);

                GameObject ball = Make("Ball");
                ball.AddComponent<SphereCollider>();
                ball.AddComponent<Rigidbody>();
                ball.AddComponent<PlayerMovement>().speed = 10;
                ball.AddComponent<DeathScript>();
                // An offset of 5 units up and 5 units back along z.
                ball.AddComponent<FollowObject>().FollowOffset = new Vector3(0, 5, -5);
                ball.AddComponent<SpriteRenderer>().sprite = Art("Ball");

                var death = Make("DeathVolume");
                death.transform.position = new Vector3(-5, 0, 0);
                death.AddComponent<BoxCollider>().size = new Vector3(1, 10, 10);
                var goal = Make("Goal");
                goal.transform.position = new Vector3(5, 0, 0);
                goal.AddComponent<BoxCollider>().isTrigger = true;
                goal.AddComponent<LoadLevel>().LevelName = Main;
            });
        }
    }
}
