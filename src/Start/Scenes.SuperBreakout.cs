using UnityEngine;
using UnityEngine.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The Super Breakout scene, played in portrait: the container with the Super Breakout field in the upper half, the
    // paddle slider below it, the Left and Right buttons at the bottom, the choice of controls, Start/Pause and Quit.
    public static partial class Scenes
    {
        static partial void RegisterSuperBreakout() { Engine.RegisterScene("SuperBreakout", BuildSuperBreakout); }

        static void BuildSuperBreakout()
        {
            Transform canvas = GameScene("SuperBreakout", 2.6f);

            // The field is 224 x 256 pixels of 0.01 world units; its top-left corner is the container, so it is centred
            // across the upper half of the screen (screen x 127 to 953).
            var container = Add<SuperBreakoutGameContainer>("SuperBreakoutGameContainer");
            container.transform.position = new Vector3(-1.12f, 2.5f, 0);
            var game = Add<SuperBreakout>("Super Breakout", container.transform);
            game.TileSet = Sprite.Create(new Texture2D(216, 32), new Rect(0, 0, 216, 32), new Vector2(0, 1));
            game.TileSet.name = "BreakoutTiles";

            // The slider: a strip under the field, held while touched; the paddle follows the finger across it.
            Image bar = Area("SliderBar", canvas, 540, 750, 1080, 300);
            var slider = container.Slider = bar.gameObject.AddComponent<InGameButton>();
            slider.GameButton = Area("Knob", bar.transform, 540, 750, 120, 200);
            slider.UpImage = Art("KnobUp");
            slider.DownImage = Art("KnobDown");
            Press(slider, bar);
            container.SliderBar = bar;

            // Left and Right, held while touched, move the paddle when the buttons are the chosen controls.
            container.Left = Hold("Left", canvas, 270);
            container.Right = Hold("Right", canvas, 810);
            Button("Slide", canvas, () => container.ChangeControlType(2));
            Button("Buttons", canvas, () => container.ChangeControlType(0));

            container.StartImage = StartAndQuit(canvas, container.StartGame, container.LoadMainScene);
            container.StartSprite = container.StartImage.sprite = Art("Start");
            container.PauseSprite = Art("Pause");
            container.FadeToWhite = FadeToWhite(canvas);
            FillGameScene();
        }

        static InGameButton Hold(string name, Transform canvas, float x)
        {
            Image area = Area(name, canvas, x, 300, 540, 400);
            var button = area.gameObject.AddComponent<InGameButton>();
            button.GameButton = area;
            button.UpImage = Art(name + "Up");
            button.DownImage = Art(name + "Down");
            Press(button, area);
            return button;
        }
    }
}
