using UnityEngine;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The Android boot scene: the splash, then ExpansionLoader checks the expansion file and loads the main scene.
    public static partial class Scenes
    {
        static partial void RegisterBoot()
        {
            Engine.RegisterScene("Boot", () =>
            {
                Transform root = Make("Canvas").transform;
                Framework(root);
                var controller = Make("UIViewController", root, false).AddComponent<UIViewController>();
                controller._views.Add(Add<SplashView>("Splash", root));
                Add<ExpansionLoader>("ExpansionLoader").MainLevel = Main;
                FillAll();
                controller.gameObject.SetActive(true);
            });
        }
    }
}
