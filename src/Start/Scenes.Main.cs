/*
 * Builds the main scene in one pass: a canvas whose Framework call returns the alerts layer, the
 * long-lived services, the managers, then MainViewController with its top bar, nav bar and every
 * view. Managers that touch data share a single SimpleSQLManager, and several views are assigned
 * both to mvc and to RoutineManager or Calendar, so both hold the same object. The controller is
 * created inactive and switched on only at the end, after the per-area Wire methods have filled
 * their views, the alerts have moved to the top and FillAll has run. Because mvc and canvas are
 * static fields, View, NavButton, Intro and the Wire methods all need BuildMain to set them first.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using SimpleSQL;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The main scene "AndroidStartup": the kept-alive services, the managers, MainViewController with every view, and the alerts.
    public static partial class Scenes
    {
        /// <summary>
        /// Shared with the other Scenes parts: the Wire methods and the helpers read it, so it must
        /// be assigned before any of them runs.
        /// </summary>
        static MainViewController mvc;
        /// <summary>
        /// The parent of every view made by View; it is assigned inside the Framework call below.
        /// </summary>
        static Transform canvas;

        static void BuildMain()
        {
            // The assignment to canvas runs before Framework is called, so canvas is already set
            // when Framework receives it.
            Transform alerts = Framework(canvas = Make("Canvas").transform);

            // Kept-alive services (each destroys its duplicate when the scene is entered again).
            Add<AppStateWatcher>("AppStateWatcher");
            var user = Add<LanlevexFitUser>("LanlevexFitUser");
            user.ExpMod = 0.01f;
            user.DataCacheInterval = 30f;
            Add<AWSBinding>("AWSBinding");
            Add<MainThreadDispatcher>("MainThreadDispatcher");
            Add<DeveloperAPI>("DeveloperAPI");
            Add<FacebookLogin>("FacebookLogin");
            var plus = Add<GooglePlusAPI>("GooglePlusAPI");
            // Each web-based service gets its own UniWebView component on its own object;
            // GoogleFitAPI and OAuthManager below follow the same pattern.
            plus.WebView = plus.gameObject.AddComponent<UniWebView>();
            var fit = Add<GoogleFitAPI>("GoogleFitAPI");
            fit.WebView = fit.gameObject.AddComponent<UniWebView>();
            Add<WalgreensAPI>("WalgreensAPI");
            Add<HealthGraphAPI>("HealthGraphAPI");
            var oauth = Add<OAuthManager>("OAuthManager");
            oauth.WebView = oauth.gameObject.AddComponent<UniWebView>();
            Add<AndroidStepManager>("AndroidStepManager");

            // Scene managers.
            var db = Add<SimpleSQLManager>("Database");
            // FitnessDatabase, RoutineManager and HealthManager all receive this one
            // SimpleSQLManager.
            Add<FitnessDatabase>("FitnessDatabase")._database = db;
            Add<CategoryIconUtility>("CategoryIconUtility");
            var routines = Add<RoutineManager>("RoutineManager");
            routines._database = db;
            var calendar = Add<Calendar>("Calendar");
            Add<HealthManager>("HealthManager")._database = db;
            Add<TouchManager>("TouchManager");
            Add<HashUtility>("HashUtility");

            // The shell: top bar, nav bar and every view.
            mvc = Make("MainViewController", canvas, false).AddComponent<MainViewController>();
            // Splash is the one view here created active, and it starts as the current view; every
            // other View call leaves its view inactive.
            mvc._currentView = View<SplashView>("Splash", true);
            mvc._topView = View<UIView>("TopBar");
            Button("Title", mvc._topView.transform, mvc.TitleButton, "LanlevexFit");
            mvc._backButton = Add<UIButton>("Back", mvc._topView.transform);
            Wire(mvc._backButton, () => mvc.Back());
            Add<CoinUI>("Coins", mvc._topView.transform);
            mvc._navView = View<UIView>("NavBar");
            mvc._menuButton = NavButton("Menu", mvc.GoToMenu);
            mvc._workoutButton = NavButton("Workout", mvc.GoToPrograms);
            mvc._teamButton = NavButton("Team", mvc.GoToTeams);
            mvc._gamesButton = NavButton("Games", mvc.GoToGamesList);
            // Only the four nav buttons go into the nav bar's element list; the title, back button
            // and coins are parented to the top bar without being listed.
            mvc._navView._elements.AddRange(new UIBase[] { mvc._menuButton, mvc._workoutButton, mvc._teamButton, mvc._gamesButton });

            // Chained assignment: mvc and the calendar hold the same Home view, and RoutineManager
            // is given it too further down.
            mvc._mainView = calendar._mainMenuView = View<UIListView>("Home");
            mvc._loginView = View<LoginView>("Login");
            var intro = View<ClampToListItem>("Intro");
            mvc._firstTimeView = intro;
            Intro(intro);
            var menu = View<MenuView>("Menu");
            mvc._menuView = menu;
            menu._settingsText = Entry(menu.transform, "Settings", mvc.GoToSettings);
            menu._statsText = Entry(menu.transform, "Stats", mvc.GoToStatsGeneral);
            menu._inboxText = Entry(menu.transform, "Inbox", mvc.GoToMail);
            menu._calendarText = Entry(menu.transform, "Calendar", mvc.GoToCalendar);
            menu._routinesText = Entry(menu.transform, "Routines", mvc.GoToPrograms);
            menu._gamesText = Entry(menu.transform, "Games", mvc.GoToGamesList);
            menu._teamText = Entry(menu.transform, "Team", mvc.GoToTeams);
            menu._shopText = Entry(menu.transform, "Shop", mvc.GoToStore);
            menu._friendsText = Entry(menu.transform, "Friends", mvc.GoToFriends);
            mvc._programView = View<RoutineView>("Workouts");
            mvc._runView = View<RunView>("Run");
            mvc._listView = routines._listView = View<UIListView>("List");
            mvc._categoriesView = View<CategoriesView>("Categories");
            mvc._createProgramView = routines._presetRoutineSummaryView = View<RoutineSummaryView>("PlanSummary");
            mvc._exerciseView = routines._exerciseView = View<UIView>("Exercise");
            mvc._alternateExerciseView = View<UIView>("AlternateExercise");
            mvc._calendarView = calendar._calendarView = View<UIListView>("Calendar View");
            mvc._workoutView = routines._workoutView = View<UIListView>("WorkoutDay");
            mvc._programWeekdayView = routines._programWeekdayView = View<SetRoutineWeekdaysView>("Weekdays");
            mvc._gamesListView = View<UIView>("GamesList");
            mvc._mailView = View<MessageView>("Inbox");
            mvc._teamView = View<Team>("TeamView");
            mvc._settingsView = View<SettingsView>("SettingsView");
            mvc._customRoutineView = routines._customRoutineSummaryView = View<CustomRoutineSummaryView>("CustomPlan");
            mvc._statsGeneralView = View<StatisticsView>("Statistics");
            // A plain UIView here; WireStatistics builds its header, interval buttons, graph and
            // list.
            mvc._statsHistoryView = View<UIView>("StatisticsHistory");
            mvc._friendsView = View<FriendsView>("FriendsView");
            mvc._manageRoutinesView = routines._routineListView = View<ScheduledRoutinesView>("ManagePlans");
            mvc._logExerciseView = View<UIView>("LogExercise");
            mvc._storeView = View<Store>("Shop");
            mvc._logView = View<SingleExerciseLogView>("ExerciseLog");
            mvc._workoutActionView = View<WorkoutView>("WorkoutSession");
            routines._mainView = mvc._mainView;
            Settings((SettingsView)mvc._settingsView);

            // Login screen.
            var login = (LoginView)mvc._loginView;
            Button("Guest", login.transform, login.Guest, "Continue as Guest");
            Button("Facebook", login.transform, login.Facebook, "Log in with Facebook");
            Button("GooglePlus", login.transform, login.GooglePlus, "Log in with Google+");
            Button("Developer", login.transform, login.Developer, "Log in with Email");

            // The app's alerts sit above the views.
            Add<LoginAlert>("LoginAlert", alerts, false);
            Add<UserNameView>("UserNameView", alerts, false);
            Add<CountdownAlert>("CountdownAlert", alerts, false);
            Add<CustomActivityAlert>("CustomActivityAlert", alerts, false);
            Add<GoalCompleteView>("GoalCompleteView", alerts, false);
            Add<RunGoalAlert>("RunGoalAlert", alerts, false);
            Add<ExerciseAlert>("ExerciseAlert", alerts, false);
            Add<RoutinePurchasableAlert>("RoutinePurchasableAlert", alerts, false);
            Add<PostMessageAlert>("PostMessageAlert", alerts, false);
            Add<TeamPopUp>("TeamPopUp", alerts, false);
            // The inside of each area's views and their wiring, one file an area.
            WireRoutines(routines, calendar);
            WireStatistics((StatisticsView)mvc._statsGeneralView);
            WireAccounts(alerts);
            WireSocial(alerts);
            WireShop((Store)mvc._storeView, alerts);
            WireGames(mvc._gamesListView);
            WireRun((RunView)mvc._runView, alerts);
            WireEffects();
            WireHealth();

            // Moves the alerts layer after the views added to canvas since Framework ran, so uGUI
            // draws the alerts above them.
            alerts.SetAsLastSibling();

            FillAll();
            // Activation comes last, so the controller starts with all views, buttons and Wire
            // results already assigned.
            mvc.gameObject.SetActive(true);
        }

        static partial void WireRoutines(RoutineManager routines, Calendar calendar);
        static partial void WireStatistics(StatisticsView statistics);
        static partial void WireAccounts(Transform alerts);
        static partial void WireSocial(Transform alerts);
        static partial void WireShop(Store store, Transform alerts);
        static partial void WireGames(UIView gamesList);
        static partial void WireRun(RunView run, Transform alerts);
        static partial void WireEffects();
        static partial void WireHealth();

        /// <summary>
        /// Parents the view to canvas and registers it in mvc._views; it can only be called after
        /// mvc is set, which is why it is first used right after the controller is made.
        /// </summary>
        static T View<T>(string name, bool active = false) where T : UIView
        {
            T view = Add<T>(name, canvas, active);
            mvc._views.Add(view);
            return view;
        }

        /// <summary>
        /// Parents the button to the nav bar, so mvc._navView must be assigned first; the caller
        /// adds the results to the nav bar's element list.
        /// </summary>
        static UIButton NavButton(string name, UnityEngine.Events.UnityAction onClick)
        {
            var b = Add<UIButton>(name, mvc._navView.transform);
            Fill(b);
            Wire(b, onClick);
            return b;
        }

        // The first-run intro: swipe pages with their markers, Skip and Done.
        static void Intro(ClampToListItem intro)
        {
            // The intro is held at a minimum layout size of 1080 by 1920, with four pages, Page1
            // to Page4, under Pages.
            intro.Layout = intro.gameObject.AddComponent<LayoutElement>();
            intro.Layout.minWidth = 1080;
            intro.Layout.minHeight = 1920;
            intro.FilePath = "Walkthrough/Page";
            intro._listTransform = Make("Pages", intro.transform).GetComponent<RectTransform>();
            for (int i = 1; i <= 4; i++) intro._listItems.Add(Add<UIImage>("Page" + i, intro._listTransform));
            // Marker colours: opaque white for filled and white at half alpha for empty.
            intro._filledColor = Color.white;
            intro._emptyColor = new Color(1, 1, 1, 0.5f);
            intro.MarkerPrefab = Prefab<UIImage>("Marker");
            intro.SkipText = Add<UIButton>("Skip", intro.transform);
            intro._donebutton = Add<UIButton>("Done", intro.transform);
            Fill(intro.SkipText);
            Fill(intro._donebutton);
            // Skip and Done both end the walkthrough through mvc.WalkthroughDone; only Skip is
            // listed as an element, and Done starts with PresentVisuals(false).
            Wire(intro.SkipText, mvc.WalkthroughDone);
            Wire(intro._donebutton, mvc.WalkthroughDone);
            intro._elements.Add(intro.SkipText);
            intro._donebutton.PresentVisuals(false);
        }

        // Settings: a connect row per outside service, with the in/out sprites that show its state.
        static void Settings(SettingsView s)
        {
            s._googleFitImage = Row(s, "GoogleFit", s.GoogleFitConnection);
            s._googlePlusImage = Row(s, "GooglePlus", s.GooglePlusConnection);
            s._walgreensImage = Row(s, "Walgreens", s.WalgreensConnection);
            s._runkeeperImage = Row(s, "RunKeeper", s.RunkeeperConnection);
            s._facebookImage = Row(s, "Facebook", s.FacebookConnection);
            // Row returns the State image made inside the button, so its parent is that row's
            // button; these two fields hold the whole Facebook and Google+ button objects.
            s.FacebookObj = s._facebookImage.transform.parent.gameObject;
            s.GooglePlusObj = s._googlePlusImage.transform.parent.gameObject;
            s.DeveloperObj = Button("Developer", s.transform, s.DeveloperConnection).gameObject;
            // The first Text found under the Developer button.
            s._loginText = s.DeveloperObj.GetComponentInChildren<Text>();
            s.GoogleFitIn = Art("GoogleFitIn"); s.GoogleFitOut = Art("GoogleFitOut");
            s.GooglePlusIn = Art("GooglePlusIn"); s.GooglePlusOut = Art("GooglePlusOut");
            s.WalgreensIn = Art("WalgreensIn"); s.WalgreensOut = Art("WalgreensOut");
            s.RunKeeperIn = Art("RunKeeperIn"); s.RunKeeperOut = Art("RunKeeperOut");
            s.FacebookIn = Art("FacebookIn"); s.FacebookOut = Art("FacebookOut");
            // Until a service announces its saved state, each row shows "In" (not connected).
            s._googleFitImage.sprite = s.GoogleFitIn; s._googlePlusImage.sprite = s.GooglePlusIn;
            s._walgreensImage.sprite = s.WalgreensIn; s._runkeeperImage.sprite = s.RunKeeperIn;
            s._facebookImage.sprite = s.FacebookIn;
        }

        /// <summary>
        /// Builds a button wired to onClick and returns a State image inside it, which Settings
        /// uses to show the service's in or out sprite.
        /// </summary>
        static Image Row(SettingsView s, string name, UnityEngine.Events.UnityAction onClick)
        {
            Button b = Button(name, s.transform, onClick);
            return Make("State", b.transform).AddComponent<Image>();
        }
    }
}
