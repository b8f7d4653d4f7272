using System;
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // Builds each scene in code, as the scene files would hold it. Each scene's builder is in a file of its own.
    public static partial class Scenes
    {
        public const string Main = "AndroidStartup";

        // The project's script execution order: localization and the framework's alerts, the app-state watcher, the user,
        // the services, the database, then the managers that read it; lower wakes and starts first.
        static readonly Type[][] Order =
        {
            new[] { typeof(LocalizationDictionary), typeof(UIAlertController), typeof(AlertView), typeof(LoadAlert), typeof(SingleInputAlert) },
            new[] { typeof(AppStateWatcher) },
            new[] { typeof(LanlevexFitUser) },
            new[] { typeof(AWSBinding), typeof(DeveloperAPI), typeof(FacebookLogin), typeof(OAuthManager), typeof(AndroidStepManager),
                    typeof(HealthGraphAPI), typeof(MainThreadDispatcher) },
            new[] { typeof(SimpleSQL.SimpleSQLManager) },
            new[] { typeof(FitnessDatabase) },
            new[] { typeof(CategoryIconUtility) },
            new[] { typeof(RoutineManager) },
            new[] { typeof(Calendar) },
            new[] { typeof(HealthManager) },
        };

        public static void Register()
        {
            for (int i = 0; i < Order.Length; i++)
                foreach (Type t in Order[i]) Engine.ExecutionOrder[t] = i - Order.Length;
            // The UI controller inits every view after the services wake, and presents the first one last of all.
            Engine.ExecutionOrder[typeof(MainViewController)] = Engine.ExecutionOrder[typeof(UIViewController)] = 100;
            // These announce their saved state once, as they wake: after the views have subscribed (Settings shows it).
            Engine.ExecutionOrder[typeof(GooglePlusAPI)] = Engine.ExecutionOrder[typeof(GoogleFitAPI)] = Engine.ExecutionOrder[typeof(WalgreensAPI)] = 101;
            Engine.RegisterScene(Main, BuildMain);
            RegisterPong();
            RegisterSuperBreakout();
            RegisterCentipede();
            RegisterRoutineEditor();
            RegisterBoot();
            RegisterRollingBall();
        }
        static partial void RegisterPong();
        static partial void RegisterSuperBreakout();
        static partial void RegisterCentipede();
        static partial void RegisterRoutineEditor();
        static partial void RegisterBoot();
        static partial void RegisterRollingBall();

        /// <summary>What every scene with the maker's UI holds: localization, the alert controller and the common alerts.</summary>
        public static Transform Framework(Transform canvas)
        {
            Add<LocalizationDictionary>("LocalizationDictionary");
            Add<UIAlertController>("UIAlertController");
            Transform alerts = Make("Alerts", canvas).transform;
            Add<AlertView>("AlertView", alerts, false);
            Add<LoadAlert>("LoadAlert", alerts, false);
            Add<SingleInputAlert>("SingleInputAlert", alerts, false);
            return alerts;
        }
    }
}
