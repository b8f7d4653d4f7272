using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The Centipede scene, played in portrait: the container with the Centipede field in the upper half, the Fire button
    // and the trackball area below it, Start/Pause and Quit.
    public static partial class Scenes
    {
        static partial void RegisterCentipede() { Engine.RegisterScene("Centipede", BuildCentipede); }

        static void BuildCentipede()
        {
            Transform canvas = GameScene("Centipede", 2.6f);

            // The field is 224 x 248 pixels of 0.01 world units (the score line, then 30 rows of 8); its top-left corner
            // is the container, so it is centred across the upper half of the screen.
            var container = Add<GameContainer>("GameContainer");
            container.transform.position = new Vector3(-1.12f, 2.5f, 0);
            var centipede = Add<Centipede>("Centipede", container.transform);
            centipede.TileSet = Sprite.Create(new Texture2D(352, 8), new Rect(0, 0, 352, 8), new Vector2(0, 1));
            centipede.TileSet.name = "CentipedeTiles";

            // Fire, held while touched, on the lower left; the trackball, rolled by drags, on the lower right.
            Image fire = Area("Fire", canvas, 180, 450, 300, 600);
            container.Fire = fire.gameObject.AddComponent<InGameButton>();
            container.Fire.GameButton = fire;
            container.Fire.UpImage = Art("FireUp");
            container.Fire.DownImage = Art("FireDown");
            Press(container.Fire, fire);

            Image area = Area("TrackBallArea", canvas, 720, 450, 660, 600);
            var trackBall = container.TrackBall = area.gameObject.AddComponent<TrackBall>();
            trackBall.TrackBallArea = area;
            trackBall.Decay = 0.05f;
            OnPointer(area, EventTriggerType.PointerDown, trackBall.PointerDown);
            OnPointer(area, EventTriggerType.PointerUp, trackBall.PointerUp);
            OnPointer(area, EventTriggerType.PointerExit, trackBall.PointerExit);

            container.StartImage = StartAndQuit(canvas, container.StartGame, container.LoadMainScene);
            container.StartSprite = container.StartImage.sprite = Art("Start");
            container.PauseSprite = Art("Pause");
            container.FadeToWhite = FadeToWhite(canvas);
            FillGameScene();
        }
    }
}
