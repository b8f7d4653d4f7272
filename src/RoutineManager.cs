/*
 * Runs the app's workout plans from one Unity component. It loads the scheduled plans and a
 * per-install daily-activity plan from a local SQL database, builds the calendar's workouts for a
 * month, and drives the views for browsing exercises and plans, building or adjusting a plan's
 * week, scheduling it and stepping through a workout. The current UIFlow value decides what shared
 * buttons and handlers do, so most public and event methods first check or set it. Finished,
 * logged and abandoned exercises are written back to the database and fed into running exercise
 * and plan statistics. Long saves and notification scheduling run as coroutines behind a loading
 * alert, and custom plans show ads before their completion events fire.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using LinqTools;
using dranevel.UI;
using dranevel.Localization;

/// <summary>
/// Other code reaches the single instance through the static Instance field. The static events let
/// views react without holding a reference, and each one is raised only after a null check, so an
/// event with no subscribers is skipped.
/// </summary>
public class RoutineManager : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// PlayerPrefs key for the daily-activity plan's generated GUID, so exercises logged on any
	/// launch attach to the same plan id.
	/// </summary>
	private const string MISC_ROUTINE_KEY = "MiscellaneousRoutine";
	private const string PURCHASED_ROUTINES_KEY = "PurchasedRoutines";
	private const string DEFAULT_ICON = "Default";
	private const string FREE_ROUTINE_ID = "routines.ClassicBodyweightAbs";
	/// <summary>
	/// Week count that a new custom plan's length field is reset to when its summary opens.
	/// </summary>
	private const int DEFAULT_LENGTH = 1;
	private const int LAST_ITEM = 6;
	/// <summary>
	/// Experience points shown when a workout ends, chosen by the workout's difficulty; any other
	/// difficulty gives 0.
	/// </summary>
	private const int EASY_WORKOUT_XP = 25;
	private const int MODERATE_WORKOUT_XP = 50;
	private const int SEVERE_WORKOUT_XP = 75;

	// Ad unit IDs
	private const string BANNER_CUSTOM_ROUTINE = "YOUR_BANNER_AD_UNIT_ID";
	/// <summary>
	/// Ad unit identifiers passed to the mobile ads constructors. The scheduled-plan interstitial
	/// plays after a custom plan is scheduled; the workout interstitial plays when a custom workout
	/// starts and again when it completes.
	/// </summary>
	private const string INTERSTITIAL_SCHEDULED_CUSTOM_ROUTINE = "YOUR_SCHEDULED_ROUTINE_INTERSTITIAL_AD_UNIT_ID";
	private const string INTERSTITIAL_CUSTOM_WORKOUT = "YOUR_CUSTOM_WORKOUT_INTERSTITIAL_AD_UNIT_ID";

	#region Localized Strings
	/// <summary>
	/// Each string field below is tagged with the key of its localized entry, and its literal is
	/// the field's initial value.
	/// </summary>
	[LocalizationKey("AddText")]
	private string ADD_TEXT = "ADD";	
	[LocalizationKey("WorkoutCompletedText")]
	private string WORKOUT_TEXT = "COMPLETED";
	[LocalizationKey("RemoveActionText")]
	private string REMOVE_TEXT = "REMOVE";
	[LocalizationKey("PickStartDateText")]
	private string PICK_DATE_TEXT = "PICK START DATE";
	[LocalizationKey("FinalizeText")]
	private string FINALIZE_TEXT = "FINALIZE";
	[LocalizationKey("RoutineTitle")]
	private string ROUTINES_TITLE = "WORKOUT PLANS";
	[LocalizationKey("ExercisesTitle")]
	private string EXERCISES_TITLE = "EXERCISES";
	[LocalizationKey("RoutineCategoriesTitle")]
	private string ROUTINE_CATEGORIES_TITLE = "ROUTINE CATEGORIES";
	[LocalizationKey("ExerciseCategoriesTitle")]
	private string EXERCISE_CATEGORIES_TITLE = "EXERCISE CATGORIES";
	[LocalizationKey("StartWorkoutText")]
	private string START_TEXT = "START WORKOUT";
	[LocalizationKey("NotCurrentDayText")]
	private string NOT_DAY_TEXT = "NOT CURRENT DAY";
	[LocalizationKey("WorkoutActionInSet")]
	private string SET_DONE_TEXT = "SET DONE";
	[LocalizationKey("WorkoutActionText")]
	private string COMPLETE_TEXT = "COMPLETE";
	[LocalizationKey("PickWorkoutDaysText")]
	private string PICK_WORKOUT_DAYS_TEXT = "PICK WORKOUT DAYS";
	[LocalizationKey("BuyRoutineText")]
	private string BUY_ROUTINE_TEXT = "BUY PLAN";
	[LocalizationKey("ExerciseClarifier")]
	private string EXERCISE_CLARIFIER = "exercises";
	[LocalizationKey("RoutineClarifier")]
	private string ROUTINES_CLARIFIER = "routines";
	[LocalizationKey("BackConfirmHeader")]
	private string BACK_CONFIRM_HEADER = "Are You Sure?";
	[LocalizationKey("BackConfirmWorkout")]
	private string BACK_CONFIRM_WORKOUT = "This will cause your current workout to reset.";
	[LocalizationKey("BackConfirmRoutine")]
	private string BACK_CONFIRM_ROUTINE = "This will cause your routine to reset.";
	[LocalizationKey("ChangeDaysHeader")]
	private string CHANGE_DAYS_HEADER = "Workout Differently?";
	[LocalizationKey("ChangeDaysBody")]
	private string CHANGE_DAYS_BODY = "We've assigned some days for this workout, but you can change them! Start by toggling off the day you want to move, then tap a new day to move the exercises. Make sure you keep the same number of days total!";
	[LocalizationKey("Sets")]
	private string SETS = "sets";
	[LocalizationKey("Reps")]
	private string REPS = "reps";
	[LocalizationKey("seconds")]
	private string SECONDS = "seconds";
	[LocalizationKey("week")]
	private string WEEK = "week";
	[LocalizationKey("weeks")]
	private string WEEKS = "weeks";
	[LocalizationKey("LoadingRoutines")]
	private string LOADING_ROUTINES = "Loading Workouts";
	[LocalizationKey("ErrorHeader")]
	private string ERROR_HEADER = "Oops!";
	[LocalizationKey("ErrorWorkout")]
	private string ERROR_WORKOUT = "Unable to load your workout at this time.";
	[LocalizationKey("ErrorRoutine")]
	private string ERROR_ROUTINE = "Unable to load that workout.";
	[LocalizationKey("ErrorExercise")]
	private string ERROR_EXERCISE = "Could not load exercise.";
	[LocalizationKey("CustomSumLoading")]
	private string LOADING_CUSTOM_SUMMARY = "Creating Summary";
	[LocalizationKey("ScheduleLoading")]
	private string LOADING_SCHEDULE = "Scheduling Workout";
	[LocalizationKey("RoutineDescription")]
	private string ROUTINE_DESCRIPTION = "All of the individual and/or custom exercises that you've completed on this day";
	[LocalizationKey("DailyActivity")]
	private string DAILY_ACTIVITY = "Daily Activity";
	[LocalizationKey("CustomTextRoutine")]
	private string CUSTOM_TEXT = "Create your own Plan";
	[LocalizationKey("CustomTextExercise")]
	private string CUSTOM_EXERCISE = "Create your own Exercise";
	[LocalizationKey("NewCustomExercise")]
	private string NEW_CUSTOM_EXERCISE = "CREATE NEW";
	[LocalizationKey("CustomExerciseHeader")]
	private string CUSTOM_EXERCISE_HEADER = "New Exercise";
	[LocalizationKey("CustomExerciseBody")]
	private string CUSTOM_EXERCISE_BODY = "Exercise Name";
	[LocalizationKey("CustomExercisePlaceholder")]
	private string CUSTOM_EXERCISE_PLACEHOLDER = "Enter Text...";
	[LocalizationKey("CustomExerciseAlertTitle")]
	private string CUSTOM_EXERCISE_ALERT_TITLE = "Are you sure?";
	[LocalizationKey("CustomExerciseAlertBody")]
	private string CUSTOM_EXERCISE_ALERT_BODY = "This will remove this exercise from the app and all scheduled routines.";
	[LocalizationKey("PurchasedRoutineInfo")]
	private string PURCHASED_ROUTINE_INFO = "GO!";
	[LocalizationKey("Days")]
	private string DAYS = "Days per Week";
	[LocalizationKey("Easy")]
	private string EASY = "Easy";
	[LocalizationKey("Moderate")]
	private string MODERATE = "Medium";
	[LocalizationKey("Severe")]
	private string SEVERE = "Hard";
	[LocalizationKey("ExercisePurchaseHeader")]
	private string EXERCISE_PURCHASE_HEADER = "Sorry!";
	[LocalizationKey("ExercisePurchaseBody")]
	private string EXERCISE_PURCHASE_BODY = "You cannot preview exercises when purchasing a workout plan.";
	[LocalizationKey("FirstWorkoutHeader")]
	private string FIRST_WORKOUT_HEADER = "Workout Plans";
	[LocalizationKey("FirstWorkoutBody")]
	private string FIRST_WORKOUT_BODY = "We've started you out with one free workout plan, give it a try, or add more by buying the workouts.";
	[LocalizationKey("FirstDailyHeader")]
	private string FIRST_DAILY_HEADER = "Daily Activities";
	[LocalizationKey("FirstDailyBody")]
	private string FIRST_DAILY_BODY = "These are exercises that you logged outside of one of our workouts. Tap on them to check out the amounts for each.";
	[LocalizationKey("Subscribe")]
	private string SUBSCRIBE = "SUBSCRIBE";
	[LocalizationKey("CircuitName")]
	private string CIRCUIT_NAME = "Circuit";
	[LocalizationKey("OtherCircuit")]
	private string CIRCUIT_OTHER = "Other Exercises";
	[LocalizationKey("SetTimer")]
	private string SET_TIMER = "Rest Between Circuits";

	// Notification strings
	[LocalizationKey("ExerciseNotificationAction")]
	public static string NOTIFICATION_ACTION = "Let's Go!";
	/// <summary>
	/// These two are public and static, unlike the strings above, so code outside this class can
	/// read the notification text; the body keeps a {x} token in its text.
	/// </summary>
	[LocalizationKey("ExerciseNotificationBody")]
	public static string NOTIFICATION_BODY = "{x} has a workout scheduled today.";
	#endregion
	#endregion

	#region Events
	/// <summary>
	/// Static events that views subscribe to in order to switch screens or refresh. They are raised
	/// after the matching work here is done.
	/// </summary>
	public static event Action workoutCompleted;
	public static event Action presentExercise;
	public static event Action doneWithExercise;
	public static event Action pickStartDate;
	public static event Action pickDays;
	public static event Action loadPrebuiltSummary;
	public static event Action loadCustomSummary;
	public static event Action loadExerciseList;
	public static event Action loadWorkout;
	public static event Action loadCustomRoutineWeekView;
	public static event Action loadAlternateWorkoutExercise;
	public static event Action loadStore;
	public static event Action singleExerciseComplete;
	public static event Action routineScheduled;
	/// <summary>
	/// Events with arguments pass the chosen exercise, the store's unpurchased plans, a
	/// subscription id, a purchased product id, or an exercise value to inspect.
	/// </summary>
	public static event Action<Exercise> loadSingleExercise;
	public static event Action<List<RoutineProductData>> routinesLoaded;
	public static event Action<string> subscribeToRoutine;
	public static event Action<string> purchaseCompleted;
	public static event Action<ExerciseValue> loadWorkoutValue;
	#endregion

	#region Public Variables
	// Sprite for list
	public Sprite _listEvenSprite;
	/// <summary>
	/// List rows alternate by row index between the even sprite at full alpha and this odd sprite
	/// at 0.15 alpha.
	/// </summary>
	public Sprite _listOddSprite;

	// Text
	public Text _exerciseName;
	public Text _exerciseDescription;
	public Text _altExerciseName;
	public Text _altExerciseDescription;
	public Text _altExerciseInfo;
	public Text _workoutNameText;
	public Text _workoutDescriptionText;
	public Text _presetRoutineName;
	public Text _presetRoutineDescription;
	public Text _presetRoutineLength;
	public Text _categoryName;
	public Text _listViewName;
	public Text _customCategoryButton;
	public Text _workoutIndexText;

	// UIText
	public dranevel.UI.UIText _exerciseInfo;
	public dranevel.UI.UIText _emptyListText;

	// Input Fields
	public InputField _programName;
	public InputField _programDescription;
	public InputField _programLength;

	// Images
	public Image _exerciseIcon;
	public Image _altExerciseIcon;

	// Buttons
	public dranevel.UI.UIButton _newCustomExercise;
	public dranevel.UI.UIButton _workoutActionButton;
	public dranevel.UI.UIButton _exerciseActionButton;
	public dranevel.UI.UIButton _programWeekActionButton;
	public dranevel.UI.UIButton _workoutStartButton;
	public dranevel.UI.UIButton _summaryActionButton;
	public dranevel.UI.UIButton _nextExerciseButton;
	public dranevel.UI.UIButton _previousExerciseButton;

	// Views
	public dranevel.UI.UIView _exerciseView;
	public dranevel.UI.UIView _programWeekdayView;
	public dranevel.UI.UIView _mainView;
	public dranevel.UI.UIListView _listView;
	public dranevel.UI.UIListView _presetRoutineSummaryView;
	public dranevel.UI.UIListView _customRoutineSummaryView;
	public dranevel.UI.UIListView _routineListView;
	public dranevel.UI.UIListView _workoutView;

	// Models
	public ExerciseContent _firstContent;
	/// <summary>
	/// A workout alternates between these two panels so that one can slide in while the other
	/// slides out; _altExerciseView records which panel was filled last.
	/// </summary>
	public ExerciseContent _secondContent;

	// References
	public RectTransform _listTransform;

	// Prefabs
	public ExerciseListButton _exerciseListButtonPrefab;
	public RoutineListButton _routineListButtonPrefab;
	public ScheduledRoutineItem _scheduledRoutineItemPrefab;
	public WorkoutCircuitElement _workoutCircuitElementPrefab;
	public WorkoutExerciseElement _workoutExerciseElementPrefab;
	public WeekdayExerciseButton _weekdayExerciseButtonPrefab;
	public RoutineSummaryExercise _summaryExercisePrefab;
	public RoutinePurchasable _routinePurchasablePrefab;
	public CustomExerciseListButton _customExercisePrefab;

	// Database
	public SimpleSQL.SimpleSQLManager _database;

	// Week Day View Models
	public WeekdayViewModel[] _weekdayViewModels;

	// Instance
	public static RoutineManager Instance;
	#endregion

	#region Private Variables
	// View transitions
	private bool _changeDatesAlert = true;
	/// <summary>
	/// True while the category screen lists plans rather than exercises; it decides what the
	/// custom-category button and the category filter do.
	/// </summary>
	private bool _routineCategories;
	private bool _altExerciseView;
	/// <summary>
	/// Set when a locked plan is opened for subscription or previewed from the store, so that a
	/// finished purchase navigates back instead of raising purchaseCompleted. It is cleared when
	/// the view stack is cleared.
	/// </summary>
	private bool _inRoutinePreview;
	/// <summary>
	/// Lets the first main-menu activation skip resetting the weekday view models.
	/// </summary>
	private bool _firstTimeHome;
	/// <summary>
	/// True while the custom-plan summary is open, which keeps the ADD action off the exercise
	/// view.
	/// </summary>
	private bool _summaryView;
	private string _restId;

	// Workout flow
	private int _currentExerciseIndex;
	/// <summary>
	/// _currentExerciseIndex is the exercise on screen. _maxExerciseIndex counts the exercises
	/// completed so far and is the furthest index Next can reach. StartWorkout sets both to 0.
	/// </summary>
	private int _maxExerciseIndex;

	// Schedule routine flow
	private int _lengthOfProgram;

	// Completion rates
	private int _comStrCount;
	/// <summary>
	/// Lifetime counts of completed and abandoned exercise records. They are loaded from the
	/// database at start and increased by UpdateExerciseStats, and the completion rate is completed
	/// over completed plus abandoned.
	/// </summary>
	private int _comTimeCount;
	private int _comCardioCount;
	private int _comCustCount;
	private int _abanStrCount;
	private int _abanTimedCount;
	private int _abanCardioCount;
	private int _abanCustCount;
	private float _exerciseCompletionRate;

	//Lists
	private List<Workout> _monthlyWorkouts;
	private List<ScheduledRoutine> _scheduledRoutines;
	/// <summary>
	/// Values logged for each completed exercise of the running workout, indexed like
	/// _currentExerciseIndex. They are written to the database when the workout completes and
	/// cleared on completion or reset.
	/// </summary>
	private List<ExerciseValue> _storedExercises;

	// Distinguishers
	private Exercise.Category _currentExerciseCategory;
	private Exercise.Category _currentRoutineCategory;
	private UIFlow _currentFlow;
	/// <summary>
	/// The flow to return to when REMOVAL ends; it is saved when a weekday exercise is examined.
	/// </summary>
	private UIFlow _previousFlow;
	private Workout.State _workoutState;

	// Ad callbacks
	private Action _interstitialCallback;

	// Current Components
	private Exercise _currentExercise;
	/// <summary>
	/// Day being edited in the week view. It is the target of ADD, the day an examined exercise is
	/// removed from, and the source day when a day's exercises are moved.
	/// </summary>
	private DayOfWeek _programCreationDoW;

	// Scheduling
	private DateTime _scheduledDate;
	/// <summary>
	/// Start time of the running workout, used to post its duration in seconds.
	/// </summary>
	private DateTime _workoutStart;
	/// <summary>
	/// Editable copy of the week being built or adjusted. _schedulingRoutine holds the plan it will
	/// be scheduled under.
	/// </summary>
	private RoutineWeek _programCreationWeek;
	private Routine _schedulingRoutine;
	/// <summary>
	/// Plan that holds single and custom exercises logged outside a plan. It is not in
	/// _scheduledRoutines, so lookups check it separately.
	/// </summary>
	private MiscellaneousRoutine _miscellaneousRoutine;

	// Current Items
	private Workout _currentWorkout;
	private ScheduledRoutine _previewedRoutine;

	// Statistics Sets
	private StatisticsSet _exerciseSet;
	private StatisticsSet _routineSet;

	// Ads
	private BannerView _bannerAd;
	private InterstitialAd _interstitialAd;

	// Notification dictionary
	private Dictionary<string, List<string>> _notificationDictionary;
	#endregion

	#region Unity Functions
	/// <summary>
	/// Keeps the first instance in Instance and destroys the GameObject of any later one.
	/// </summary>
	private void Awake()
	{
		// Singleton
		if(Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Subscribes to every view event this class handles, then prepares state and loads data. Order
	/// matters: tables are created before any query, and scheduled plans load before the plan
	/// statistics read them. OnDestroy must remove each handler added here, because the events are
	/// static and would otherwise keep calling a destroyed instance.
	/// </summary>
	private void Start()
	{
		// Subscribe to events
		CalendarButton.selected += DaySelected;
		ExerciseCategoryButton.filterCategory += FilterAndPresentCategories;
		ExerciseListButton.selected += PresentExercise;
		ExerciseListButton.displayInfo += DisplayInfo;
		WorkoutButton.examineWorkout += ExamineWorkout;
		RoutineListButton.examineProgram += ExamineProgram;
		RoutineSummaryExercise.examine += ExamineSummaryExercise;
		WeekdayViewModel.addExercise += AddExercise;
		WeekdayViewModel.deleteExercise += DeleteExercises;
		WeekdayViewModel.toggledOn += ToggledOn;
		WeekdayViewModel.toggledOff += ToggledOff;
		WeekdayExerciseButton.examine += ExamineExercise;
		ScheduledRoutineItem.deleteRoutine += DeleteRoutine;
		MainViewController.viewStackCleared += ViewStackCleared;
		CustomActivityAlert.logActivity += LogCustomExercise;
		WorkoutExerciseElement.examineExercise += ExamineExercise;
		Store.routinePurchased += RoutinePurchased;
		Store.loadPurchasables += InStore;
		Store.previewRoutine += PreviewRoutine;
		StatisticsView.refreshStatistics += RefreshStatistics;
		LocalizationDictionary.languageChanged += LanguageChanged;
		SingleExerciseLogView.loggedExercise += LogSingleExercise;
		CustomExerciseListButton.delete += DeleteCustomExercise;
		_programWeekdayView.activatedEvent += RoutineWeekdayViewActivated;
		_programWeekdayView.deactivatedEvent += RoutineWeekdayViewDeactivated;
		_mainView.activatedEvent += MainMenuActivated;
		_workoutView.activatedEvent += WorkoutViewActivated;
		_exerciseView.deactivatedEvent += ExerciseViewDeactivated;

		// Setup
		CustomExerciseListButton.ALERT_TITLE = CUSTOM_EXERCISE_ALERT_TITLE;
		CustomExerciseListButton.ALERT_BODY = CUSTOM_EXERCISE_ALERT_BODY;
		_currentExerciseCategory = Exercise.Category.NONE;
		_schedulingRoutine = new Routine();
		_monthlyWorkouts = new List<Workout>();
		_scheduledRoutines = new List<ScheduledRoutine>();
		_storedExercises = new List<ExerciseValue>();
		// The tables are created before LoadScheduledRoutines and the statistics queries read
		// them.
		_database.CreateTable<ScheduledRoutineTableItem>();
		_database.CreateTable<ScheduledExercise>();
		_database.CreateTable<ScheduledCustomExercise>();
		_database.CreateTable<ScheduledCircuit>();

		// Each weekday model gets a reference to the shared week view.
		for(int i = 0; i < _weekdayViewModels.Length; ++i)
		{
			_weekdayViewModels[i]._weekdayView = _programWeekdayView;
		}

		// The selected calendar day defaults to today until a CalendarButton selection replaces
		// it.
		_scheduledDate = DateTime.Now;
		_exerciseSet = new StatisticsSet();
		_routineSet = new StatisticsSet();
		_firstTimeHome = true;

		// Load scheduled routines
		LoadScheduledRoutines();

		// Load exercise statistics
		GenerateInitialExerciseStatistics();

		// Load routine statistics
		GenerateInitialRoutineStatistics();
	}

	private void OnApplicationPause(bool pause)
	{
	}

	/// <summary>
	/// Removes exactly the handlers Start added. A handler added in Start but not removed here
	/// stays on the static event after this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		// Unsubscribe from events
		CalendarButton.selected -= DaySelected;
		ExerciseCategoryButton.filterCategory -= FilterAndPresentCategories;
		ExerciseListButton.selected -= PresentExercise;
		ExerciseListButton.displayInfo -= DisplayInfo;
		WorkoutButton.examineWorkout -= ExamineWorkout;
		RoutineListButton.examineProgram -= ExamineProgram;
		RoutineSummaryExercise.examine -= ExamineSummaryExercise;
		WeekdayViewModel.addExercise -= AddExercise;
		WeekdayViewModel.deleteExercise -= DeleteExercises;
		WeekdayViewModel.toggledOn -= ToggledOn;
		WeekdayViewModel.toggledOff -= ToggledOff;
		WeekdayExerciseButton.examine -= ExamineExercise;
		ScheduledRoutineItem.deleteRoutine -= DeleteRoutine;
		MainViewController.viewStackCleared -= ViewStackCleared;
		CustomActivityAlert.logActivity -= LogCustomExercise;
		WorkoutExerciseElement.examineExercise -= ExamineExercise;
		Store.routinePurchased -= RoutinePurchased;
		Store.loadPurchasables -= InStore;
		Store.previewRoutine -= PreviewRoutine;
		StatisticsView.refreshStatistics -= RefreshStatistics;
		LocalizationDictionary.languageChanged -= LanguageChanged;
		SingleExerciseLogView.loggedExercise -= LogSingleExercise;
		CustomExerciseListButton.delete -= DeleteCustomExercise;
		_programWeekdayView.activatedEvent -= RoutineWeekdayViewActivated;
		_programWeekdayView.deactivatedEvent -= RoutineWeekdayViewDeactivated;
		_mainView.activatedEvent -= MainMenuActivated;
		_workoutView.activatedEvent -= WorkoutViewActivated;
		_exerciseView.deactivatedEvent -= ExerciseViewDeactivated;
	}
	#endregion

	/// <summary>
	/// Rebuilds the in-memory plan list from the ScheduledRoutineTableItem rows, then loads the
	/// daily-activity plan and its logged exercises from both exercise tables.
	/// </summary>
	private void LoadScheduledRoutines()
	{
		// Select the ScheduledRoutineTableItems out of the database
		var results = new List<ScheduledRoutineTableItem>(from r in _database.Table<ScheduledRoutineTableItem>() select r);

		// Get scheduled routine per item
		for(int i = 0; i < results.Count; ++i)
		{
			// Indexing with i relies on _scheduledRoutines being empty on entry, which holds
			// because Start creates the list just before this call.
			_scheduledRoutines.Add(new ScheduledRoutine(results[i]));
			_scheduledRoutines[i].Initialize();
		}

		// Load in miscellaneous routine
		var miscId = PlayerPrefs.GetString(MISC_ROUTINE_KEY, string.Empty);
		// On the first run, a GUID is generated for the daily-activity plan and saved at once, so
		// later launches find the same id.
		if(miscId == string.Empty)
		{
			miscId = Guid.NewGuid().ToString();
			PlayerPrefs.SetString(MISC_ROUTINE_KEY, miscId);
			PlayerPrefs.Save();
		}

		_miscellaneousRoutine = new MiscellaneousRoutine();
		_miscellaneousRoutine.Name = DAILY_ACTIVITY;
		_miscellaneousRoutine.Description = ROUTINE_DESCRIPTION;
		_miscellaneousRoutine.RoutineItem.UID = miscId;
		_miscellaneousRoutine.Category = Exercise.Category.SINGLE;
		// Takes every ScheduledExercise row whose ScheduledProgramID equals the daily-activity id
		// and copies the rows into a List at once; the custom rows below are filtered the same
		// way.
		_miscellaneousRoutine.ExerciseItems = new List<ScheduledExercise>(_database.Table<ScheduledExercise>().Select(e => new
		{
			e,
			id = _miscellaneousRoutine.RoutineItem.UID
		}).Where(a => a.e.ScheduledProgramID == a.id).Select(a => a.e));
		_miscellaneousRoutine.CustomItems = new List<ScheduledCustomExercise>(_database.Table<ScheduledCustomExercise>().Select(e => new
		{
			e,
			id = _miscellaneousRoutine.RoutineItem.UID
		}).Where(a => a.e.ScheduledProgramID == a.id).Select(a => a.e));
		_miscellaneousRoutine.Initialize();
	}

	/// <summary>
	/// Recomputes the month for the given date and returns the shared list itself, so a later
	/// recompute changes what the caller holds.
	/// </summary>
	public List<Workout> GetWorkoutsForMonth(DateTime date)
	{	
		CalculateMonthlyWorkouts(date);
		return _monthlyWorkouts;
	}
	
	/// <summary>
	/// Filters whatever the last CalculateMonthlyWorkouts call left in _monthlyWorkouts. Ordering
	/// by Completed puts unfinished workouts (false) before finished ones.
	/// </summary>
	public List<Workout> GetWorkoutsForDate(DateTime date)
	{
		List<Workout> toReturn = new List<Workout>();
		for(int i = 0; i < _monthlyWorkouts.Count; ++i)
		{
			if(_monthlyWorkouts[i].Date.EqualityBasedOnDay(date))
			{
				toReturn.Add(_monthlyWorkouts[i]);
			}
		}

		toReturn = toReturn.OrderBy(c => c.Completed).ToList();

		return toReturn;
	}
	
	/// <summary>
	/// Looks for the UID among the scheduled plans first, then checks the daily-activity plan;
	/// returns null when neither matches.
	/// </summary>
	private ScheduledRoutine GetScheduledRoutine(string guid)
	{
		for(int i = 0; i < _scheduledRoutines.Count; ++i)
		{
			if(_scheduledRoutines[i].RoutineItem.UID == guid)
			{
				return _scheduledRoutines[i];
			}
		}

		if(_miscellaneousRoutine.RoutineItem.UID == guid)
		{
			return _miscellaneousRoutine;
		}

		return null;
	}

	/// <summary>
	/// Clears and refills _monthlyWorkouts with each scheduled plan's workouts for the month of the
	/// given date, plus the daily-activity workouts. A plan's workout is marked completed when any
	/// completed exercise of that plan falls on the same calendar day. For example, a Monday
	/// workout counts as completed once a single exercise of that plan was saved as completed on
	/// that Monday.
	/// </summary>
	private void CalculateMonthlyWorkouts(DateTime date)
	{
		_monthlyWorkouts.Clear();

		for(int i = 0; i < _scheduledRoutines.Count; ++i)
		{
			// Get completed exercises for the scheduled routine
			var completed = GetCompletedExercises(_scheduledRoutines[i].RoutineItem.UID);

			// Get monthly workouts
			var monthly = _scheduledRoutines[i].GetMonthlyWorkouts(date);

			for (int a = 0; a < monthly.Count; ++a)
			{
				for (int b = 0; b < completed.Count; ++b)
				{
					if (monthly[a].Date.Date == completed[b].ScheduledDay.Date)
					{
						monthly[a].Completed = true;
						break;
					}
				}
			}

			// Populate workouts
			_monthlyWorkouts.AddRange(monthly);
		}
		
		// Daily-activity workouts are added without the completion pass above.
		if(_miscellaneousRoutine != null)
		{
			var monthlyMisc = _miscellaneousRoutine.GetMonthlyWorkouts(date);
			_monthlyWorkouts.AddRange(monthlyMisc);
		}
	}
	
	/// <summary>
	/// Reads every completed ScheduledExercise row for one plan; both sides of the status check are
	/// compared as int.
	/// </summary>
	private List<ScheduledExercise> GetCompletedExercises(string routineId)
	{
		return new List<ScheduledExercise>(from e in _database.Table<ScheduledExercise>()
		                                   where e.ScheduledProgramID == routineId && (int) e.Status == (int) ScheduledItemStatus.COMPLETED
		                                   select e);
	}
	
	/// <summary>
	/// Starts a new custom plan: a blank Routine and week, FINALIZE on the week action button, and
	/// the weekday models reset and set up for CREATION_CUSTOM.
	/// </summary>
	private void CreatingProgram()
	{
		if(_currentFlow != UIFlow.CREATION_CUSTOM)
		{
			_currentFlow = UIFlow.CREATION_CUSTOM;
		}
		
		_schedulingRoutine = new Routine();
		_programCreationWeek = new RoutineWeek();
		_programWeekActionButton.Text = FINALIZE_TEXT;

		CleanUpWeekDayViewModels();
		InitializeWeekDayViewModels();

		_exerciseView.deactivatedEvent += ExerciseViewDeactivated;
	}
	
	/// <summary>
	/// Prepares the custom plan's summary. The length goes back to DEFAULT_LENGTH in both the field
	/// and _lengthOfProgram, and the summary gets one row per exercise id in the week.
	/// </summary>
	private void LoadSummary()
	{
		_summaryView = true;
		_lengthOfProgram = DEFAULT_LENGTH;
		_programLength.text = DEFAULT_LENGTH.ToString();
		_schedulingRoutine.Category = Exercise.Category.CUSTOM;
		
		PopulateProgramSummaryList(_programCreationWeek.GetAllExercisesIds());
	}
	
	public void ProgramNameSet(string name)
	{
		if(_schedulingRoutine != null)
		{
			_schedulingRoutine.Name = name;
		}
	}
	
	public void ProgramDescriptionSet(string description)
	{
		if(_schedulingRoutine != null)
		{
			_schedulingRoutine.Description = description;
		}
	}
	
	/// <summary>
	/// Text that does not parse becomes 1. A parsed 0 also becomes 1 and is written back so the
	/// input field shows it. For example, "abc" gives 1 and "4" gives 4.
	/// </summary>
	public void ProgramLengthSet(string length)
	{
		if(!int.TryParse(length, out _lengthOfProgram))
		{
			_lengthOfProgram = 1;
		}
		
				if(_lengthOfProgram == 0)
				{
					_lengthOfProgram = 1;
					_programLength.text = _lengthOfProgram.ToString();
				}
	}
	
	/// <summary>
	/// Three cases decide which Routine is scheduled. A custom plan is finished from the edited
	/// week and saved as a custom routine. A preset whose week was changed in the day picker is
	/// copied into a new custom routine. A preset left unchanged is scheduled as it is. The plan
	/// starts on the date part of the selected calendar day, and the Schedule coroutine does the
	/// rest.
	/// </summary>
	public void ScheduleProgram()
	{
		LoadAlert.Instance.StartLoad(LOADING_SCHEDULE, null, 1f, 20f, 0.15f);

		// Check if we're scheduling a custom routine
		if(_currentFlow == UIFlow.CREATION_CUSTOM)
		{
			// Setup schedule routine
			_schedulingRoutine.Week = _programCreationWeek;
			_schedulingRoutine.Length = _lengthOfProgram;
			_schedulingRoutine.Category = Exercise.Category.CUSTOM;

			// Removes the handler that CreatingProgram added for the custom flow.
			_exerciseView.deactivatedEvent -= ExerciseViewDeactivated;

			FitnessDatabase.Instance.AddCustomRoutine(_schedulingRoutine);
		}
		else if(MiniJSON.Json.Serialize(_programCreationWeek.ToJSON()) != MiniJSON.Json.Serialize(_schedulingRoutine.Week.ToJSON()))
		{
			// Reached when the serialized JSON of the edited week differs from the plan's own
			// week, meaning days were moved. The stored preset stays as it is, and a copy with a
			// new GUID, the edited week and the CUSTOM category is saved instead.
			_schedulingRoutine = new Routine(_schedulingRoutine.ToJSON()) { GUID = Guid.NewGuid().ToString(), Week = _programCreationWeek, Category = Exercise.Category.CUSTOM };
			FitnessDatabase.Instance.AddCustomRoutine(_schedulingRoutine);
		}
		
		ScheduledRoutine routine = new ScheduledRoutine(_schedulingRoutine, _scheduledDate.Date);
		_scheduledRoutines.Add(routine);
		
		// The coroutine is started by method name, so renaming Schedule breaks this call at run
		// time rather than at compile time.
		StartCoroutine("Schedule", routine);
	}
	
	/// <summary>
	/// Begins the workout held in _currentWorkout, which ExamineWorkout must have set. From now on,
	/// leaving the view asks for confirmation, with ResetWorkout passed as the callback. Both
	/// content panels are enabled and the first exercise is set up only when that exercise exists
	/// in the fitness database.
	/// </summary>
	public void StartWorkout()
	{
		_currentFlow = UIFlow.WORKOUT;
		_currentExerciseIndex = _maxExerciseIndex = 0;
		_workoutStart = DateTime.Now;
		
		MainViewController.ViewChangeRequiresConfirm(BACK_CONFIRM_HEADER, BACK_CONFIRM_WORKOUT, ResetWorkout);
		
		// Start the current workout
		_currentWorkout.Start();
		_workoutIndexText.text = _currentWorkout.GetWorkoutProgress();
		
		Exercise exercise = FitnessDatabase.Instance.GetExercise(_currentWorkout.CurrentExercise.ExerciseId);
		
		if(exercise != null)
		{
			_firstContent.EnableEntry();
			_secondContent.EnableEntry();
			
			SetupWorkoutExercise();

			if(_currentWorkout.RoutineInfo.Category == Exercise.Category.CUSTOM)
			{
				// For custom plans an interstitial plays first. Its callback resets _workoutStart,
				// so time spent on the ad is not counted in the workout's duration.
				CreateInterstitialAd(INTERSTITIAL_CUSTOM_WORKOUT, SetWorkoutStartDate);
			}
		}
	}

	private void SetWorkoutStartDate()
	{
		_workoutStart = DateTime.Now;
	}
	
	/// <summary>
	/// Moves forward through exercises already completed in this session. The on-screen values are
	/// saved back into _storedExercises first; when _altExerciseView is false, the second panel was
	/// filled last and is the one showing. At the furthest completed index, Next is disabled and
	/// the complete action enabled, since a new exercise can only be completed there.
	/// </summary>
	public void NextExercise()
	{
		// Store data
		if(_currentExerciseIndex < _storedExercises.Count)
		{
			if(!_altExerciseView)
			{
				_storedExercises[_currentExerciseIndex] = _secondContent.GetValue();
			}
			else
			{
				_storedExercises[_currentExerciseIndex] = _firstContent.GetValue();
			}
		}
		
		// Proceed to next exercise
		_currentWorkout.Next();
		++_currentExerciseIndex;
		
		SetupWorkoutExercise();
		
		if(_currentExerciseIndex == _maxExerciseIndex)
		{
			_nextExerciseButton.Disable();
			_workoutActionButton.Enable();
		}
		
		_previousExerciseButton.Enable();
	}
	
	/// <summary>
	/// Mirrors NextExercise: it saves the visible panel's values, steps back one index and sets up
	/// the previous exercise with the back animation. The complete action is disabled because
	/// CompleteExercise appends to _storedExercises and must only run at the furthest index. At
	/// index 0, Previous is disabled.
	/// </summary>
	public void PreviousExercise()
	{
		// Store data
		if(_currentExerciseIndex < _storedExercises.Count)
		{
			if(!_altExerciseView)
			{
				_storedExercises[_currentExerciseIndex] = _secondContent.GetValue();
			}
			else
			{
				_storedExercises[_currentExerciseIndex] = _firstContent.GetValue();
			}
		}
		
		// Move to previous index
		--_currentExerciseIndex;
		
		// Move back
		_currentWorkout.Previous();
		SetupWorkoutExercise(back: true);
		
		if(_currentExerciseIndex == 0)
		{
			_previousExerciseButton.Disable();
		}
		
		// Handle buttons
		_workoutActionButton.Disable();
		_nextExerciseButton.Enable();
	}
	
	/// <summary>
	/// Marks the current exercise done in the workout, appends the visible panel's values and
	/// advances both indices together. For example, after three completions both indices are 3 and
	/// _storedExercises holds 3 values. A COMPLETED state saves the workout; otherwise the next
	/// exercise is set up and, for WAIT_CIRCUIT, a rest countdown of the circuit's RestPeriod
	/// starts.
	/// </summary>
	public void CompleteExercise()
	{
		_workoutState = _currentWorkout.CompleteCurrentExercise();

		// The panel to read is chosen here, before SetupWorkoutExercise flips _altExerciseView.
		if(!_altExerciseView)
		{
			_storedExercises.Add(_secondContent.GetValue());
		}
		else
		{
			_storedExercises.Add(_firstContent.GetValue());
		}
		
		++_currentExerciseIndex;
		++_maxExerciseIndex;
		
		if(_workoutState == Workout.State.COMPLETED)
		{
			CompleteWorkout();
		}
		else
		{
			SetupWorkoutExercise();

			if(_workoutState == Workout.State.WAIT_CIRCUIT)
			{
				CountdownAlert.Instance.StartCountdown(_currentWorkout.CurrentCircuit.RestPeriod, SET_TIMER, null);
			}

			_previousExerciseButton.Enable();
		}
	}
	
	/// <summary>
	/// Fills whichever panel was not filled last with the workout's current exercise and toggles
	/// _altExerciseView. The panels therefore alternate: one slides in while the other slides out,
	/// or, with back, both play their back animations. The panel first gets the plan's prescribed
	/// values, and these are replaced by stored values if the user already logged this index.
	/// </summary>
	private void SetupWorkoutExercise(bool back = false)
	{
		// Update index
		_workoutIndexText.text = _currentWorkout.GetWorkoutProgress();
		
		// Get exercise
		Exercise exercise = FitnessDatabase.Instance.GetExercise(_currentWorkout.CurrentExercise.ExerciseId);

		// Get the correct exercise content to setup
		if(!_altExerciseView)
		{
			_altExerciseView = true;

			// Set the log first
			_firstContent.SetLog(	_currentWorkout.CurrentExercise.Weight,
			                       	_currentWorkout.CurrentExercise.Sets,
			                     	_currentWorkout.CurrentExercise.Reps,
			                   		_currentWorkout.CurrentExercise.Length,
									_currentWorkout.CurrentExercise.RestPeriod,
									_currentWorkout.CurrentExercise.Notes);
			
			_firstContent.SetInfo(exercise);
			
			if(back)
			{
				_firstContent.RestoreOrder();
				_firstContent.Back();
				_secondContent.BackCurrent();
			}
			else
			{
				_firstContent.SlideIn();
				
				if(_secondContent.Active)
				{
					_secondContent.SlideOut();
				}
			}
		}
		else
		{
			_altExerciseView = false;

			// Set the log first
			_secondContent.SetLog(	_currentWorkout.CurrentExercise.Weight,
				                  	_currentWorkout.CurrentExercise.Sets,
				                   	_currentWorkout.CurrentExercise.Reps,
				                  	_currentWorkout.CurrentExercise.Length,
									_currentWorkout.CurrentExercise.RestPeriod,
									_currentWorkout.CurrentExercise.Notes);

			_secondContent.SetInfo(exercise);
			
			if(back)
			{
				_secondContent.RestoreOrder();
				_secondContent.Back();
				_firstContent.BackCurrent();
			}
			else
			{
				// The second panel may still be inactive the first time it is used, so it is
				// activated before sliding in.
				if(!_secondContent.Active)
				{
					_secondContent.Activate();
				}
				
				_secondContent.SlideIn();
				_firstContent.SlideOut();
			}
		}

		// When an index already in _storedExercises is revisited, the panel just filled (the first
		// one when _altExerciseView is now true) shows what was logged instead of the plan's
		// values.
		if(_currentExerciseIndex < _storedExercises.Count)
		{
			ExerciseValue stored = _storedExercises[_currentExerciseIndex];
			(_altExerciseView ? _firstContent : _secondContent).SetLog(stored.Weight, stored.Sets, stored.Reps, stored.Length, stored.RestPeriod, stored.Notes);
		}
	}
	
	private void SetStoredData()
	{
		if(_currentExerciseIndex < _storedExercises.Count)
		{
			_currentWorkout.SingleExercises[_currentExerciseIndex].Weight = _storedExercises[_currentExerciseIndex].Weight;
			_currentWorkout.SingleExercises[_currentExerciseIndex].Sets = _storedExercises[_currentExerciseIndex].Sets;
			_currentWorkout.SingleExercises[_currentExerciseIndex].Reps = _storedExercises[_currentExerciseIndex].Reps;
			_currentWorkout.SingleExercises[_currentExerciseIndex].Length = _storedExercises[_currentExerciseIndex].Length;
			_currentWorkout.SingleExercises[_currentExerciseIndex].Notes = _storedExercises[_currentExerciseIndex].Notes;
		}
	}
	
	private void ClearContent()
	{
		if(_altExerciseView)
		{
			_secondContent.PresentVisuals(false);
		}
		else
		{
			_firstContent.PresentVisuals(false);
		}
	}
	
	/// <summary>
	/// Callback for the confirmation shown when leaving a running workout: it drops the logged
	/// values, hides panel visuals and resets the Workout object.
	/// </summary>
	private void ResetWorkout()
	{
		_storedExercises.Clear();
		ClearContent();
		_currentWorkout.Reset();
	}
	
	/// <summary>
	/// The leave confirmation is cleared first so the view can be left without a reset prompt; the
	/// save then runs in a coroutine behind a loading alert.
	/// </summary>
	private void CompleteWorkout()
	{
		ClearContent();

		MainViewController.ClearViewConfirm();
		LoadAlert.Instance.StartLoad("Saving Workout", null, 1f, 20f, 0.15f);
		StartCoroutine(CompleteWorkoutCoroutine());
	}
	
	/// <summary>
	/// Handles the exercise view's action button. In CREATION_CUSTOM it adds the shown exercise to
	/// the selected day. In REMOVAL it returns to the earlier flow and removes the exercise from
	/// both the week model and that day's view. Other flows do nothing here.
	/// </summary>
	public void ExerciseAction()
	{
		switch(_currentFlow)
		{
			case(UIFlow.CREATION_CUSTOM):
				CreateWeekdayExercise((int)_programCreationDoW, _currentExercise);

				if(doneWithExercise != null)
				{
					doneWithExercise();
				}

				break;
			case(UIFlow.REMOVAL):
				_currentFlow = _previousFlow;
				
				_programCreationWeek.Days[(int)_programCreationDoW].RemoveValue(_currentExercise.GUID);
				_weekdayViewModels[(int)_programCreationDoW].RemoveExercise(_currentExercise.GUID);
				
				// When the week views hold no exercises, the week action button is marked to start
				// disabled.
				if(WeekdayViewModel.ExerciseCount <= 0)
				{
					_programWeekActionButton._startsDisabled = true;
				}

				if(doneWithExercise != null)
				{
					doneWithExercise();
				}

				break;
		}
	}
	
	/// <summary>
	/// Handles the summary button. For a preset it switches to day picking: PICK START DATE on the
	/// week action, the change-days alert, and weekday views rebuilt by PopulateWeekView one day
	/// per frame, which also closes the loading alert. In a store preview it buys the previewed
	/// plan.
	/// </summary>
	public void RoutineSummaryAction()
	{
		if(_currentFlow == UIFlow.CREATION_PRESET)
		{
			_programWeekActionButton.Text = PICK_DATE_TEXT;
			_programWeekActionButton._startsDisabled = false;

			if(pickDays != null)
			{
				pickDays();
			}

			if(_changeDatesAlert)
			{
				AlertView.Present(CHANGE_DAYS_HEADER, CHANGE_DAYS_BODY);
			}

			LoadAlert.Instance.StartLoad("Loading Plan", null, 1f, 60f, 0.15f);

			CleanUpWeekDayViewModels();
			InitializeWeekDayViewModels();
			StartCoroutine(PopulateWeekView());
		}
		else if(_currentFlow == UIFlow.PURCHASE_PREVIEW)
		{
			Store.Instance.BuyPreviewedPurchasable();
		}
	}
	
	/// <summary>
	/// Handles the week view button. A preset moves on to picking its start date; a custom plan
	/// hides its banner and builds its summary.
	/// </summary>
	public void ProgramWeekAction()
	{
		if(_currentFlow == UIFlow.CREATION_PRESET)
		{
			if(pickStartDate != null)
			{
				pickStartDate();
			}
		}
		else if(_currentFlow == UIFlow.CREATION_CUSTOM)
		{
			if(_bannerAd != null)
			{
				_bannerAd.Hide();
			}

			LoadAlert.Instance.StartLoad(LOADING_CUSTOM_SUMMARY, null, 1f, 10f, 0.15f);

			LoadSummary();
			
			if(loadCustomSummary != null)
			{
				loadCustomSummary();
			}

			LoadAlert.Instance.Done();
		}
	}
	
	/// <summary>
	/// Handles the custom category button. On the plans screen it starts a new custom plan and
	/// shows the week view with a banner; on the exercises screen it lists the custom exercises.
	/// </summary>
	public void CustomCategory()
	{
		if(_routineCategories)
		{
			CreatingProgram();

			if(loadCustomRoutineWeekView != null)
			{
				loadCustomRoutineWeekView();
			}

			// The banner is created once and then shown again on later visits. BackConfirm and
			// Schedule destroy it, so the next visit creates it again.
			if(_bannerAd == null)
			{
				_bannerAd = new BannerView(BANNER_CUSTOM_ROUTINE, AdSize.Banner, AdPosition.Top);
				_bannerAd.LoadAd(CreateAdRequest());
			}
			else
			{
				_bannerAd.Show();
			}
		}
		else
		{
			FilterAndPresentCategories(Exercise.Category.CUSTOM);
			
			if(loadExerciseList != null)
			{
				loadExerciseList();				
			}
		}
	}
	
	/// <summary>
	/// Switches the category screen to plans and shows the introduction alert once, clearing the
	/// user's first-time flag so the alert does not appear again.
	/// </summary>
	public void RoutineCategoriesOn()
	{
		_routineCategories = true;
		_categoryName.text = ROUTINE_CATEGORIES_TITLE;
		_customCategoryButton.text = CUSTOM_TEXT;

		if(LanlevexFitUser.CurrentUser.FirstTimeWorkoutPlan)
		{
			AlertView.Present(FIRST_WORKOUT_HEADER, FIRST_WORKOUT_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeWorkoutPlan = false;
		}
	}
	
	public void RoutineCategoriesOff()
	{
		_routineCategories = false;
		_categoryName.text = EXERCISE_CATEGORIES_TITLE;
		_customCategoryButton.text = CUSTOM_EXERCISE;
	}
	
	/// <summary>
	/// Enters single-exercise logging; a second call while already in that flow does nothing.
	/// </summary>
	public void FindSingleExercise()
	{
		if(_currentFlow == UIFlow.SINGLE_EXERCISE)
		{
			return;
		}
		
		_currentFlow = UIFlow.SINGLE_EXERCISE;
		RoutineCategoriesOff();
	}
	
	public void OpenCustomLog()
	{
		CustomActivityAlert.Instance.Open();
	}
	
	/// <summary>
	/// Adds one row per scheduled plan, or shows the empty placeholder when there are none. Row
	/// order matches _scheduledRoutines, which DeleteRoutineCoroutine relies on when it removes a
	/// row by the same index. Rows alternate: index 0 uses the even sprite at alpha 1, and index 1
	/// the odd sprite at 0.15.
	/// </summary>
	public void ManageRoutines()
	{
		if(_scheduledRoutines.Count == 0)
		{
			_routineListView.ActivateEmptyItem();
		}
		else
		{
			for(int i = 0; i < _scheduledRoutines.Count; ++i)
			{
				ScheduledRoutineItem item = (ScheduledRoutineItem)Instantiate(_scheduledRoutineItemPrefab, Vector3.zero, Quaternion.identity);
				_routineListView.AddElement(item);
				item.Initialize(_scheduledRoutines[i].RoutineItem.UID, _scheduledRoutines[i].Name);
				item.SetBackground((i % 2 == 0) ? _listEvenSprite : _listOddSprite, (i % 2 == 0) ? 1f : 0.15f);
			}
		}
	}
	
	/// <summary>
	/// Asks the user for a name and passes it to CreateCustomExercise.
	/// </summary>
	public void NewCustomExercise()
	{
		SingleInputAlert.Instance.Present(CUSTOM_EXERCISE_HEADER, CUSTOM_EXERCISE_BODY, CUSTOM_EXERCISE_PLACEHOLDER, CreateCustomExercise);
	}
	
	public void DisplayExerciseInfo()
	{
		SetupExerciseView(_currentExercise);

		if(presentExercise != null)
		{
			presentExercise();
		}
	}
	
	/// <summary>
	/// Logs one exercise outside a plan. The entry is attached to the daily-activity plan with the
	/// current time and COMPLETED status, added to that plan in memory and inserted into the table.
	/// It is then counted in the statistics and sent to the external exercise and analytics
	/// services.
	/// </summary>
	private void LogSingleExercise(ExerciseValue value)
	{
		// Create a new scheduled exercise
		ScheduledExercise exercise = new ScheduledExercise
		{
			UID = Guid.NewGuid().ToString(),
			ExerciseID = _currentExercise.GUID,
			ScheduledDay = DateTime.Now,
			ScheduledProgramID = _miscellaneousRoutine.RoutineItem.UID,
			Sets = value.Sets,
			Reps = value.Reps,
			Length = value.Length,
			Weight = value.Weight,
			Type = value.Type,
			Notes = value.Notes,
			Status = ScheduledItemStatus.COMPLETED
		};

		_miscellaneousRoutine.AddExercise(exercise);

		string sql = "INSERT INTO ScheduledExercise (UID, ScheduledDay, ExerciseID, ScheduledProgramID, Status, Sets, Reps, Length, Weight, Type, Notes) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
		_database.Execute(sql, exercise.UID, exercise.ScheduledDay, exercise.ExerciseID, _miscellaneousRoutine.RoutineItem.UID, ScheduledItemStatus.COMPLETED, exercise.Sets, exercise.Reps, exercise.Length, exercise.Weight, exercise.Type, exercise.Notes, exercise.Status);

		UpdateExerciseStats(exercise);	
		WalgreensAPI.Instance.PostGeneralExercise(_currentExercise.Name, exercise.Length);
		GoogleAnalyticsUtility.TrackExercise(_currentExercise.Name, value.GetInfoString());

		if(singleExerciseComplete != null)
		{
			singleExerciseComplete();
		}
	}
	
	/// <summary>
	/// Registers a new custom exercise under a fresh GUID and adds its row to the current list. If
	/// the list was empty, the empty placeholder is turned off first so it does not show beside the
	/// new row.
	/// </summary>
	private void CreateCustomExercise(string name)
	{
		string uid = Guid.NewGuid().ToString();
		FitnessDatabase.Instance.CreateExerciseFromCustom(new CustomExerciseItem()
		{
			UID = uid,
			Name = name
		});
		
		if(_listView._listItems.Count == 0)
		{
			_listView.DeactivateEmptyItem();
		}
		
		AddExerciseListItem(setup: true, id: uid, name: name, category: Exercise.Category.CUSTOM);
	}
	
	/// <summary>
	/// Unloads the image's previous sprite, then loads ExerciseIcons/&lt;iconName&gt; from
	/// Resources. A name with no matching sprite falls back to the Default icon.
	/// </summary>
	public static void SetupExerciseIcon(string iconName, ref Image image)
	{
		Resources.UnloadAsset(image.sprite);
		
		Sprite icon = Resources.Load<Sprite>("ExerciseIcons/" + iconName);
		
		if(icon == null)
		{
			image.sprite = Resources.Load<Sprite>("ExerciseIcons/" + DEFAULT_ICON);
		}
		else
		{
			image.sprite = icon;
		}
	}
	
	/// <summary>
	/// Fills the exercise view. The action button's text follows the flow: REMOVE, COMPLETED during
	/// a workout, or ADD while building a custom week but not from its summary. Other flows leave
	/// the button as it was.
	/// </summary>
	private void SetupExerciseView(Exercise exercise)
	{
		_exerciseName.text = exercise.Name;
		
		SetupExerciseIcon(exercise.IconName, ref _exerciseIcon);
		
		if(_currentFlow == UIFlow.REMOVAL)
		{
			_exerciseActionButton.Text = REMOVE_TEXT;			
			_exerciseActionButton.Activate();
		}
		else if(_currentFlow == UIFlow.WORKOUT)
		{
			_exerciseActionButton.Text = WORKOUT_TEXT;
			_exerciseActionButton.Activate();
		}
		else if(_currentFlow == UIFlow.CREATION_CUSTOM && !_summaryView)
		{
			_exerciseActionButton.Text = ADD_TEXT;
			_exerciseActionButton.Activate();
		}
		
		_exerciseInfo.Text = GenerateExerciseInfo(exercise);
		_exerciseInfo.Activate();
		
		_exerciseDescription.text = exercise.Description;
	}
	
	private void SetupAlternateExerciseView(Exercise exercise)
	{
		SetupExerciseIcon(exercise.IconName, ref _altExerciseIcon);
		
		_altExerciseName.text = exercise.Name;
		_altExerciseInfo.text = GenerateExerciseInfo(exercise);
		_altExerciseDescription.text = exercise.Description;
	}
	
	/// <summary>
	/// Fills the plan summary with name, description and length, lists the plan's exercises and
	/// raises loadPrebuiltSummary. Lengths above 1 use the plural: 1 gives "1 week" and 4 gives "4
	/// weeks".
	/// </summary>
	private void SetupRoutineView(Routine routine)
	{
		_presetRoutineName.text = routine.Name;
		_presetRoutineDescription.text = routine.Description;
		_presetRoutineLength.text = routine.Length.ToString() + " " + ((routine.Length > 1) ? WEEKS : WEEK);
		
		PopulateProgramSummaryList(routine.Week.GetAllExercisesIds());

		if(loadPrebuiltSummary != null)
		{
			loadPrebuiltSummary();
		}
	}
	
	/// <summary>
	/// Reuses the rows already in the flow's summary view (custom or preset), adding or removing
	/// rows until their count matches the ids, then initializes row i from exercise i. For example,
	/// 3 rows and 5 ids add 2 rows, and 5 rows and 3 ids remove 2.
	/// </summary>
	private void PopulateProgramSummaryList(List<string> exerciseIds)
	{
		int i = 0;
		List<UIBase> summaryItems = new List<UIBase>();
		
		if(_currentFlow == UIFlow.CREATION_CUSTOM)
		{
			summaryItems = _customRoutineSummaryView._listItems;
		}
		else
		{
			summaryItems = _presetRoutineSummaryView._listItems;
		}
		
		if(summaryItems.Count != exerciseIds.Count)
		{
			if(summaryItems.Count < exerciseIds.Count)
			{
				for(i = summaryItems.Count; i < exerciseIds.Count; ++i)
				{
					RoutineSummaryExercise routineExercise = (RoutineSummaryExercise)Instantiate(_summaryExercisePrefab, Vector3.zero, Quaternion.identity);
					
					if(_currentFlow == UIFlow.CREATION_CUSTOM)
					{
						_customRoutineSummaryView.AddElement(routineExercise);
					}
					else
					{
						_presetRoutineSummaryView.AddElement(routineExercise);
					}
				}
			}
			else
			{
				if(_currentFlow == UIFlow.CREATION_CUSTOM)
				{
					_customRoutineSummaryView.RemoveElements(summaryItems.Count - exerciseIds.Count);
				}
				else
				{
					_presetRoutineSummaryView.RemoveElements(summaryItems.Count - exerciseIds.Count);
				}
			}
		}
		
		for(i = 0; i < exerciseIds.Count; ++i)
		{
			Exercise exercise = FitnessDatabase.Instance.GetExercise(exerciseIds[i]);		
			
			if(_currentFlow == UIFlow.CREATION_CUSTOM)
			{
				(_customRoutineSummaryView._listItems[i] as RoutineSummaryExercise).Initialize(exercise.Name, exercise.GUID, CategoryIconUtility.Instance.GetIcon(exercise.ExerciseCategory));
			}
			else
			{
				(_presetRoutineSummaryView._listItems[i] as RoutineSummaryExercise).Initialize(exercise.Name, exercise.GUID, CategoryIconUtility.Instance.GetIcon(exercise.ExerciseCategory));
			}
		}
	}
	
	/// <summary>
	/// Builds the weekday buttons from the edited week one day per frame, so the UI keeps drawing,
	/// and closes the loading alert started by RoutineSummaryAction after the last day.
	/// GetUniqueExercises gives one button per distinct exercise.
	/// </summary>
	private IEnumerator PopulateWeekView()
	{
		int modelIndex = 0;

		while(modelIndex < _weekdayViewModels.Length)
		{
			List<ExerciseValue> exercises = _programCreationWeek.Days[modelIndex].GetUniqueExercises();
			
			int exerciseIndex = 0;
			while(exerciseIndex < exercises.Count)
			{
				CreateWeekdayExercise(modelIndex, exercises[exerciseIndex]);
				
				++exerciseIndex;
			}

			yield return null;

			++modelIndex;
		}

		LoadAlert.Instance.Done();
	}
	
	/// <summary>
	/// Adds the exercise to the week model as well as creating its button; it is used when the user
	/// adds an exercise. Any exercise added makes the week action button start enabled.
	/// </summary>
	private void CreateWeekdayExercise(int dayIndex, Exercise exercise)
	{
		_programCreationWeek.Days[dayIndex].AddValue(exercise);
		
		WeekdayExerciseButton button = (WeekdayExerciseButton)Instantiate(_weekdayExerciseButtonPrefab, Vector3.zero, Quaternion.identity);
		button.SetInfo(exercise.GUID, (DayOfWeek)dayIndex, CategoryIconUtility.Instance.GetIcon(exercise.ExerciseCategory));
		button.name = exercise.Name;
		
		_weekdayViewModels[dayIndex].AddExercise(button, _weekdayExerciseButtonPrefab.transform.localScale);
		
		if(!_programWeekActionButton.Interactable)
		{
			_programWeekActionButton._startsDisabled = false;
		}
	}
	
	/// <summary>
	/// Creates the button only: the value is already in the week, so nothing is added to the model
	/// here.
	/// </summary>
	private void CreateWeekdayExercise(int dayIndex, ExerciseValue storedExercise)
	{
		Exercise exercise = FitnessDatabase.Instance.GetExercise(storedExercise.ExerciseId);
		
		WeekdayExerciseButton button = (WeekdayExerciseButton)Instantiate(_weekdayExerciseButtonPrefab, Vector3.zero, Quaternion.identity);
		button.SetInfo(exercise.GUID, (DayOfWeek)dayIndex, CategoryIconUtility.Instance.GetIcon(exercise.ExerciseCategory));
		
		_weekdayViewModels[dayIndex].AddExercise(button, _weekdayExerciseButtonPrefab.transform.localScale);
		
		if(!_programWeekActionButton.Interactable)
		{
			_programWeekActionButton._startsDisabled = false;
		}
	}
	
	/// <summary>
	/// Sets every weekday model up for the current flow; callers run CleanUpWeekDayViewModels first
	/// so the old buttons are gone.
	/// </summary>
	private void InitializeWeekDayViewModels()
	{
		for(int i = 0; i < _weekdayViewModels.Length; ++i)
		{
			_weekdayViewModels[i].Initialize(_currentFlow);
		}
	}
	
	private void CleanUpWeekDayViewModels()
	{
		for(int i = 0; i < _weekdayViewModels.Length; ++i)
		{
			_weekdayViewModels[i].Reset();
		}
	}

	/// <summary>
	/// Finds a plan's workout on a given calendar day in the month list; returns null when that
	/// list has no such workout.
	/// </summary>
	private Workout GetWorkoutWithID(string id, DateTime date)
	{
		for(int i = 0; i < _monthlyWorkouts.Count; ++i)
		{
			if(_monthlyWorkouts[i].ScheduledRoutineUID == id && _monthlyWorkouts[i].Date.Date == date.Date)
			{
				return _monthlyWorkouts[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Set-and-rep exercises, and any without a length, show, for example, "3 sets / 12 reps"; all
	/// other types show their length in seconds.
	/// </summary>
	private string GenerateScheduledExerciseInfo(ExerciseValue exercise)
	{
		if(exercise.Type == Exercise.PerformanceType.SET_REP || exercise.Length == 0)
		{
			return exercise.Sets + " " + SETS + " / " + exercise.Reps + " " + REPS;
		}
		else
		{
			return exercise.Length + " " + SECONDS;
		}
	}
	
	private string GenerateExerciseInfo(Exercise exercise)
	{
		return string.Empty;
	}

	/// <summary>
	/// Builds a ScheduledExercise from logged data and runs the given INSERT. The arguments go in
	/// the order UID, ScheduledDay, ExerciseID, ScheduledProgramID, Status, Weight, Sets, Reps,
	/// Length, Rest, Notes, Type, which is the column order of both INSERT statements that call
	/// this method.
	/// </summary>
	private ScheduledExercise CreateAndSaveScheduledExercise(string sql, string routineId, ExerciseValue data, ScheduledItemStatus status, DateTime date)
	{
		ScheduledExercise exercise = new ScheduledExercise
		{
			UID = Guid.NewGuid().ToString(),
			ScheduledDay = date,
			ExerciseID = data.ExerciseId,
			ScheduledProgramID = routineId,
			Status = status,
			Weight = data.Weight,
			Sets = data.Sets,
			Reps = data.Reps,
			Length = data.Length,
			Rest = data.RestPeriod,
			Notes = data.Notes,
			Type = data.Type
		};
		
		_database.Execute(sql, exercise.UID, exercise.ScheduledDay, exercise.ExerciseID, exercise.ScheduledProgramID, exercise.Status, exercise.Weight, exercise.Sets, exercise.Reps, exercise.Length, exercise.Rest, exercise.Notes, exercise.Type);

		return exercise;
	}

	/// <summary>
	/// Saves the new plan's row, schedules a local notification for each active day (one per
	/// frame), and adds the plan's workouts for the current month to the calendar list.
	/// </summary>
	private IEnumerator Schedule(ScheduledRoutine routine)
	{
		string sql = "INSERT INTO ScheduledRoutineTableItem (UID, RoutineId, StartDate) VALUES (?, ?, ?)";
		
		_database.Execute(sql, routine.RoutineItem.UID, routine.RoutineItem.RoutineId, routine.RoutineItem.StartDate);
		
		int i = 0;
		while(i < routine.ActiveDays.Count)
		{
			routine.ScheduleLocalNotification(routine.ActiveDays[i]);
			
			yield return null;
			
			++i;
		}
		
		_monthlyWorkouts.AddRange(routine.GetMonthlyWorkouts(DateTimeExtensions.StartOfMonth(DateTime.Now)));
		
		CleanUpWeekDayViewModels();

		GoogleAnalyticsUtility.TrackRoutine("Scheduled", routine.Name);
		
		// Custom plans drop their banner and play an interstitial, and routineScheduled fires from
		// the ad callback, also when the ad fails to load. Presets raise routineScheduled
		// directly.
		if(_currentFlow == UIFlow.CREATION_CUSTOM)
		{
			if(_bannerAd != null)
			{
				_bannerAd.Destroy();
				_bannerAd = null;
			}

			LoadAlert.Instance.Done();

			CreateInterstitialAd(INTERSTITIAL_SCHEDULED_CUSTOM_ROUTINE, RoutineScheduledEvent);
		}
		else
		{
			LoadAlert.Instance.Done();

			if(routineScheduled != null)
			{
				routineScheduled();
			}
		}
		
		// For a custom plan this runs once the ad has started loading, so the flow is already NONE
		// when routineScheduled fires from the ad callback.
		_schedulingRoutine = new Routine();
		_currentFlow = UIFlow.NONE;
	}

	private void RoutineScheduledEvent()
	{
		if(routineScheduled != null)
		{
			routineScheduled();
		}
	}
	
	/// <summary>
	/// Saves each logged value as a completed ScheduledExercise dated at the workout's end, one per
	/// frame inside a single transaction, collects them in a WorkoutRecord and updates the
	/// statistics. It then checks whether the whole plan is done, shows the experience earned and
	/// posts the workout.
	/// </summary>
	private IEnumerator CompleteWorkoutCoroutine()
	{
		DateTime end = DateTime.Now;

		string sql = " INSERT INTO ScheduledExercise (UID, ScheduledDay, ExerciseID, ScheduledProgramID, Status, Weight, Sets, Reps, Length, Rest, Notes, Type) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

		WorkoutRecord record = new WorkoutRecord();

		_database.BeginTransaction();
		
		int i = 0;
		while(i < _storedExercises.Count)
		{
			// Get stored data
			ExerciseValue data = _storedExercises[i];

			// Create and save scheduled exercise
			ScheduledExercise exercise = CreateAndSaveScheduledExercise(sql, _currentWorkout.ScheduledRoutineUID, data, ScheduledItemStatus.COMPLETED, end);

			// Record it
			record.Exercises.Add(exercise);

			// Update statistics
			UpdateExerciseStats(exercise);
			
			Debug.Log(i);
			
			yield return null;
			
			++i; 
		}

		_database.Commit();
		
		ScheduledRoutine routine = GetScheduledRoutine(_currentWorkout.ScheduledRoutineUID);
		// CheckForCompletion receives every completed exercise of the plan. When it returns true,
		// the plan's RoutineItem.CompletionDate is written to its row and the plan statistics grow
		// by one.
		if(routine != null && routine.CheckForCompletion(GetCompletedExercises(routine.RoutineItem.UID)))
		{
			sql = "UPDATE ScheduledRoutineTableItem SET CompletionDate = ? WHERE UID = ?";
			
			_database.Execute(sql, routine.RoutineItem.CompletionDate, routine.RoutineItem.UID);
			
			GoogleAnalyticsUtility.TrackRoutine("Completed", routine.Name + " - " + DateTime.Now.ToShortDateString());

			// Update routine statisitics
			UpdateRoutineSet();
		}
		
		_storedExercises.Clear();

		LoadAlert.Instance.Done();

		// Display goal complete with net exp gained message
		int exp = 0;
		if (_currentWorkout.Toughness == Exercise.Difficulty.EASY)
		{
			exp = EASY_WORKOUT_XP;
		}
		else if (_currentWorkout.Toughness == Exercise.Difficulty.MODERATE)
		{
			exp = MODERATE_WORKOUT_XP;
		}
		else if (_currentWorkout.Toughness == Exercise.Difficulty.SEVERE)
		{
			exp = SEVERE_WORKOUT_XP;
		}
		GoalCompleteView.Display(_currentWorkout.RoutineInfo.Name, exp);

		GoogleAnalytics.Client.SendEventHit("Routine", "Completed Workout", _currentWorkout.RoutineInfo.Name + " - " + DateTime.Now.ToShortDateString(), -1);
		
		// Posts the duration in whole seconds from _workoutStart to the end time; 12 minutes 30
		// seconds posts 750.
		WalgreensAPI.Instance.PostGeneralExercise(
			"atarifit workout", 
			(int)(end - _workoutStart).TotalSeconds
			);
		GoogleFitAPI.Instance.PostWorkout(record);
		
		// Custom plans show an interstitial first and raise workoutCompleted from its callback.
		if(_currentWorkout.RoutineInfo.Category == Exercise.Category.CUSTOM)
		{
			CreateInterstitialAd(INTERSTITIAL_CUSTOM_WORKOUT, SendWorkoutCompleteEvent);
		}
		else
		{
			SendWorkoutCompleteEvent();
		}
	}

	private void SendWorkoutCompleteEvent()
	{
		if (workoutCompleted != null)
		{
			workoutCompleted();
		}
	}
	
	/// <summary>
	/// Removes a scheduled plan by UID: from the list, from the list view's row at the same index,
	/// from the custom routine store if it is a custom plan, and from the table. For every active
	/// day still ahead, each exercise of that weekday is saved as ABANDONED with today's date,
	/// which lowers the completion rate.
	/// </summary>
	private IEnumerator DeleteRoutineCoroutine(string uid)
	{
		DateTime abanDate = DateTime.Now;

		// Remove the scheduled item
		ScheduledRoutine routine = null;

		int i = 0;
		for(; i < _scheduledRoutines.Count; ++i)
		{
			if(uid == _scheduledRoutines[i].RoutineItem.UID)
			{
				routine = _scheduledRoutines[i];

				if(routine.Routine != null && routine.Routine.Category == Exercise.Category.CUSTOM)
				{
					FitnessDatabase.Instance.RemoveCustomRoutine(routine.Routine);
				}

				_scheduledRoutines.RemoveAt(i);
				_routineListView.RemoveElement(i);
				
				break;
			}
		}

		if(routine != null)
		{
			GoogleAnalyticsUtility.TrackRoutine("Abandoned", routine.Name + " - " + DateTime.Now.ToShortDateString());

			// Remove the routine from the database
			string sql = "DELETE FROM ScheduledRoutineTableItem WHERE UID = ?";

			_database.BeginTransaction();
			
			_database.Execute(sql, routine.RoutineItem.UID);

			// Update the scheduled routine exercises
			sql = " INSERT INTO ScheduledExercise (UID, ScheduledDay, ExerciseID, ScheduledProgramID, Status, Weight, Sets, Reps, Length, Rest, Notes, Type) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			int index = 0;
			DateTime now = DateTime.Now;

			for(index = 0; index < routine.ActiveDays.Count; ++index)
			{
				// Mark the remaining exercises for this day as abandoned
				if(routine.ActiveDays[index].Date > abanDate)
				{
					// The week's days are indexed by DayOfWeek, so Sunday is 0 and Saturday is 6.
					List<ExerciseValue> exercises = routine.Routine.Week.Days[(int)routine.ActiveDays[index].Date.DayOfWeek].GetEveryExercise();

					for(int sub = 0; sub < exercises.Count; sub++)
					{
						UpdateExerciseStats(CreateAndSaveScheduledExercise(sql, routine.RoutineItem.UID, exercises[sub], ScheduledItemStatus.ABANDONED, now));
					}			

					yield return null;
				}
			}

			_database.Commit();
		}
		
		// Shows the empty placeholder when the last plan was removed, and also when the UID
		// matched nothing and the list was already empty.
		if(_scheduledRoutines.Count == 0)
		{
			_routineListView.ActivateEmptyItem();
		}

		LoadAlert.Instance.Done();
	}

	/// <summary>
	/// Fills the exercise statistics from the database at start. Each daily, weekly and monthly
	/// bucket counts the completed non-REST ScheduledExercise rows plus the completed custom rows
	/// dated inside it. The lifetime counters take the totals of completed and abandoned rows.
	/// </summary>
	private void GenerateInitialExerciseStatistics()
	{
		DateTime currentDate = new DateTime();
		DateTime endBound = new DateTime();
		int count = 0;
		int index = 0;

		List<ScheduledExercise> exercises = new List<ScheduledExercise>();
		List<ScheduledExercise> completedStrengths = new List<ScheduledExercise>(_database.Table<ScheduledExercise>().Where(e => e.Status == ScheduledItemStatus.COMPLETED && e.Type != Exercise.PerformanceType.REST));
		List<ScheduledCustomExercise> custExercises = new List<ScheduledCustomExercise>();
		List<ScheduledCustomExercise> completedCustoms = new List<ScheduledCustomExercise>(_database.Table<ScheduledCustomExercise>().Where(e => e.Status == ScheduledItemStatus.COMPLETED));

		for(index = 0; index < _exerciseSet.DailyData.Length; index++)
		{
			currentDate = _exerciseSet.DailyData[index].Date;

			// Get completed strength exercises
			count = 0;
			// Each anonymous object captures currentDate as it is now, and the List constructor
			// runs the query at once, so each bucket filters with its own date.
			exercises = new List<ScheduledExercise>(completedStrengths.Select(e => new
			{
				e,
				date = currentDate
			}).Where(a => a.e.ScheduledDay.Date == a.date.Date).Select(a => a.e));
			if(exercises != null)
			{
				count += exercises.Count;
			}

			// Get completed custom exercises
			custExercises = new List<ScheduledCustomExercise>(completedCustoms.Select(e => new
			{
				e,
				date = currentDate
			}).Where(a => a.e.ScheduledDay.Date == a.date.Date).Select(a => a.e));
			if(custExercises != null)
			{
				count += custExercises.Count;
			}
			
			_exerciseSet.DailyData[index].Value = count;
			_exerciseSet.DailyData[index].Clarifier = EXERCISE_CLARIFIER;
		}

		for(index = 0; index < _exerciseSet.WeeklyData.Length; index++)
		{
			currentDate = _exerciseSet.WeeklyData[index].Date;
			// A weekly bucket spans from its date through EndOfWeek of that date, with both ends
			// included.
			endBound = currentDate.EndOfWeek();
			
			// Get completed strength exercises
			count = 0;
			exercises = new List<ScheduledExercise>(completedStrengths.Select(e => new
			{
				e,
				date = currentDate
			}).Select(a => new
			{
				a,
				end = endBound
			}).Where(a => a.a.e.ScheduledDay.Date >= a.a.date.Date && a.a.e.ScheduledDay.Date <= a.end).Select(a => a.a.e));
			if(exercises != null)
			{
				count += exercises.Count;
			}

			// Get completed custom exercises
			custExercises = new List<ScheduledCustomExercise>(completedCustoms.Select(e => new
			{
				e,
				date = currentDate
			}).Select(a => new
			{
				a,
				end = endBound
			}).Where(a => a.a.e.ScheduledDay.Date >= a.a.date.Date && a.a.e.ScheduledDay.Date <= a.end).Select(a => a.a.e));
			if(custExercises != null)
			{
				count += custExercises.Count;
			}

			_exerciseSet.WeeklyData[index].Value = count;
			_exerciseSet.WeeklyData[index].Clarifier = EXERCISE_CLARIFIER;
		}

		for(index = 0; index < _exerciseSet.MonthlyData.Length; index++)
		{
			// Get counts
			currentDate = _exerciseSet.MonthlyData[index].Date;
			// A monthly bucket spans from its date through EndOfMonth of that date.
			endBound = _exerciseSet.MonthlyData[index].Date.EndOfMonth();

			// Get completed strength exercises
			count = 0;
			exercises = new List<ScheduledExercise>(completedStrengths.Select(e => new
			{
				e,
				date = currentDate
			}).Select(a => new
			{
				a,
				end = endBound
			}).Where(a => a.a.e.ScheduledDay.Date >= a.a.date.Date && a.a.e.ScheduledDay.Date <= a.end).Select(a => a.a.e));
			if(exercises != null)
			{
				count += exercises.Count;
			}
			
			// Get completed custom exercises
			custExercises = new List<ScheduledCustomExercise>(completedCustoms.Select(e => new
			{
				e,
				date = currentDate
			}).Select(a => new
			{
				a,
				end = endBound
			}).Where(a => a.a.e.ScheduledDay.Date >= a.a.date.Date && a.a.e.ScheduledDay.Date <= a.end).Select(a => a.a.e));
			if(custExercises != null)
			{
				count += custExercises.Count;
			}

			_exerciseSet.MonthlyData[index].Value = count;
			_exerciseSet.MonthlyData[index].Clarifier = EXERCISE_CLARIFIER;
		}

		// Calculate life time total
		var strengthAbanExercises = new List<ScheduledExercise>(_database.Table<ScheduledExercise>().Where(e => e.Status == ScheduledItemStatus.ABANDONED));
		var customAbanExercises = new List<ScheduledCustomExercise>(_database.Table<ScheduledCustomExercise>().Where(e => e.Status == ScheduledItemStatus.ABANDONED));
		
		// Get completed strength exercises
		if(completedStrengths != null)
		{
			_comStrCount = completedStrengths.Count;
		}
		
		// Get completed custom exercises
		if(completedCustoms != null)
		{
			_comCustCount = completedCustoms.Count;
		}

		// Get abandoned strength exercises
		if(strengthAbanExercises != null)
		{
			_abanStrCount = strengthAbanExercises.Count;
		}
		
		// Get abandoned custom exercises
		if(customAbanExercises != null)
		{
			_abanCustCount = customAbanExercises.Count;
		}
		
		// TotalAmount and LifeTimeTotal both take the completed total.
		_exerciseSet.TotalAmount = _exerciseSet.LifeTimeTotal = CalculateTotalComplete();

		// Calculate completion rate
		CalculateCompletionRate();
		
		// Display
		StatisticsView.Instance.UpdateSet(_exerciseSet, StatisticsView.SetIndex.EXERCISES);
	}
	
	/// <summary>
	/// Adds one record to the running counts, and REST entries are skipped entirely. Custom
	/// entries, told apart by their runtime type ScheduledCustomExercise, go to the custom counters
	/// and all others to the standard ones. Only completed entries add 1 to the current bucket
	/// through Update; abandoned ones change only the rate.
	/// </summary>
	private void UpdateExerciseStats(ScheduledExercise exercise)
	{
		var exerciseType = exercise.GetType();
		if(exercise.Type == Exercise.PerformanceType.REST)
		{
			return;
		}


		// Determine what type of exercise this is and update the appropriate completion counts
		if(exerciseType == typeof(ScheduledCustomExercise))
		{
			if(exercise.Status == ScheduledItemStatus.ABANDONED)
			{
				_abanCustCount++;
			}
			else
			{
				_comCustCount++;
			}
		}
		else if(exercise.Status == ScheduledItemStatus.ABANDONED)
		{
			_abanStrCount++;
		}
		else // Completed
		{
			_comStrCount++;
		}
		
		_exerciseSet.TotalAmount = _exerciseSet.LifeTimeTotal = CalculateTotalComplete();

		if(exercise.Status == ScheduledItemStatus.COMPLETED)
		{
			_exerciseSet.Update(1);
		}
		
		CalculateCompletionRate();
		
		StatisticsView.Instance.UpdateSet(_exerciseSet, StatisticsView.SetIndex.EXERCISES);
	}
	
	private int CalculateTotalComplete()
	{
		return _comCustCount + _comStrCount + _comCardioCount + _comTimeCount;
	}
	
	/// <summary>
	/// The rate is completed over completed plus abandoned: 30 completed and 10 abandoned give
	/// 0.75. With nothing recorded the rate is 0, which avoids a division by zero.
	/// </summary>
	private void CalculateCompletionRate()
	{
		float totalCompleted = CalculateTotalComplete();
		float totalPotential = totalCompleted + _abanCustCount + _abanCardioCount + _abanTimedCount + _abanStrCount;

		if(totalPotential <= 0.0f)
		{
			_exerciseCompletionRate = 0f;
		}
		else
		{
			_exerciseCompletionRate = (totalCompleted/totalPotential);
		}
		
		StatisticsView.Instance.UpdateCompletionRate(_exerciseCompletionRate);
	}

	/// <summary>
	/// Counts each scheduled plan whose CompletionDate is not DateTime.MinValue as completed,
	/// adding it to the matching buckets and to both totals.
	/// </summary>
	private void GenerateInitialRoutineStatistics()
	{
		for(int i = 0; i < _scheduledRoutines.Count; ++i)
		{
			if(_scheduledRoutines[i].RoutineItem.CompletionDate != DateTime.MinValue)
			{
				InitializeRoutineSets(ref _routineSet.DailyData, _scheduledRoutines[i]);
				InitializeRoutineSets(ref _routineSet.WeeklyData, _scheduledRoutines[i]);
				InitializeRoutineSets(ref _routineSet.MonthlyData, _scheduledRoutines[i]);
				
				_routineSet.TotalAmount++;
				_routineSet.LifeTimeTotal++;
			}
		}
		
		StatisticsView.Instance.UpdateSet(_routineSet, StatisticsView.SetIndex.ROUTINES);
	}
	
	/// <summary>
	/// Sets every bucket's clarifier and adds 1 to the bucket whose Date matches the completion
	/// day; daily buckets compare the day itself.
	/// </summary>
	private void InitializeRoutineSets(ref StatisticsData[] data, ScheduledRoutine routine)
	{
		for(int i = 0; i < data.Length; ++i)
		{
			data[i].Clarifier = ROUTINES_CLARIFIER;

			// Weekly and monthly buckets count a completion that falls anywhere in their week or month.
			DateTime day = routine.RoutineItem.CompletionDate.Date;
			if(data[i].DateInterval == StatisticsData.Interval.WEEKLY) day = day.StartOfWeek();
			if(data[i].DateInterval == StatisticsData.Interval.MONTHLY) day = day.StartOfMonth();
			if(day == data[i].Date)
			{
				data[i].Value++;
			}
		}
	}
	
	/// <summary>
	/// Adds one finished plan to the current bucket and to both totals.
	/// </summary>
	private void UpdateRoutineSet()
	{   
		_routineSet.Update(1);
		_routineSet.TotalAmount++;
		_routineSet.LifeTimeTotal++;
		
		StatisticsView.Instance.UpdateSet(_routineSet, StatisticsView.SetIndex.ROUTINES);
	}
	
	#region Ads
	private AdRequest CreateAdRequest()
	{
		return new AdRequest.Builder()
			.Build();
	}

	/// <summary>
	/// Creates, loads and shows an interstitial behind a loading alert, and stores the callback
	/// that runs when the ad closes or fails. Only one callback is kept, so a second call before
	/// the first ad ends replaces it.
	/// </summary>
	private void CreateInterstitialAd(string adUnitId, Action callback = null)
	{
		_interstitialCallback = callback;
		_interstitialAd = new InterstitialAd(adUnitId);

		LoadAlert.Instance.StartLoad("Loading Ad", null, 1f, 20f, 0.15f);
		
		_interstitialAd.AdClosed += AdClosed;
		_interstitialAd.AdFailedToLoad += AdFailedToLoad;

		StartCoroutine(LoadInterstitialAd(CreateAdRequest()));
	}

	/// <summary>
	/// Polls IsLoaded once per frame, then closes the loading alert and, unless an alert is
	/// showing, takes focus from the UI before showing the ad.
	/// </summary>
	private IEnumerator LoadInterstitialAd(AdRequest request)
	{
		_interstitialAd.LoadAd(request);

		while(!_interstitialAd.IsLoaded())
		{
			yield return null;
		}

		LoadAlert.Instance.Done();
		
		if(UIAlertController.Instance.AlertCount == 0)
		{
			UIViewController.LoseFocus();
		}

		_interstitialAd.Show();
	}

	/// <summary>
	/// Unhooks both handlers and destroys the ad so the next CreateInterstitialAd starts fresh,
	/// gives focus back when no alert is open, and continues the flow through the stored callback.
	/// </summary>
	private void AdClosed(object sender, EventArgs args)
	{
		_interstitialAd.AdClosed -= AdClosed;
		_interstitialAd.AdFailedToLoad -= AdFailedToLoad;
		_interstitialAd.Destroy();

		if(UIAlertController.Instance.AlertCount == 0)
		{
			UIViewController.GainFocus();
		}

		if(_interstitialCallback != null)
		{
			_interstitialCallback();
		}
	}

	/// <summary>
	/// Does the same clean-up as AdClosed and also closes the loading alert. The callback still
	/// runs, so the flow continues without an ad.
	/// </summary>
	private void AdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		_interstitialAd.AdClosed -= AdClosed;
		_interstitialAd.AdFailedToLoad -= AdFailedToLoad;
		_interstitialAd.Destroy();
		
		LoadAlert.Instance.Done();
		
		if(UIAlertController.Instance.AlertCount == 0)
		{
			UIViewController.GainFocus();
		}
		
		if(_interstitialCallback != null)
		{
			_interstitialCallback();
		}
	}
	#endregion
	
	#region Event Functions
	/// <summary>
	/// Clears every list view and resets both cached categories to NONE, so the next category
	/// filter rebuilds its list instead of skipping it as already shown.
	/// </summary>
	private void ViewStackCleared()
	{
		_listView.ClearElements();
		_presetRoutineSummaryView.ClearElements();
		_customRoutineSummaryView.ClearElements();
		
		_currentExerciseCategory = Exercise.Category.NONE;
		_currentRoutineCategory = Exercise.Category.NONE;
		
		_routineListView.ClearElements();
		_inRoutinePreview = false;
	}
	
	/// <summary>
	/// Leaving the exercise view without acting ends REMOVAL and restores the earlier flow.
	/// </summary>
	private void ExerciseViewDeactivated()
	{
		if(_currentFlow == UIFlow.REMOVAL)
		{
			_currentFlow = _previousFlow;
		}
	}
	
	/// <summary>
	/// Returning to the main menu selects today and recomputes the current month; from the second
	/// return on, it also resets the weekday models.
	/// </summary>
	private void MainMenuActivated()
	{
		_scheduledDate = DateTime.Now;
		CalculateMonthlyWorkouts(DateTimeExtensions.StartOfMonth(DateTime.Now));

		if(_firstTimeHome)
		{
			_firstTimeHome = false;
		}
		else
		{
			CleanUpWeekDayViewModels();
		}
	}
	
	/// <summary>
	/// When the week view opens, the action button starts disabled only for a custom plan with no
	/// exercises. Each model then refreshes, and Back asks for confirmation, with BackConfirm
	/// passed as the callback.
	/// </summary>
	private void RoutineWeekdayViewActivated()
	{
		_summaryView = false;
		
		// If creating a custom program
		if(_currentFlow == UIFlow.CREATION_CUSTOM && WeekdayViewModel.ExerciseCount <= 0)
		{
			_programWeekActionButton._startsDisabled = true;
		}
		else
		{
			_programWeekActionButton._startsDisabled = false;
		}
		
		for(int i = 0; i < _weekdayViewModels.Length; ++i)
		{
			_weekdayViewModels[i].Setup();
		}
		
		MainViewController.BackRequiresConfirm(BACK_CONFIRM_HEADER, BACK_CONFIRM_ROUTINE, BackConfirm, includeNavBar: true);
	}
	
	private void RoutineWeekdayViewDeactivated()
	{
		MainViewController.ClearBackConfirm();
	}

	/// <summary>
	/// Destroys and clears the banner when the user confirms leaving the week view.
	/// </summary>
	private void BackConfirm()
	{
		if(_bannerAd != null)
		{
			_bannerAd.Destroy();
			_bannerAd = null;
		}
	}

	#region Workout Events
	/// <summary>
	/// Sets the start button from the workout's state: COMPLETE and disabled when the workout is
	/// done, NOT CURRENT DAY and disabled when the selected day is not the calendar's current day,
	/// and otherwise START WORKOUT and enabled.
	/// </summary>
	private void WorkoutViewActivated()
	{
		if(_currentWorkout.Completed)
		{
			_workoutStartButton.Activate();
			_workoutStartButton.Text = COMPLETE_TEXT;
			_workoutStartButton.Disable();
		}
		else if(!Calendar.CurrentDay.EqualityBasedOnDay(_scheduledDate))
		{
			_workoutStartButton.Activate();
			_workoutStartButton.Text = NOT_DAY_TEXT;
			_workoutStartButton.Disable();
		}
		else
		{
			_workoutStartButton.Activate();
			_workoutStartButton.Enable();
			_workoutStartButton.Text = START_TEXT;
		}
	}
	#endregion
	
	#region CalendarButton Event Handler
	private void DaySelected(DateTime date)
	{
		_scheduledDate = date;
	}
	#endregion
	
	#region WorkoutButton Event Handlers
	/// <summary>
	/// Opens a workout for the selected day, or shows an error when there is none. The list gets a
	/// header for each circuit followed by its cycle's exercises, then the plan's single exercises.
	/// </summary>
	private void ExamineWorkout(string uuid)
	{
		_currentWorkout = GetWorkoutWithID(uuid, _scheduledDate);

		_workoutView.ClearElements();

		if(_currentWorkout == null)
		{
			AlertView.Present(ERROR_HEADER, ERROR_WORKOUT);
			return;
		}

		// If in the miscellaneous routine and this is the first time in, present info
		if(uuid == _miscellaneousRoutine.RoutineItem.UID && LanlevexFitUser.CurrentUser.FirstTimeDaily)
		{
			AlertView.Present(FIRST_DAILY_HEADER, FIRST_DAILY_BODY);
			LanlevexFitUser.CurrentUser.FirstTimeDaily = false;
		}
		
		_workoutNameText.text = _currentWorkout.RoutineInfo.Name;
		_workoutDescriptionText.text = _currentWorkout.RoutineInfo.Description;

		if(loadWorkout != null)
		{
			loadWorkout();
		}

		int i = 0;
		string circuitText = string.Empty;
		Circuit circuit = null;

		// Catalog the circuits
		for(i = 0; i < _currentWorkout.Circuits.Count; ++i)
		{
			WorkoutCircuitElement circuitElement = (WorkoutCircuitElement)Instantiate(_workoutCircuitElementPrefab, Vector3.zero, Quaternion.identity);

			circuit = _currentWorkout.Circuits[i];

			// For example, circuit index 1 with 3 repetitions and 30 seconds of rest reads
			// "Circuit 2 - X3 - 30sec. rest"; without rest, the rest part is left off.
			if(circuit.RestPeriod > 0)
			{
				circuitText = CIRCUIT_NAME + " " + (i+1) + " - X" + _currentWorkout.Circuits[i].Repetitions + " - " + _currentWorkout.Circuits[i].RestPeriod + "sec. rest";
			}
			else
			{
				circuitText = CIRCUIT_NAME + " " + (i+1) + " - X" + _currentWorkout.Circuits[i].Repetitions;
			}

			circuitElement.Initialize(circuitText);
			_workoutView.AddElement(circuitElement);
			
			Cycle cycle = FitnessDatabase.Instance.GetCycle(_currentWorkout.Circuits[i].CycleId);
			
			if(cycle != null)
			{
				for(int exerciseIndex = 0; exerciseIndex < cycle.ExerciseValues.Count; ++exerciseIndex)
				{
					Exercise subExercise = FitnessDatabase.Instance.GetExercise(cycle.ExerciseValues[exerciseIndex].ExerciseId);
					
					if(subExercise != null)
					{
						WorkoutExerciseElement exerciseElement = (WorkoutExerciseElement)Instantiate(_workoutExerciseElementPrefab, Vector3.zero, Quaternion.identity);

						exerciseElement.SetInfo(subExercise.Name, GenerateScheduledExerciseInfo(cycle.ExerciseValues[exerciseIndex]), cycle.ExerciseValues[exerciseIndex]);
						
						// The background alternation restarts at index 0 within each circuit.
						exerciseElement.SetBackground((exerciseIndex % 2 == 0) ? _listEvenSprite : _listOddSprite, (exerciseIndex % 2 == 0) ? 1f : 0.15f);
						
						_workoutView.AddElement(exerciseElement);

					}
				}
			}
		}
		
		if(_currentWorkout.SingleExercises.Count > 0)
		{
			// After the loop, i equals the circuit count, so the Other Exercises header appears
			// only when circuits were listed above.
			if(i > 0)
			{
				WorkoutCircuitElement circuitElement = (WorkoutCircuitElement)Instantiate(_workoutCircuitElementPrefab, Vector3.zero, Quaternion.identity);

				circuitElement.Initialize(CIRCUIT_OTHER);

				_workoutView.AddElement(circuitElement);
			}

			for(i = 0; i < _currentWorkout.SingleExercises.Count; ++i)
			{
				Exercise exercise = FitnessDatabase.Instance.GetExercise(_currentWorkout.SingleExercises[i].ExerciseId);
				
				if(exercise != null)
				{
					WorkoutExerciseElement exerciseElement = (WorkoutExerciseElement)Instantiate(_workoutExerciseElementPrefab, Vector3.zero, Quaternion.identity);
					exerciseElement.SetInfo(exercise.Name, GenerateScheduledExerciseInfo(_currentWorkout.SingleExercises[i]), _currentWorkout.SingleExercises[i]);
					
					exerciseElement.SetBackground((i % 2 == 0) ? _listEvenSprite : _listOddSprite, (i % 2 == 0) ? 1f : 0.15f);
					
					_workoutView.AddElement(exerciseElement);
				}
			}
		}
	}
	#endregion
	
	private void ExamineExercise(ExerciseValue exercise)
	{
		if(loadWorkoutValue != null)
		{
			loadWorkoutValue(exercise);
		}
	}
	
	#region RoutineListButton Event Handlers
	/// <summary>
	/// Opens a plan from the list. A plan that is neither purchased nor covered by a valid
	/// subscription raises subscribeToRoutine and is marked as a preview instead. Otherwise the
	/// week is copied through its JSON into a separate RoutineWeek, so day edits change only the
	/// copy and ScheduleProgram can compare the two.
	/// </summary>
	private void ExamineProgram(string guid)
	{		
		// Get program
		_schedulingRoutine = FitnessDatabase.Instance.GetRoutine(guid);
		
		// Formality
		if(_schedulingRoutine == null)
		{
			AlertView.Present(ERROR_HEADER, ERROR_ROUTINE);
			return;
		}

		if(!_schedulingRoutine.Purchased && !LanlevexFitUser.CurrentUser.ValidSubscription(_schedulingRoutine.SubscriptionId))
		{
			_inRoutinePreview = true;

			if(subscribeToRoutine != null)
			{
				subscribeToRoutine(_schedulingRoutine.SubscriptionId);
			}

			return;
		}
		
		_programCreationWeek = new RoutineWeek(_schedulingRoutine.Week.ToJSON());
		
		_currentFlow = UIFlow.CREATION_PRESET;
		
		_summaryActionButton.Text = PICK_WORKOUT_DAYS_TEXT;

		SetupRoutineView(_schedulingRoutine);
	}
	#endregion

	#region ExerciseListButton Event Handlers
	/// <summary>
	/// In single-exercise logging, the chosen exercise goes to the logging view; otherwise its info
	/// view opens.
	/// </summary>
	private void PresentExercise(string exerciseId)
	{
		_currentExercise = FitnessDatabase.Instance.GetExercise(exerciseId);
		
		if(_currentFlow == UIFlow.SINGLE_EXERCISE)
		{
			if(loadSingleExercise != null)
			{
				loadSingleExercise(_currentExercise);
			}
		}
		else
		{
			DisplayExerciseInfo();
		}
	}
	
	private void DisplayInfo(string id)
	{
		_currentExercise = FitnessDatabase.Instance.GetExercise(id);
		
		if(_currentExercise != null)
		{
			DisplayExerciseInfo();
		}
	}
	#endregion

	#region CustomExerciseListButton Event Handlers
	/// <summary>
	/// Removes a custom exercise everywhere: from the exercise store, from every scheduled plan
	/// (collecting the scheduled items they drop) and from the current list. The dropped items'
	/// rows are then deleted in one transaction.
	/// </summary>
	private void DeleteCustomExercise(string id)
	{
		// Remove the exercise from the database
		FitnessDatabase.Instance.RemoveCustomExercise(id);

		int i = 0;
		List<ScheduledExercise> deletedRoutineItems = new List<ScheduledExercise>();

		// Remove it from any routines
		for(i = 0; i < _scheduledRoutines.Count; ++i)
		{
			deletedRoutineItems.AddRange(_scheduledRoutines[i].RemoveExercise(id));
		}
		FitnessDatabase.Instance.SaveCustomRoutines();
		_listView._listItems.RemoveAll(item => (item as ExerciseListButton).GUID == id);

		// Remove it from the database
		string sql = "DELETE FROM ScheduledExercise WHERE UID = ?";
		_database.BeginTransaction();
		for(i = 0; i < deletedRoutineItems.Count; ++i)
		{
			_database.Execute(sql, deletedRoutineItems[i].UID);
		}
		_database.Commit();
	}
	#endregion
	#endregion

	#region Scheduling View Events
	/// <summary>
	/// The new-custom-exercise button shows only for the custom exercise category; plan lists
	/// always hide it.
	/// </summary>
	private void FilterAndPresentCategories(Exercise.Category category)
	{
		if(_routineCategories)
		{
			if(_newCustomExercise.gameObject.activeSelf)
			{
				_newCustomExercise.gameObject.SetActive(false);
			}
			
			_listViewName.text = ROUTINES_TITLE;
			FilterAndPresentRoutines(category);
		}
		else
		{
			_listViewName.text = EXERCISES_TITLE;
			
			if(category == Exercise.Category.CUSTOM)
			{
				if(!_newCustomExercise.gameObject.activeSelf)
				{
					_newCustomExercise.gameObject.SetActive(true);
				}
			}
			else if(_newCustomExercise.gameObject.activeSelf)
			{
				_newCustomExercise.gameObject.SetActive(false);
			}
			
			FilterAndPresentExercises(category);
		}
	}
	
	/// <summary>
	/// Rebuilds the list only when the category differs from the one shown. Rows are created first
	/// and then initialized by index, with GO! for plans that are purchased or subscribed and
	/// SUBSCRIBE otherwise. Setting the exercise category to NONE makes a later exercise filter
	/// rebuild its list.
	/// </summary>
	private void FilterAndPresentRoutines(Exercise.Category category)
	{
		if(_currentRoutineCategory != category)
		{
			_listView.ClearElements();
			
			List<Routine> routines = FitnessDatabase.Instance.GetRoutineCategory(category);
			
			int i = 0;

			for(i = 0; i < routines.Count; ++i)
			{
				RoutineListButton button = (RoutineListButton)Instantiate(_routineListButtonPrefab, Vector3.zero, Quaternion.identity);
				_listView.AddElement(button);
			}
			
			if(routines.Count == 0)
			{
				_listView.ActivateEmptyItem();
			}
			else
			{
				bool subscribed = false;

				for(i = 0; i < routines.Count; ++i)
				{
					subscribed = routines[i].Purchased || LanlevexFitUser.CurrentUser.ValidSubscription(routines[i].SubscriptionId);

					(_listView._listItems[i] as RoutineListButton).Initialize(routines[i].GUID, routines[i].Name, GenerateRoutineInfoString(routines[i]), subscribed ? PURCHASED_ROUTINE_INFO : SUBSCRIBE);
				}
			}
			
			_currentRoutineCategory = category;
			_currentExerciseCategory = Exercise.Category.NONE;
		}
	}
	
	/// <summary>
	/// For example, 3 days and MODERATE give "3 Days per Week / Medium".
	/// </summary>
	private string GenerateRoutineInfoString(Routine routine)
	{
		return routine.DaysPerWeek + " " + DAYS + " / " + ConvertDifficultyToString(routine.Toughness);
	}
	
	/// <summary>
	/// Any difficulty other than the three named ones reads as Easy.
	/// </summary>
	private string ConvertDifficultyToString(Exercise.Difficulty difficulty)
	{
		switch(difficulty)
		{
			case(Exercise.Difficulty.EASY):
			{
				return EASY;
			}
			
			case(Exercise.Difficulty.MODERATE):
			{
				return MODERATE;
			}
			
			case(Exercise.Difficulty.SEVERE):
			{
				return SEVERE;
			}
			
			default:
			{
				return EASY;
			}
		}
	}
	
	/// <summary>
	/// Follows the same pattern as FilterAndPresentRoutines. Custom exercises get custom buttons
	/// without a category icon, and other categories get their category's icon.
	/// </summary>
	private void FilterAndPresentExercises(Exercise.Category category)
	{
		if(_currentExerciseCategory != category)
		{
			_listView.ClearElements();
			
			List<Exercise> exercises = FitnessDatabase.Instance.GetExerciseCategory(category);

			int i = 0;
			
			for(i = 0; i < exercises.Count; ++i)
			{
				if(category == Exercise.Category.CUSTOM)
				{
					CustomExerciseListButton button = (CustomExerciseListButton)Instantiate(_customExercisePrefab, Vector3.zero, Quaternion.identity);
					_listView.AddElement(button);
				}
				else
				{
					ExerciseListButton button = (ExerciseListButton)Instantiate(_exerciseListButtonPrefab, Vector3.zero, Quaternion.identity);
					_listView.AddElement(button);
				}
			}
			
			if(exercises.Count == 0)
			{
				_listView.ActivateEmptyItem();
			}
			else
			{
				for(i = 0; i < exercises.Count; ++i)
				{
					(_listView._listItems[i] as ExerciseListButton).Initialize(exercises[i].GUID, exercises[i].Name);
					
					if(category != Exercise.Category.CUSTOM)
					{
						(_listView._listItems[i] as ExerciseListButton).SetIcon(CategoryIconUtility.Instance.GetIcon(category));
					}
				}
			}
			
			_currentExerciseCategory = category;
			_currentRoutineCategory = Exercise.Category.NONE;
		}
	}
	
	/// <summary>
	/// Appends one row to the list; with setup false the row is created but left uninitialized.
	/// </summary>
	private void AddExerciseListItem(bool setup = false, string id = "", string name = "", Exercise.Category category = Exercise.Category.NONE)
	{
		if(category == Exercise.Category.CUSTOM)
		{
			CustomExerciseListButton button = (CustomExerciseListButton)Instantiate(_customExercisePrefab, Vector3.zero, Quaternion.identity);
			_listView.AddElement(button);
			
			if(setup)
			{
				button.Initialize(id, name);
			}
		}
		else
		{
			ExerciseListButton button = (ExerciseListButton)Instantiate(_exerciseListButtonPrefab, Vector3.zero, Quaternion.identity);
			_listView.AddElement(button);
			
			if(setup)
			{
				button.Initialize(id, name);
				button.SetIcon(CategoryIconUtility.Instance.GetIcon(category));
			}
		}
	}
	
	/// <summary>
	/// Sends the store every plan that is neither purchased nor custom, together with its platform
	/// product id and subscription id.
	/// </summary>
	private void PresentAllRoutines()
	{
		LoadAlert.Instance.StartLoad(LOADING_ROUTINES, null, 1f, 10f, 0.15f);
		_currentExerciseCategory = Exercise.Category.NONE;
		
		List<Routine> allRoutines = new List<Routine>(FitnessDatabase.Instance.GetRoutines().Where(r => (r.Purchased == false) && (r.Category != Exercise.Category.CUSTOM)));
		List<RoutineProductData> routines = new List<RoutineProductData>();

		for(int i = 0; i < allRoutines.Count; ++i)
		{
			routines.Add(new RoutineProductData(allRoutines[i].GUID, allRoutines[i].PlatformDependentProductId(), allRoutines[i].SubscriptionId, allRoutines[i].Name, GenerateRoutineInfoString(allRoutines[i])));
		}
		
		LoadAlert.Instance.Done();
		
		if(routinesLoaded != null)
		{
			routinesLoaded(routines);
		}
	}
	#endregion

	#region Routine Creation View Events
	/// <summary>
	/// Opens a weekday exercise for removal, saving the current flow in _previousFlow for
	/// ExerciseAction or ExerciseViewDeactivated to restore.
	/// </summary>
	private void ExamineExercise(string exerciseId, DayOfWeek dayOfWeek)
	{
		_currentExercise = FitnessDatabase.Instance.GetExercise(exerciseId);
		
		if(_currentExercise == null)
		{
			AlertView.Present(ERROR_HEADER, ERROR_EXERCISE);
			return;
		}
		
		_previousFlow = _currentFlow;
		_currentFlow = UIFlow.REMOVAL;
		
		_programCreationDoW = dayOfWeek;
		
		SetupExerciseView(_currentExercise);

		if(_previousFlow == UIFlow.CREATION_CUSTOM)
		{
			_exerciseActionButton._text.text = REMOVE_TEXT;
			_exerciseActionButton.Activate();
		}

		if(presentExercise != null)
		{
			presentExercise();
		}
	}
	
	/// <summary>
	/// Handles a weekday's add button: it remembers the day and switches to CREATION_CUSTOM, so
	/// ExerciseAction adds the next chosen exercise there.
	/// </summary>
	private void AddExercise(DayOfWeek dayOfWeek)
	{
		_programCreationDoW = dayOfWeek;
		_currentFlow = UIFlow.CREATION_CUSTOM;
	}
	
	/// <summary>
	/// Clears the day in the week model and disables the week action when no exercises remain.
	/// </summary>
	private void DeleteExercises(DayOfWeek dayOfWeek)
	{
		_programCreationWeek.ClearExercises(dayOfWeek);
		
		if(WeekdayViewModel.ExerciseCount <= 0)
		{
			_programWeekActionButton.Disable();
		}
	}
	
	/// <summary>
	/// Second half of moving a day. The source day saved by ToggledOff is copied to the day toggled
	/// on, buttons are created there, and the source is cleared when it differs. For example,
	/// toggling off Monday and then on Thursday moves Monday's exercises to Thursday and empties
	/// Monday. The toggles are then locked and the week action is enabled again.
	/// </summary>
	private void ToggledOn(DayOfWeek dayOfWeek)
	{
		// Clone the selected day
		RoutineWeekDay dayClone = new RoutineWeekDay();
		int i = 0;
		for(i = 0; i < _programCreationWeek.Days[(int)_programCreationDoW].Circuits.Count; ++i)
		{
			dayClone.Circuits.Add(_programCreationWeek.Days[(int)_programCreationDoW].Circuits[i]);
		}
		for(i = 0; i < _programCreationWeek.Days[(int)_programCreationDoW].ExerciseValues.Count; ++i)
		{
			dayClone.AddValue(_programCreationWeek.Days[(int)_programCreationDoW].ExerciseValues[i]);
		}

		// Buttons are built from the source day before that day is overwritten or cleared.
		List<ExerciseValue> toBeCreatedData = _programCreationWeek.Days[(int)_programCreationDoW].GetUniqueExercises();
		for(i = 0; i < toBeCreatedData.Count; ++i)
		{
			CreateWeekdayExercise((int)dayOfWeek, toBeCreatedData[i]);
		}
		
		// Copy day to the selected day
		_programCreationWeek.Days[(int)dayOfWeek] = dayClone;
		
		if (dayOfWeek != _programCreationDoW)
		{
			// Clear the exercises from the day of creation
			_programCreationWeek.Days[(int)_programCreationDoW].ClearExercises();
		}
		
		// Disable toggles
		for(i = 0; i < _weekdayViewModels.Length; ++i)
		{
			_weekdayViewModels[i].DisableToggle();
		}
		
		_programWeekActionButton.Enable();
	}
	
	/// <summary>
	/// First half of moving a day. It records the day turned off as the source, unlocks every
	/// toggle so a target can be picked, and blocks the week action until one is chosen.
	/// </summary>
	private void ToggledOff(DayOfWeek dayOfWeek)
	{
		_programCreationDoW = dayOfWeek;
		
		for(int i = 0; i < _weekdayViewModels.Length; ++i)
		{
			_weekdayViewModels[i].EnableToggle();
		}
		
		_programWeekActionButton.Disable();
	}

	#endregion

	#region Routine Summary View Events
	/// <summary>
	/// Exercise details are blocked while a plan is being previewed for purchase.
	/// </summary>
	private void ExamineSummaryExercise(string guid)
	{
		if(_currentFlow == UIFlow.PURCHASE_PREVIEW)
		{
			AlertView.Present(EXERCISE_PURCHASE_HEADER, EXERCISE_PURCHASE_BODY);
			return;
		}

		_currentExercise = FitnessDatabase.Instance.GetExercise(guid);
		
		if(_currentExercise == null)
		{
			AlertView.Present(ERROR_HEADER, ERROR_EXERCISE);
			return;
		}
		
		SetupExerciseView(_currentExercise);

		if(presentExercise != null)
		{
			presentExercise();
		}
	}
	#endregion

	#region Scheduled Routine Item Events
	private void DeleteRoutine(string guid)
	{
		LoadAlert.Instance.StartLoad("Deleting Workout Plan", null, 1f, 20f, 0.15f);
		StartCoroutine(DeleteRoutineCoroutine(guid));
	}
	#endregion

	#region Custom Activity Events
	/// <summary>
	/// Attaches a custom activity to the daily-activity plan at the current time, inserts its row
	/// and counts it; UpdateExerciseStats sees its runtime type and uses the custom counters.
	/// </summary>
	private void LogCustomExercise(CustomExerciseItem exercise)
	{
		ScheduledCustomExercise item = _miscellaneousRoutine.AddCustomExercise(exercise, DateTime.Now);
		_database.Execute("INSERT INTO ScheduledCustomExercise (UID, ScheduledDay, ExerciseID, ScheduledProgramID, Status, Name, Information) VALUES (?, ?, ?, ?, ?, ?, ?)", item.UID, item.ScheduledDay, item.ExerciseID, item.ScheduledProgramID, item.Status, item.Name, item.Information);
		UpdateExerciseStats(item);
	}
	#endregion

	#region Store Events
	/// <summary>
	/// Entering the store switches to plan categories and PURCHASE_PREVIEW, then sends the
	/// purchasable plans.
	/// </summary>
	private void InStore()
	{		
		_routineCategories = true;
		
		_currentFlow = UIFlow.PURCHASE_PREVIEW;
		
		PresentAllRoutines();
	}
	
	/// <summary>
	/// Finds the plan whose platform product id matches and passes its index in GetRoutines to
	/// PurchaseRoutine. A purchase started from a locked plan navigates back; one started from the
	/// store raises purchaseCompleted. An unknown id does nothing.
	/// </summary>
	private void RoutinePurchased(string productId)
	{
		List<Routine> routineRows = FitnessDatabase.Instance.GetRoutines();
		
		int i = 0;
		for(; i < routineRows.Count; ++i)
		{
			if(productId == routineRows[i].PlatformDependentProductId())
			{
				FitnessDatabase.Instance.PurchaseRoutine(i);
				if(_inRoutinePreview)
				{
					MainViewController.GoBack();
				}
				else if(purchaseCompleted != null)
				{
					purchaseCompleted(productId);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Looks up the plan by product id, shows its summary in preview mode and puts the price after
	/// BUY PLAN.
	/// </summary>
	private void PreviewRoutine(string uid, string price)
	{
		Routine routine = FitnessDatabase.Instance.GetRoutineWithProductId(uid);
		
		if(routine == null)
		{
			AlertView.Present(ERROR_HEADER, ERROR_ROUTINE);
			return;
		}
		
		_inRoutinePreview = true;
		
		_currentFlow = UIFlow.PURCHASE_PREVIEW;
		
		_summaryActionButton.Text = BUY_ROUTINE_TEXT + " " + price;
		
		SetupRoutineView(routine);
	}
	#endregion
	
	#region Statistics Events
	/// <summary>
	/// Calls Update(0) on both sets, the same call that takes 1 when something is completed, so the
	/// views refresh without adding a count.
	/// </summary>
	private void RefreshStatistics()
	{
		_exerciseSet.Update(0);
		_routineSet.Update(0);
	}
	#endregion
	
	/// <summary>
	/// Refreshes the localized names.
	/// 
	/// Used only when the language have been changed when the app is running.
	/// </summary>
	private void LanguageChanged()
	{
		List<Routine> routines = FitnessDatabase.Instance.GetRoutines();
		
		for(int i = 0; i < routines.Count; ++i)
		{
			RoutineTextMetadata textMetadata = LocalizationDictionary.Instance.GetRoutineText(routines[i].GUID);
			
			if(textMetadata != null)
			{
				routines[i].SetTextMeta(textMetadata);
			}
		}
		
		List<Exercise> exercises = FitnessDatabase.Instance.GetExercises();
		
		for(int i = 0; i < exercises.Count; ++i)
		{
			ExerciseTextMetadata exerciseTextMetadata = LocalizationDictionary.Instance.GetExerciseText(exercises[i].GUID);
			
			if(exerciseTextMetadata != null)
			{
				exercises[i].SetTextMeta(exerciseTextMetadata);
			}
		}
		
		// Button texts that are set in code are set again with the current strings.
		_newCustomExercise.Text = NEW_CUSTOM_EXERCISE;
		_workoutStartButton.Text = START_TEXT;
	}
	
	/// <summary>
	/// Flows that decide what the shared buttons and handlers do: NONE is idle, WORKOUT runs a
	/// workout, CREATION_CUSTOM and CREATION_PRESET build or adjust a plan, REMOVAL examines a
	/// weekday exercise, SINGLE_EXERCISE logs one exercise, and PURCHASE_PREVIEW previews a plan in
	/// the store.
	/// </summary>
	public enum UIFlow
	{
		NONE,
		WORKOUT,
		CREATION_CUSTOM,
		CREATION_PRESET,
		REMOVAL,
		SINGLE_EXERCISE,
		PURCHASE_PREVIEW
	}
}
