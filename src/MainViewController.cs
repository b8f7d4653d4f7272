using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Amazon.CognitoSync;
using UnityEngine.UI;
using dranevel.UI;
using dranevel.RoutineBuilding;
using dranevel.Localization;
using dranevel.DataStorage;
using dranevel.TcpClientPrime;
using dranevel.StoreHandler;
#if UNITY_IPHONE
using dranevel.iOS.HealthKit;
#endif

public class MainViewController : UIViewController {

	public static event Action<string> back;

	private static event Action confirmedBack;

	public static event Action viewStackCleared;

	public static event Action checkFirstTimeHome;

	public static event Action initialLoadFinished;

	public static event Action loginInitialized;

	public Sprite _homeSprite;
	public UIButton _backButton;
	public UIButton _teamButton;
	public UIButton _workoutButton;
	public UIButton _menuButton;
	public UIButton _gamesButton;
	private Sprite _defaultBack;

	[LocalizationKey("NoInternetHeader")]
	private string NO_INTERNET_HEADER = "No Connection";
	[LocalizationKey("NoInternetBody")]
	private string NO_INTERNET_BODY = "We could not retrieve your user data. You will be logged in as a guest.";
	[LocalizationKey("FirstTimeRoutineHeader")]
	private string FIRST_ROUTINE_HEADER = "Welcome to Workout!";
	[LocalizationKey("FirstTimeRoutineBody")]
	private string FIRST_ROUTINE_BODY = "Looking for a great workout? Why not try one of our plans? If you want to track a run or log an exercise you did today, Log a Single Exercise is the place to go.";
	[LocalizationKey("LoadingUserData")]
	private string LOADING_USER_DATA = "Loading User Data";
	[LocalizationKey("FirstSingleHeader")]
	private string FIRST_SINGLE_HEADER = "Single Exercises";
	[LocalizationKey("FirstSingleBody")]
	private string FIRST_SINGLE_BODY = "From here you can start tracking a run, or pick an exercise from our list and log it for the day.";
	[LocalizationKey("FirstManageHeader")]
	private string FIRST_MANAGE_HEADER = "Manage Plans";
	[LocalizationKey("FirstManageBody")]
	private string FIRST_MANAGE_BODY = "This is where you can see all the workout plans you have going on right now. You can delete a plan here to remove it from your calendar.";
	[LocalizationKey("FirstGamesHeader")]
	private string FIRST_GAMES_HEADER = "Games";
	[LocalizationKey("FirstGamesBody")]
	private string FIRST_GAMES_BODY = "This is where you can play Lanlevex games with the coins you have earned. Just tap one to get started!";
	[LocalizationKey("FirstInboxHeader")]
	private string FIRST_INBOX_HEADER = "Your Inbox";
	[LocalizationKey("FirstInboxBody")]
	private string FIRST_INBOX_BODY = "This is where you get messages from LanlevexFit and Team Invitations from your friends.";

	enum NavigationState {NONE, MENU, TEAM, WORKOUT, GAMES}
	private NavigationState _navState;

	public UIView _currentView;
	public UIView _navView;
	public UIView _topView;
	public UIView _mainView;
	public UIView _programView;
	public UIView _runView;
	public UIView _listView;
	public UIView _categoriesView;
	public UIView _createProgramView;
	public UIView _exerciseView;
	public UIView _alternateExerciseView;
	public UIView _calendarView;
	public UIView _workoutView;
	public UIView _menuView;
	public UIView _programWeekdayView;
	public UIView _gamesListView;
	public UIView _mailView;
	public UIView _teamView;
	public UIView _settingsView;
	public UIView _customRoutineView;
	public UIView _statsGeneralView;
	public UIView _statsHistoryView;
	public UIView _friendsView;
	public UIView _manageRoutinesView;
	public UIView _loginView;
	public UIView _logExerciseView;
	public UIView _storeView;
	public UIView _logView;
	public UIView _workoutActionView;
	public UIView _firstTimeView;

	public Loader LoaderInstance;
	private bool _viewChangeRequiresConfirm;
	private bool _backRequiresConfirm;
	private bool _clearStackHistoryWithConfirm;
	private bool _splashLoaded;
	private bool _includeNavBar;
	private bool _hitHomePage;
	private bool _noExpansionPath;
	private bool _backQuit;

