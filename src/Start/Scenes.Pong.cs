using UnityEngine;
using UnityEngine.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The Pong scene, played in landscape: the container with the Pong field, the paddle slider, Start/Pause and Quit.
    public static partial class Scenes
    {
        static partial void RegisterPong() { Engine.RegisterScene("Pong", BuildPong); }

        static void BuildPong()
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
            Transform canvas = GameScene("Pong", 1.4f);

            // The field is 375 x 246 pixels of 0.01 world units; its top-left corner is the container, so it is centred.
            var container = Add<PongGameContainer>("PongGameContainer");
            container.transform.position = new Vector3(-1.875f, 1.23f, 0);
            // The touch code divides by the field's height of 2.24 in the Pong object's own units, so that object is
            // scaled to make the 2.46 drawn units that high.
            var pong = Add<Pong>("Pong", container.transform);
            pong.transform.localScale = new Vector3(2.46f / 2.24f, 2.46f / 2.24f, 1);
            pong.TileSet = Sprite.Create(new Texture2D(216, 32), new Rect(0, 0, 216, 32), new Vector2(0, 1));
            pong.TileSet.name = "PongTiles";
            pong.WinningScore = 11;
            pong.Difficulty = 4;
            pong.SoundSamples = new[] { new AudioClip { name = "Hit" }, new AudioClip { name = "Wall" }, new AudioClip { name = "Score" } };

            // The slider: a strip along the left edge, held while touched; its knob follows the finger.
            Image bar = Area("SliderBar", canvas, 100, Screen.height / 2f, 200, Screen.height);
            var slider = container.Slider = bar.gameObject.AddComponent<InGameButton>();
            slider.GameButton = Area("Knob", bar.transform, 100, Screen.height / 2f, 200, 60);
            slider.UpImage = Art("KnobUp");
            slider.DownImage = Art("KnobDown");
            Press(slider, bar);
            container.SliderBar = bar;

            container.StartImage = StartAndQuit(canvas, container.StartGame, container.LoadMainScene);
            container.StartSprite = container.StartImage.sprite = Art("Start");
            container.PauseSprite = Art("Pause");
            container.FadeToWhite = FadeToWhite(canvas);
            FillGameScene();
        }
    }
}
