using UnityEngine;

namespace LanlevexFit.Start
{
    // Builds each scene in code, as the scene files would hold it.
    public static class Scenes
    {
        public const string Main = "AndroidStartup";

        public static void Register()
        {
            Engine.RegisterScene(Main, BuildMain);
        }

        static void BuildMain()
        {
            new GameObject("Main Camera", typeof(Camera));
        }
    }
}