	private const float BACK_TIME = 2f;
	private float _backTimer;

	private string _backConfirmTitle;
	private string _backConfirmInfo;
	private UIView _viewForConfirm;

	private Stack<UIView> _viewStack;


	protected override void OnInit() {
		base.OnInit();

		_viewStack = new Stack<UIView>();

	}

	protected override void OnActivate() {

		Calendar.pickStartDate += PickDate;
		RoutineManager.workoutCompleted += GoToMainMenu;
		RoutineManager.doneWithExercise += DoneWithExercise;
		RoutineManager.presentExercise += PresentExercise;
		RoutineManager.pickDays += GoToProgramWeekdayView;
		RoutineManager.loadCustomSummary += LoadSummary;
		RoutineManager.loadPrebuiltSummary += LoadPrebuiltSummary;
		RoutineManager.loadWorkout += GoToWorkoutView;
		RoutineManager.singleExerciseComplete += SingleExerciseComplete;
		RoutineManager.loadWorkoutValue += LoadWorkoutExercise;
		RoutineManager.loadAlternateWorkoutExercise += LoadAlternateWorkoutExercise;
		RoutineManager.loadSingleExercise += LoadSingleExerciseLog;
		RoutineManager.loadCustomRoutineWeekView += LoadCustomRoutineWeekView;
		RoutineManager.loadExerciseList += LoadExerciseList;
		RoutineManager.routineScheduled += RoutineScheduled;
		RoutineManager.loadStore += LoadStore;
		LanlevexFitUser.guestUser += GuestUser;

		LoadInitialUI();

	}

	protected override void OnDeactivate() {
		base.OnDeactivate();

		Calendar.pickStartDate -= PickDate;
		RoutineManager.workoutCompleted -= GoToMainMenu;
		RoutineManager.doneWithExercise -= DoneWithExercise;
		RoutineManager.presentExercise -= PresentExercise;
		RoutineManager.pickDays -= GoToProgramWeekdayView;
		RoutineManager.loadCustomSummary -= LoadSummary;
		RoutineManager.loadPrebuiltSummary -= LoadPrebuiltSummary;
		RoutineManager.loadWorkout -= GoToWorkoutView;
		RoutineManager.singleExerciseComplete -= SingleExerciseComplete;
		RoutineManager.loadWorkoutValue -= LoadWorkoutExercise;
		RoutineManager.loadAlternateWorkoutExercise -= LoadAlternateWorkoutExercise;
		RoutineManager.loadSingleExercise -= LoadSingleExerciseLog;
		RoutineManager.loadCustomRoutineWeekView -= LoadCustomRoutineWeekView;
		RoutineManager.loadExerciseList -= LoadExerciseList;
		RoutineManager.loadStore -= LoadStore;
		RoutineManager.routineScheduled -= RoutineScheduled;
		LanlevexFitUser.guestUser -= GuestUser;

		_viewStack.Clear();

	}

	protected override void OnPresent(UIView view) {
		if (_currentView.name == view.name) return;
		base.OnPresent(view);
		_viewStack.Push(view);
		_currentView = view;
	}

	private void Update() {
		if (_hasFocus && Input.GetKeyDown(KeyCode.Escape)) {
			Back(true);
		}
	}

	//this is only ran on initial load, sets the first view to be shown
	void LoadInitialUI() {

		if (LanlevexFitUser.CurrentUser != null && LanlevexFitUser.CurrentUser.AppHasLoaded) LoadMain();
		else SplashFadeDone();
	}

	void PresentSingleView(UIView view, bool clearStackHistory = false) {

		if (_viewChangeRequiresConfirm) {
			_viewForConfirm = view;
			_clearStackHistoryWithConfirm = clearStackHistory;
			PresentingView = false;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, Confirm, Cancel, true, string.Empty);
			return;
		}

		if (_currentView.name == view.name) return;

		PresentingView = true;

		RemoveUIView(_currentView);
		PresentUIView(view);

