using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The game scenes' common kit: the three games as the main scene lists them, and what every game scene holds.
    public static partial class Scenes
    {
        public static readonly GameInfo[] Games =
        {
            new GameInfo { Title = "Pong", SceneToLoad = "Pong", Price = 5, HighScores = new List<int>() },
            new GameInfo { Title = "Super Breakout", SceneToLoad = "SuperBreakout", Price = 10, HighScores = new List<int>() },
            new GameInfo { Title = "Centipede", SceneToLoad = "Centipede", Price = 15, HighScores = new List<int>() },
        };

        static HashSet<Transform> kept;
        static Transform gameAlerts;

        /// <summary>A game scene's shared objects: an orthographic camera at the origin (CAMERASIZE world units half the
        /// screen's height), the UI controller, the framework's alerts and the pay-to-play alert (DisplayGameInfo), the
        /// event system and TouchManager; started directly, the user the main scene keeps alive, with this game chosen.
        /// UI positions are screen pixels. Returns the canvas; end the builder with FillGameScene().</summary>
        public static Transform GameScene(string scene, float cameraSize)
        {
            kept = new HashSet<Transform>(Resources.FindObjectsOfTypeAll<MonoBehaviour>().Select(c => c.transform.root));
            var camera = Add<Camera>("Main Camera");
            camera.orthographicSize = cameraSize;
            camera.transform.position = new Vector3(0, 0, -10);
            Add<UIViewController>("UIViewController");
            Transform canvas = Make("Canvas").transform;
            Transform alerts = gameAlerts = Framework(canvas);
            var pay = Add<DisplayGameInfo>("DisplayGameInfo", alerts, false);
            pay._confirmText = Entry(pay.transform, "Yes", pay.PlayGame);
            Button("No", pay.transform, pay.Close, "NO");
            Engine.ExecutionOrder[typeof(EventSystem)] = -1000;
            Add<EventSystem>("EventSystem");
            Add<TouchManager>("TouchManager");
            if (!LanlevexFitUser.CurrentUser)
                Add<LanlevexFitUser>("LanlevexFitUser").CurrentGame = Games.First(g => g.SceneToLoad == scene);
            return canvas;
        }

        /// <summary>Fills the unassigned UI fields of this scene's scripts (not those of the objects kept alive).</summary>
        public static void FillGameScene()
        {
            gameAlerts.SetAsLastSibling();
            foreach (MonoBehaviour c in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
                if (!kept.Contains(c.transform.root) && !(c.GetType().Namespace ?? "").StartsWith("UnityEngine")) Fill(c);
        }

        /// <summary>An image covering the screen rectangle centred on (X, Y): a touch area or an icon.</summary>
        public static Image Area(string name, Transform parent, float x, float y, float width, float height)
        {
            var image = Make(name, parent).AddComponent<Image>();
            image.rectTransform.sizeDelta = new Vector2(width, height);
            image.rectTransform.position = new Vector3(x, y);
            return image;
        }

        /// <summary>Runs ACTION when the object under a touch gets the pointer event TYPE (the scene's EventTrigger).</summary>
        public static void OnPointer(Component area, EventTriggerType type, UnityAction action)
        {
            var trigger = area.GetComponent<EventTrigger>();
            if (trigger == null) trigger = area.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
        }

        /// <summary>An on-screen game button held while a touch on AREA is down.</summary>
        public static void Press(InGameButton button, Component area)
        {
            OnPointer(area, EventTriggerType.PointerDown, button.ButtonDown);
            OnPointer(area, EventTriggerType.PointerUp, button.ButtonUp);
        }

        /// <summary>The Start/Pause button, whose icon is returned (a container's StartImage), and the Quit button.</summary>
        public static Image StartAndQuit(Transform canvas, UnityAction start, UnityAction quit)
        {
            Button startButton = Button("Start", canvas, start);
            Button("Quit", canvas, quit);
            return Make("Icon", startButton.transform).AddComponent<Image>();
        }

        /// <summary>The white image a container fades in before it leaves; off until then.</summary>
        public static Image FadeToWhite(Transform canvas)
        {
            Image fade = Area("FadeToWhite", canvas, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
            fade.color = new Color(1, 1, 1, 0);
            fade.gameObject.SetActive(false);
            return fade;
        }
    }
}