		if (clearStackHistory)
			RestoreStackToFlowStart();
	}

	//this sets the bool to true to have a pop up verifying backing out of the view and warns the user.
	public static void ViewChangeRequiresConfirm(string title, string message, Action callback) {
		MainViewController m = UIViewController.Instance as MainViewController;
		m._viewChangeRequiresConfirm = true;
		m._backConfirmTitle = title;
		m._backConfirmInfo = message;
		confirmedBack = callback;
	}

	//this sets the bool to false to remove the back functionality to ask the user to confirm
	//this will be used in almost all cases where we are transitioning back to an already loaded view
	public static void ClearViewConfirm() {
		MainViewController m = UIViewController.Instance as MainViewController;
		m._viewChangeRequiresConfirm = false;
		m._viewForConfirm = null;
		confirmedBack = null;
	}

	//user presses back button:
		//are we currently in a view controller that needs last state confirmation or new info (like time, etc):
			//if so, set the back variables, AlertView to the state we expect it and point the callback that we need
	public static void BackRequiresConfirm(string title, string message, Action callback, bool includeNavBar = true) {
		MainViewController m = UIViewController.Instance as MainViewController;
		m._backRequiresConfirm = true;
		m._backConfirmTitle = title;
		m._backConfirmInfo = message;
		m._includeNavBar = includeNavBar;
		confirmedBack = callback;
	}

	//clear out our bool flag
	public static void ClearBackConfirm() {
		MainViewController m = UIViewController.Instance as MainViewController;
		m._backRequiresConfirm = false;
		m._includeNavBar = false;
		m._viewForConfirm = null;
		confirmedBack = null;
	}

	public static void GoBack() {
		MainViewController m = UIViewController.Instance as MainViewController;
		m.Back();
	}
		
	public static void BeginLoad() {

		MainViewController m = (MainViewController)UIViewController.Instance;
		LoadAlert.Instance.StartLoad(m.LOADING_USER_DATA, m.TimeOutCallback, 1f, 20f, .25f);

		AWSBinding.Instance.GetTeam();
	}

	public static void LoadMain() {

		MainViewController m = UIViewController.Instance as MainViewController;

		if (!LanlevexFitUser.CurrentUser.AppHasLoaded) LanlevexFitUser.CurrentUser.AppHasLoaded = true;

		if (m && !m._hitHomePage) {

			if (m._topView) m._topView.Activate(false);
			if (m._navView) m._navView.Activate(false);
			if (m._loginView) m._loginView.Deactivate(false);
			if (m._mainView) {
				m._mainView.Activate(false);
				m.ShowTopButtons();
			}

			m._currentView = m._mainView;

			m._hitHomePage = true;
			m._viewStack.Push(m._mainView);
		}
	}

	void ShowTopButtons() {

		_menuButton.Activate();
		_gamesButton.Activate();
		_workoutButton.Activate();
	}

	void RestoreStackToFlowStart() {
		SetViewStackToStart();
		_viewStack.Push(_currentView);
		if (viewStackCleared != null) viewStackCleared();
	}

	void SetViewStackToStart() {
		ClearStack();
		_viewStack.Push(_mainView);
	}

	void ClearStack() {
		_viewStack.Clear();
	}
		
	void CheckNavigationState() {

		switch (_navState) {
		case NavigationState.WORKOUT:
			Color workoutColor;
			Text workoutText = _workoutButton._text;
			ColorBlock workoutColors = _workoutButton._button.colors;
			workoutColor = workoutColors.normalColor;
			_workoutButton._button.image.color = workoutColor;
			workoutText.color = workoutColor;
			break;
		case NavigationState.GAMES:
			Color gamesColor;
			Text gamesText = _gamesButton._text;
			gamesColor = _gamesButton._button.colors.normalColor;
			_gamesButton._button.image.color = gamesColor;
			gamesText.color = gamesColor;
			break;
		case NavigationState.MENU:
			Color menuColor;
			Text menuText = _menuButton._text;
			menuColor = _menuButton._button.colors.normalColor;
			_menuButton._button.image.color = menuColor;
			menuText.color = menuColor;
			break;
		case NavigationState.TEAM:
			Color teamColor;
			Text teamText = _teamButton._text;
			teamColor = _teamButton._button.colors.normalColor;
			_teamButton._button.image.color = teamColor;
			teamText.color = teamColor;
			break;
		}
		_navState = NavigationState.NONE;

		if (_currentView == _programView) {
			_workoutButton._text.color = _workoutButton._button.colors.pressedColor;
			_workoutButton._button.image.color = _workoutButton._button.colors.pressedColor;
			_navState = NavigationState.WORKOUT;
		}
		else if (_currentView == _teamView) {
			_teamButton._text.color = _teamButton._button.colors.pressedColor;
			_teamButton._button.image.color = _teamButton._button.colors.pressedColor;
			_navState = NavigationState.TEAM;
		}
		else if (_currentView == _gamesListView) {
			_gamesButton._text.color = _gamesButton._button.colors.pressedColor;
			_gamesButton._button.image.color = _gamesButton._button.colors.pressedColor;
			_navState = NavigationState.GAMES;
		}
		else if (_currentView == _menuView) {
			_menuButton._text.color = _menuButton._button.colors.pressedColor;
			_menuButton._button.image.color = _menuButton._button.colors.pressedColor;
			_navState = NavigationState.MENU;
		}
	}

	void PresentWalkthrough() {
		_currentView.Deactivate(false);
		_currentView = _firstTimeView;
		_firstTimeView.ActivateWithoutAnimation();
	}

	public static bool HasHitHome() {
		if (UIViewController.Instance is MainViewController) return (UIViewController.Instance as MainViewController)._hitHomePage;
		return false;
	}

	public static bool SplashHasLoaded() {
		return (UIViewController.Instance as MainViewController)._splashLoaded;
	}

	void LoadInitialLogin() {
		if (_topView) _topView.Activate(false);
		if (_currentView != null) _currentView.Deactivate(false);
		if (_loginView) _loginView.Activate(false);
	}

	void LoadInitialMain() {
		if (_topView) _topView.Activate(false);
		if (_currentView != null) _currentView.Deactivate(false);
		if (_navView) _navView.Activate(false);
		if (_mainView) {
			_mainView.Activate(false);
			ShowTopButtons();
			_currentView = _mainView;
		}

		_hitHomePage = true;
		LanlevexFitUser.CurrentUser.AppHasLoaded = true;
		_viewStack.Push(_mainView);
	}

	//navigation :
		//back button
	public void Back(bool device = false) {
		if (PresentingView == true) return;

		if (_viewStack.Count <= 1 && device) {
			LanlevexFitUser.CurrentUser.Save();
			Application.Quit();
			return;
		}
		if (_viewStack.Count <= 1) return;

		if (_viewChangeRequiresConfirm || _backRequiresConfirm) {
			_viewForConfirm = null;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, Confirm, Cancel, true, string.Empty);
			return;
		}

		PresentingView = true;

		_viewStack.Peek().Deactivate(true);

		if (back != null) back(_viewStack.Peek().name);

		_viewStack.Pop();
		_viewStack.Peek().Activate(true);
		_currentView = _viewStack.Peek();
	}

	//title button
	public void TitleButton() {
		if (PresentingView == true || _viewStack.Count == 1) return;

		if (_viewChangeRequiresConfirm || _backRequiresConfirm) {
			_viewForConfirm = null;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, TitleConfirm, TitleCancel, true, string.Empty);
			return;
		}

		ClearStack();
		PresentSingleView(_mainView);
	}

	//main menu button
	public void GoToMainMenu() {
		if (PresentingView == true || _mainView == _currentView) return;

		if (_viewChangeRequiresConfirm || _backRequiresConfirm) {
			_viewForConfirm = null;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, TitleConfirm, TitleCancel, true, string.Empty);
			return;
		}

		ClearStack();
		PresentSingleView(_mainView);
	}

	//plans button
	public void GoToPrograms() {
		if (PresentingView == true || _programView == _currentView) return;

		if (_includeNavBar) {
			_viewForConfirm = _programView;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, NavConfirm, Cancel, true, string.Empty);
			return;
		}

		PresentSingleView(_programView, true);

		if (LanlevexFitUser.CurrentUser.FirstTimeRoutine) {
			AlertView.Present(FIRST_ROUTINE_HEADER, FIRST_ROUTINE_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeRoutine = false;
		}

	}

	//run button
	public void GoToRun() {
		if (PresentingView == true || _runView == _currentView) return;

		PresentSingleView(_runView);
	}

	public void GoToProgramSummary() {
		if (PresentingView == true || _createProgramView == _currentView) return;

		PresentSingleView(_createProgramView);
	}

	public void GoToExercise() {
		if (PresentingView == true || _exerciseView == _currentView) return;

		PresentSingleView(_exerciseView);
	}

	//exercise categories
	public void GoToCategoriesView() {
		if (PresentingView == true || _categoriesView == _currentView) return;

		PresentSingleView(_categoriesView);
	}

	public void GoToListView() {
		if (PresentingView == true || _listView == _currentView) return;

		PresentSingleView(_listView);
	}

	public void GoToCalendar() {
		if (PresentingView == true || _calendarView == _currentView) return;

		PresentingView = true;
		RemoveUIView(_currentView);
		PresentUIView(_calendarView);
	}

	//menu button
	public void GoToMenu() {
		if (PresentingView == true || _menuView == _currentView) return;

		if (_includeNavBar) {
			_viewForConfirm = _menuView;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, NavConfirm, Cancel, true, string.Empty);
			return;
		}

		PresentSingleView(_menuView, true);
	}

	public void GoToWorkoutView() {
		if (PresentingView == true || _workoutView == _currentView) return;

		PresentSingleView(_workoutView);
	}
	
	public void CloseWorkoutVieW() {

	}

	public void GoToProgramWeekdayView() {
		if (PresentingView == true || _programWeekdayView == _currentView) return;

		PresentingView = true;

		PresentSingleView(_programWeekdayView, true);
	}

	//games button
	public void GoToGamesList() {
		if (PresentingView == true || _gamesListView == _currentView) return;

		if (_includeNavBar) {
			_viewForConfirm = _gamesListView;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, NavConfirm, Cancel, true, string.Empty);
			return;
		}

		PresentSingleView(_gamesListView, true);

		if (LanlevexFitUser.CurrentUser.FirstTimeGames) {
			AlertView.Present(FIRST_GAMES_HEADER, FIRST_GAMES_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeGames = false;
		}
	}

	//mail button
	public void GoToMail() {
		if (PresentingView == true || _mailView == _currentView) return;
		
		PresentSingleView(_mailView, true);

		if (LanlevexFitUser.CurrentUser.FirstTimeInbox) {
			AlertView.Present(FIRST_INBOX_HEADER, FIRST_INBOX_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeInbox = false;
		}
	}

	//team button
	public void GoToTeams() {
		if (PresentingView == true || _teamView == _currentView) return;

		if (_includeNavBar) {
			_viewForConfirm = _teamView;
			AlertView.Present(_backConfirmTitle, _backConfirmInfo, NavConfirm, Cancel, true, string.Empty);
			return;
		}

		PresentSingleView(_teamView, true);
	}

	//profile icon
	public void GoToSettings() {
		if (PresentingView == true || _settingsView == _currentView) return;

		PresentSingleView(_settingsView, true);
	}

	public void GoToCustomRoutineView() {
		if (PresentingView == true || _customRoutineView == _currentView) return;

		PresentSingleView(_customRoutineView);
	}

	//stats general
	public void GoToStatsGeneral() {
		if (PresentingView == true || _statsGeneralView == _currentView) return;
		
		PresentSingleView(_statsGeneralView, true);
	}
	
	//stats history
	public void GoToStatsHistory() {
		if (PresentingView == true || _statsHistoryView == _currentView) return;

		PresentSingleView(_statsHistoryView);
	}

	//friends button
	public void GoToFriends() {
		if (PresentingView == true || _friendsView == _currentView) return;
		
		PresentSingleView(_friendsView, true);

	}

	public void GoToManageRoutinesView() {
		if (PresentingView == true || _manageRoutinesView == _currentView) return;

		PresentSingleView(_manageRoutinesView);

		if (LanlevexFitUser.CurrentUser.FirstTimeManagePlans) {
			AlertView.Present(FIRST_MANAGE_HEADER, FIRST_MANAGE_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeManagePlans = false;
		}

	}

	public void GoToLogExercise() {
		if (PresentingView == true || _logExerciseView == _currentView) return;

		PresentSingleView(_logExerciseView);

		if (LanlevexFitUser.CurrentUser.FirstTimeSingleExercise) {
			AlertView.Present(FIRST_SINGLE_HEADER, FIRST_SINGLE_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeSingleExercise = false;
		}
	}

	public void GoToStore() {
		if (PresentingView == true || _storeView == _currentView) return;
		
		PresentSingleView(_storeView, true);
	}

	public void GoToWorkoutActionView() {
		if (PresentingView == true || _workoutActionView == _currentView) return;

		PresentingView = true;
		PresentSingleView(_workoutActionView);
	}

	public void GoToViewByIter(int iter) {
		if (PresentingView == true | _views[iter] == _currentView) return;

		PresentingView = true;
		PresentSingleView(_views[iter]);
	}

	//walkthrough
	public void WalkthroughDone() {
		LanlevexFitUser.CurrentUser.FirstTimeHome = false;
		LanlevexFitUser.CurrentUser.SetupCognito();
	}

	//uiviews
	void Confirm() {
		UIView view = _viewForConfirm;
		_includeNavBar = false;
		_viewChangeRequiresConfirm = false;
		_backRequiresConfirm = false;
		if (confirmedBack != null) confirmedBack();
		confirmedBack = null;

		if (view == null) Back();
		else PresentSingleView(view, _clearStackHistoryWithConfirm);
	}

	void Cancel() {

	}

	void NavConfirm() {
		_includeNavBar = false;
		_viewChangeRequiresConfirm = false;
		_backRequiresConfirm = false;
		if (confirmedBack != null) confirmedBack();
		confirmedBack = null;
		PresentSingleView(_viewForConfirm, _clearStackHistoryWithConfirm);
	}

	void TitleConfirm() {
		_includeNavBar = false;
		_viewChangeRequiresConfirm = false;
		_backRequiresConfirm = false;
		if (confirmedBack != null) confirmedBack();
		confirmedBack = null;
		GoToMainMenu();
	}

	void TitleCancel() {

	}

	void QuitConfirm() {
		Application.Quit();
	}

	void TimeOutCallback() {
		LoadAlert.Instance.Done();

		AlertView.Present(NO_INTERNET_HEADER, NO_INTERNET_BODY, checkFirstTimeHome);
		LanlevexFitUser.CurrentUser.SetStatusNoConnection();
		enabled = false;
	}

	void PickDate() {
		GoToCalendar();
	}

	//we are done with an exercise with a weekly routine:
	void DoneWithExercise() {
		GoToProgramWeekdayView();
	}

	void PresentExercise() {
		RemoveUIView(_currentView);
		PresentUIView(_exerciseView);
	}

	void PickDays() {
		GoToProgramWeekdayView();
	}

	void LoadSummary() {
		GoToCustomRoutineView();
	}

	void LoadPrebuiltSummary() {
		GoToProgramSummary();
	}

	void SingleExerciseComplete() {
		SetViewStackToStart();
		_viewStack.Push(_programView);
		GoToLogExercise();
	}

	void LoadWorkoutExercise(ExerciseValue exercise) {
		_viewStack.Clear();
		_viewStack.Push(_mainView);
		_viewStack.Push(_workoutView);
		PresentSingleView(_logView);
		(_logView as SingleExerciseLogView).LoadRecordedExercise(exercise);
	}

	void LoadSingleExerciseLog(Exercise exercise) {
		PresentSingleView(_logView);
		(_logView as SingleExerciseLogView).LoadSingleExercise(exercise);
	}

	void LoadAlternateWorkoutExercise() {
		_viewStack.Clear();
		_viewStack.Push(_mainView);
		_viewStack.Push(_workoutView);
		PresentSingleView(_alternateExerciseView);
	}

	void LoadCustomRoutineWeekView() {
		GoToProgramWeekdayView();
	}

	void LoadExerciseList() {
		GoToListView();
	}

	void LoadStore() {
		PresentSingleView(_storeView, true);
	}

	void RoutineScheduled() {
		GoToMainMenu();
	}

	void SplashFadeDone() {

		if (_currentView != null) _currentView.Deactivate(false);
		
		_splashLoaded = true;

		#if UNITY_IPHONE
		HealthKitBinding.Init();
		#endif

		if (LanlevexFitUser.CurrentUser.FirstTimeHome) PresentWalkthrough();
		else {
			LoadAlert.Instance.StartLoad("Loading Local Data", null, 1f, 30f, .15f);
			LanlevexFitUser.CurrentUser.SetupCognito();
		}
	}

	void GuestUser(bool exists) {
		//we found a user on file
		if (exists) LoadInitialMain();
		else {
			LoadAlert.Instance.Done();
			LoadInitialLogin();
		}
	}

}
