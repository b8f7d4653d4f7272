/*
 * Runs a GPS-tracked run from setup to reward. Activation checks location permission, and
 * PrepareForRun then waits for the start button. ChangeActivityState starts, pauses and resumes
 * the run, while location data arrives as strings that AddPoint parses into path points, distance,
 * accuracy and time. StopActivity or an "end" point leads through FinishRun to GoToPostActivity,
 * which awards coins and records, posts the run to outside services and returns to waiting. The
 * displayState value, the paused flag and the component's enabled flag together decide what Update
 * and AddPoint do.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using dranevel.UI;
using dranevel.Localization;
using MiniJSON;
using WebAPI.HealthGraph;
using WebAPI.Walgreens;
using WebAPI.GoogleFit;
using dranevel.iOS.HealthKit;

public class RunView : UIView
{
	/// <summary>
	/// The JSON key read from each location point for its accuracy reading.
	/// </summary>
	private const string ACCURACY_KEY = "accuracy";

	// Text
	private const string NEW_PR_TEXT = "NEW PR +";
	private const string NEW_PRS_TEXT = "NEW PRs +";
	private const string REPORT_SCREEN = "ReportFooter";
	private const string TRACKING_FOOTER = "TrackingFooter";
	private const string TRACKING_HEADER = "TrackingHeader";

	// Goal settings
	private const string POP_UP_TEXT = "Would you like to set a goal?";
	private const string DATA_KEY = "RunViewData";
	private const string HIDE_ALERT_KEY = "hide_goal_alert";

	// Reward variables
	private const int SECONDS_IN_DAY = 86400;
	/// <summary>
	/// Coin rules shared by GoToPostActivity and AddPoint: 10 coins per 600 seconds of duration, 50
	/// per whole unit of display distance, and 100 per personal record.
	/// </summary>
	private const int TIME_FOR_XP = 600;
	private const int XP_PER_TIME = 10;
	private const int XP_PER_MILE = 50;
	private const int XP_PER_PR = 100;
	/// <summary>
	/// The number of seconds Update waits in REPORT or RESULTS before it calls FinishRun itself.
	/// </summary>
	private const float STOP_TIME = 2f;
	private const float ACCURACY = 80f;
	/// <summary>
	/// An accuracy reading at or above this value blocks starting a run in ChangeActivityState.
	/// </summary>
	private const float MINIMUM_ACCURACY = 200f;
	private const float DISTANCE_FILTER = 40f;

	/// <summary>
	/// Raised every frame while tracking, and again each time AddPoint accepts a point.
	/// </summary>
	public static event System.Action<FitnessActivity> activityUpdated;
	public static event System.Action<FitnessActivity> activityCompleted;
	/// <summary>
	/// Raised at the end of GoToPostActivity, after the run has been posted.
	/// </summary>
	public static event System.Action<FitnessActivity> activityDone;
	/// <summary>
	/// Raised by GoToResults with the current activity.
	/// </summary>
	public static event System.Action<FitnessActivity> displayResults;
	public Color _playColor;

	public Sprite _pauseSprite, _playSprite;
	public Image _runStateIcon;
	public UIButton _stateButton, _completeButton, _setGoalButton;
	public UIImage _completeIcon;
	public UIToggle _hideAlertToggle;
	public Text _paceText;
	public Text _paceLabelText;
	public Text _distanceText;
	public Text _distanceLabelText;
	public Text _timeText;
	public Text _timeLabelText;
	public Text _coinText, _coinLabelText;
	public Text _caloriesText, _calorieLabelText;
	public Text _goalHeader, _goalValueText, _goalLabelText;

	/// <summary>
	/// _firstRun becomes false on the first Activation, so OnApplicationPause re-checks permission
	/// only after the view has been shown once. _canMove mirrors whether the user allows location.
	/// </summary>
	private bool _firstRun = true, _canMove;
	/// <summary>
	/// FinishRun sets stoppedFromPhone and GoToPostActivity clears it; while it is set, Update's
	/// stop timer stays off. When paused is set, Update's clock freezes and AddPoint drops incoming
	/// points.
	/// </summary>
	private bool _countingSteps, stoppedFromPhone, completedQuest, paused, initialized, _hideGoalAlert;
	private float stopTimer;
	/// <summary>
	/// OnInit resets this to 0, below MINIMUM_ACCURACY, so a run can be started before any reading
	/// arrives.
	/// </summary>
	private float accuracyRating = MINIMUM_ACCURACY;

	private RunGoal _currentGoal;

	private System.DateTime lastDayUsed;

	private FitnessActivity activity;

	/// <summary>
	/// The current stage of the run. Update relies on the enum order and treats REPORT and anything
	/// after it as finished.
	/// </summary>
	private TrackingState displayState;

	private SocialShareText _socialShareText;

// ---- Strings ----

	[LocalizationKey ("MileAbbreviation")]
	public static string MILE_ABBREV = "mi";

	[LocalizationKey ("Mile")]
	public static string MILE_TEXT = "mile";

	[LocalizationKey ("Kilometers")]
	public static string KILOMETER_TEXT = "kilometer";

	[LocalizationKey ("KilometerAbbreviation")]
	public static string KILOMETER_ABBREV = "km";

	[LocalizationKey ("LocationError")]
	private string LOCATION_SERVICES_ERROR = "You don't have location services enabled. Please check your device's settings.";

	[LocalizationKey ("DurationLabel")]
	private string DURATION_LABEL = "Duration";

	[LocalizationKey ("PaceLabel")]
	private string PACE_LABEL = "PACE";

	[LocalizationKey ("CalorieLabel")]
	private string CALORIES_LABEL = "CALS";

	[LocalizationKey ("CoinsLabel")]
	private string COINS_LABEL = "COINS";

	[LocalizationKey ("GoalHeader")]
	private string GOAL_HEADER = "YOUR GOAL";

	[LocalizationKey ("GoalTime")]
	private string TIME_TEXT = "MINUTES";

	[LocalizationKey ("NoGoal")]
	private string NO_GOAL_TEXT = "NONE";

	[LocalizationKey ("NoGoalLabel")]
	private string SET_GOAL_TEXT = "SET GOAL";

	[LocalizationKey ("ReceptionHeader")]
	private string RECEPTION_HEADER = "Eek!";

	[LocalizationKey ("ReceptionBody")]
	private string RECEPTION_BODY = "Your gps accuracy is extremely low. Try moving outside or to another location.";

	[LocalizationKey ("ErrorHeader")]
	private string ERROR_HEADER = "Oops!";

	[LocalizationKey ("BackHeader")]
	private string BACK_HEADER = "Are you sure?";

	[LocalizationKey ("BackBody")]
	private string BACK_BODY = "If you go back you will stop and delete you current run.";

	/// <summary>
	/// The order matters: Update compares with &gt;= REPORT, which covers both REPORT and RESULTS.
	/// </summary>
	private enum TrackingState 
	{
		NONE,
		WAITING,
		TRACKING,
		REPORT,
		RESULTS
	}

	/// <summary>
	/// Names follow Core Location's authorization statuses. Only the numbers matter, because
	/// LocationAuthorization compares them with the parsed status string.
	/// </summary>
	private enum CLAuthorizationStatus
	{
		kCLAuthorizationStatusNotDetermined,
		kCLAuthorizationStatusRestricted,
		kCLAuthorizationStatusDenied,
		kCLAuthorizationStatusAuthorized,
		kCLAuthorizationStatusAuthorizedAlways = 3,
		kCLAuthorizationStatusAuthorizedWhenInUse
	}

	/// <summary>
	/// Update runs only while the component is enabled. StartActivity and resuming turn it on;
	/// pausing and FinishRun turn it off.
	/// </summary>
	void Update()
	{
		if (displayState != TrackingState.NONE)
		{
			if (displayState == TrackingState.TRACKING)
			{
				if (paused)
				{
					return;
				}
				// Update data display
				activity.Duration += Time.deltaTime;
				if (activityUpdated != null)
				{
					activityUpdated(activity);
				}
				_timeText.text = Helper.ConvertTimeToMinuteString (activity.Duration, true);
			}

			else if (displayState >= TrackingState.REPORT && !stoppedFromPhone)
			{
				// In REPORT or RESULTS, unless FinishRun has already set stoppedFromPhone, this
				// counts up to STOP_TIME (2 s) and then finishes the run.
				Debug.Log (stopTimer);
				stopTimer += Time.deltaTime;
				if (stopTimer >= STOP_TIME)
				{
					FinishRun ();
				}
			}
		}
	}

	/// <summary>
	/// On returning to the app after the first activation, this re-reads the location permission,
	/// which the user may have changed in the device settings.
	/// </summary>
	void OnApplicationPause (bool pause)
	{
		if (!_firstRun && !pause)
		{	
			CheckLocationServices ();
		}
	}

	/// <summary>
	/// Subscribes to the goal alert here (CleanUp undoes it), starts with an empty goal and
	/// activity, and restores the saved hide-alert choice through Load.
	/// </summary>
	protected override void OnInit (bool inCurrentViewController)
	{	
		base.OnInit (inCurrentViewController);
		RunGoalAlert.setGoal += GoalSet;
		RunGoalAlert.hideAlert += HideAlert;
		_currentGoal = new RunGoal ();
		accuracyRating = 0f;
		displayState = TrackingState.NONE;
		activity = new FitnessActivity ();
		Load ();
	}

	protected override void CleanUp ()
	{
		base.CleanUp ();
		RunGoalAlert.setGoal -= GoalSet;
		RunGoalAlert.hideAlert -= HideAlert;
	}

	/// <summary>
	/// Each time the view is shown, it re-checks location permission and resets the display to a
	/// waiting run.
	/// </summary>
	protected override void Activation ()
	{
		base.Activation ();

		if (_firstRun)
		{
			_firstRun = false;
		}

		CheckLocationServices ();
		PrepareForRun ();
	}

	/// <summary>
	/// Leaving the view stops both the Unity and the Android location feeds and drops the goal.
	/// </summary>
	protected override void Deactivation ()
	{
		base.Deactivation ();
		Input.location.Stop ();
		AndroidLocationServicesBinding.CleanUp ();
		_currentGoal.Reset ();
	}

	private void SetTracking ()
	{
		displayState = TrackingState.TRACKING;
		activity.Reset ();
		activity.SetStartTime ();
	}

	/// <summary>
	/// Passes raw location JSON on to AddPoint, which ignores it unless a run is being tracked.
	/// </summary>
	private void GetLocationData (string data)
	{
		Debug.Log ("Logging data: " + data);
		AddPoint (data);
	}
		
	/// <summary>
	/// The path needs a start and an end point; a one-point path is padded with a copy 0.1 s apart.
	/// </summary>
	void FinishRun ()
	{
		// Example: a lone "start" point keeps its timestamp and gets an "end" copy with timestamp
		// 0.1. A lone "end" point is retimed to 0.1, and a "start" copy at 0 is put before it.
		// Empty paths, longer paths and other point types are left unchanged.
		if (activity.Path.Count == 1)
		{
			if (activity.Path [activity.Path.Count - 1].Type == "end")
			{
				activity.Path [activity.Path.Count - 1].Timestamp = 0.1;
				FitnessActivityPathPoint start = new FitnessActivityPathPoint (activity.Path [activity.Path.Count - 1]);
				start.Timestamp = 0d;
				start.Type = "start";
				activity.Path.Insert (0, start);
			}
			else if (activity.Path [activity.Path.Count - 1].Type == "start")
			{
				FitnessActivityPathPoint end = new FitnessActivityPathPoint (activity.Path [activity.Path.Count - 1]);
				end.Timestamp = 0.1;
				end.Type = "end";
				activity.Path.Add (end);
			}
		}
		// Disabling the component halts Update, and stoppedFromPhone keeps its stop timer from
		// calling FinishRun a second time.
		enabled = false;
		stoppedFromPhone = true;
		GoToPostActivity ();
	}

	void GoToPostActivity ()
	{
		// LeaveFitness sets NONE before stopping, so a discarded run returns here with no coins,
		// posting or events.
		if (displayState == TrackingState.NONE)
		{
			return;
		}

		// Example: 1800 s and a display distance of 3.7 give RoundToInt(3) * 10 = 30 plus 3 * 50 =
		// 150, which is 180 before any record bonus.
		int coins = 0;

		// Time
		coins += Mathf.RoundToInt ((float)activity.Duration / TIME_FOR_XP) * XP_PER_TIME;

		// Distance
		coins += (int)Helper.GenerateDisplayDistance (activity.Total_distance, false) * XP_PER_MILE;

		// Check PRs
		if (LanlevexFitUser.CurrentUser.PersonalRecord.CheckDistance (activity.Total_distance))
		{
			coins += XP_PER_PR;
		}

		if (LanlevexFitUser.CurrentUser.PersonalRecord.CheckDuration (activity.Duration))
		{
			coins += XP_PER_PR;
		}

		if (LanlevexFitUser.CurrentUser.PersonalRecord.CheckPace (activity.Pace))
		{
			coins += XP_PER_PR;
		}

		LanlevexFitUser.CurrentUser.SavePRs ();

		// The completion popup appears only when the run earned coins. It shows the distance with
		// the km or mi abbreviation, according to the user's unit setting.
		if (coins > 0)
		{
			GoalCompleteView.Display ("You completed a run of " + Helper.GenerateDisplayDistance (activity.Total_distance).ToString () + (LanlevexFitUser.CurrentUser.UseMeters ? KILOMETER_ABBREV : MILE_ABBREV), coins);
		}

		// The run is sent to analytics and to each fitness service whether or not coins were
		// earned.
		GoogleAnalyticsUtility.TrackExercise ("Run", activity.GenerateJSONForSave ());
		HealthKitBinding.PostRun (activity.GenerateJSONForHealthKit ());
		WalgreensAPI.Instance.PostRun (activity);
		GoogleFitAPI.Instance.PostRun (activity);
		HealthGraphAPI.Instance.PostActivity (activity);

		if (activityDone != null)
		{
			activityDone (activity);
		}
		// These resets undo what StartActivity set up: the controls are hidden, step reporting and
		// sync resume, the back confirmation is removed, and the state returns to WAITING for
		// another run.
		_completeButton.Deactivate ();
		_completeIcon.Deactivate ();
		stopTimer = 0;
		stoppedFromPhone = false;
		_runStateIcon.sprite = _playSprite;
		displayState = TrackingState.WAITING;
		HealthManager.ContinueReportingSteps ();
		LanlevexFitUser.CurrentUser.ResumeSync ();
		MainViewController.ClearViewConfirm ();
	}

	/// <summary>
	/// Only raises activityCompleted; the run itself is not stopped here.
	/// </summary>
	public void CompleteActivity ()
	{
		if (activityCompleted != null)
		{
			activityCompleted (activity);
		}
	}

	public void DeleteActivity ()
	{
	}

	public void ToggleStepCounting ()
	{
		_countingSteps = !_countingSteps;
	}

	/// <summary>
	/// _canMove gates starting a run and the tracking branch of StopActivity.
	/// </summary>
	private void CheckLocationServices ()
	{
		_canMove = Input.location.isEnabledByUser;
	}

	private void AdjustAccuracy (float accuracy)
	{
		accuracyRating = accuracy;
	}

	/// <summary>
	/// The goal texts are reset only when no goal is set, so a chosen goal stays on screen across
	/// runs.
	/// </summary>
	private void ResetVisuals ()
	{
		_distanceText.text = "0.0";
		_paceText.text = "00:00";
		_timeText.text = "00:00";
		_coinText.text = "0";
		_caloriesText.text = "0";
		if (_currentGoal.GoalType == RunGoal.Type.NONE)
		{
			_goalLabelText.text = SET_GOAL_TEXT;
			_goalValueText.text = NO_GOAL_TEXT;
		}
	}

	/// <summary>
	/// With permission, this starts Unity's location feed and, unless the user hid it, opens the
	/// goal alert. Without permission, the start button is disabled and an error alert offers
	/// LocationServicesChanged as its callback. Either way, the state ends at WAITING.
	/// </summary>
	public void PrepareForRun ()
	{
		ResetVisuals ();

		if (_canMove)
		{
			Input.location.Start ();
			if (!_hideGoalAlert)
			{
				RunGoalAlert.Instance.Open ();
			}
		}
		else
		{
			_stateButton.Disable ();
			AlertView.Present (ERROR_HEADER, LOCATION_SERVICES_ERROR, LocationServicesChanged, null, false, string.Empty);
		}
		displayState = TrackingState.WAITING;
	}

	public void LeaveFitness ()
	{
		// NONE is the state after OnInit and after a run is discarded below, so there is nothing
		// to leave.
		if (displayState == TrackingState.NONE)
		{
			return;
		}

		// Only an active run is stopped and discarded here. Setting NONE first makes the nested
		// FinishRun skip posting, so the run's controls and the paused reporting are reset here.
		if (displayState == TrackingState.TRACKING)
		{	
			displayState = TrackingState.NONE;
			StopActivity ();
			DeleteActivity ();
			_runStateIcon.sprite = _playSprite;
			_completeButton.Deactivate ();
			_completeIcon.Deactivate ();
			HealthManager.ContinueReportingSteps ();
			LanlevexFitUser.CurrentUser.ResumeSync ();
			MainViewController.ClearViewConfirm ();
		}
	}
		
	/// <summary>
	/// Does nothing without location permission. Otherwise it begins tracking, enables Update,
	/// shows the complete controls and pauses step reporting and user sync. It also makes leaving
	/// the view ask for confirmation, with LeaveFitness as the confirm action, and then starts the
	/// Android location binding.
	/// </summary>
	public void StartActivity ()
	{
		ResetVisuals ();

		if (_canMove)
		{
			SetTracking ();
			enabled = true;
			_completeButton.Activate ();
			_completeIcon.Activate ();
			HealthManager.StopReportingSteps ();
			LanlevexFitUser.CurrentUser.PauseSync ();
			MainViewController.ViewChangeRequiresConfirm (BACK_HEADER, BACK_BODY, LeaveFitness);
			AndroidLocationServicesBinding.Init ();
		}
	}

	/// <summary>
	/// One button covers three actions. Outside TRACKING, it starts a run unless the accuracy
	/// rating is 200 or more. While tracking, it toggles pause, switching Update, the Android
	/// location feed and the icon together without changing displayState.
	/// </summary>
	public void ChangeActivityState ()
	{
		if (displayState != TrackingState.TRACKING)
		{
			if (accuracyRating >= MINIMUM_ACCURACY)
			{
				AlertView.Present (RECEPTION_HEADER, RECEPTION_BODY, null, null, false, string.Empty);
			}
			else
			{
				StartActivity ();
				_runStateIcon.sprite = _pauseSprite;
			}
		}	
		else
		{
			if (!paused)
			{
				paused = true;
				enabled = false;
				AndroidLocationServicesBinding.Pause ();
				_runStateIcon.sprite = _playSprite;
			}
			else
			{
				paused = false;
				enabled = true;
				AndroidLocationServicesBinding.Resume ();
				_runStateIcon.sprite = _pauseSprite;
			}
		}
	}

	public void StopActivity ()
	{
		// A second stop while already in REPORT is ignored.
		if (displayState == TrackingState.REPORT)
		{
			return;
		}

		// Clearing paused here keeps the next run from starting in a paused state.
		if (paused)
		{
			paused = false;
		}

		// Without location permission, nothing is finalized and only the back confirmation is
		// cleared. When called from LeaveFitness, the state stays NONE, so the posting step after
		// FinishRun returns early.
		if (_canMove)
		{
			if (displayState != TrackingState.NONE)
			{
				displayState = TrackingState.REPORT;
			}
			AndroidLocationServicesBinding.StopTracking ();
			// Marking the last point as the end lets FinishRun close the path.
			if (activity.Path.Count > 0)
			{
				activity.Path [activity.Path.Count - 1].Type = "end";
			}
			FinishRun ();
		}

		MainViewController.ClearViewConfirm ();
	}

	/// <summary>
	/// Moves to RESULTS and hands the activity to displayResults listeners. Update also treats
	/// RESULTS as finished.
	/// </summary>
	public void GoToResults ()
	{
		displayState = TrackingState.RESULTS;
		if (displayResults != null)
		{
			displayResults (activity);
		}
	}

	public void SetGoal ()
	{
		RunGoalAlert.Instance.Open ();
	} 
		
	public void PostToTwitter ()
	{
	}
		
	public void PostToFacebook ()
	{
	}

	/// <summary>
	/// Shows a connection alert whose callback is ChangeActivityState, so acting on it while
	/// tracking toggles pause.
	/// </summary>
	private void ServiceInterrupted ()
	{
		AlertView.Present ("Connection Error", "Location Services have lost connection", ChangeActivityState, null, false, string.Empty);
	}

	/// <summary>
	/// Missing or empty saved data leaves _hideGoalAlert unchanged. Either way, the toggle is set
	/// to match it.
	/// </summary>
	public void Load ()
	{
		// Load data
		string dataString = PlayerPrefs.GetString (DATA_KEY, string.Empty);

		if (dataString != string.Empty)
		{
			Dictionary <string, object> data = Json.Deserialize (dataString) as Dictionary <string, object>;
		
			if (data.ContainsKey (HIDE_ALERT_KEY))
			{
				_hideGoalAlert = (bool)data [HIDE_ALERT_KEY];
			}
		}
		_hideAlertToggle._toggle.isOn = _hideGoalAlert;
	}

	/// <summary>
	/// Writes a one-key JSON object under DATA_KEY and flushes PlayerPrefs to disk at once.
	/// </summary>
	public void Save ()
	{
		// Save data
		Dictionary <string, object> data = new Dictionary <string, object> ();
		data.Add (HIDE_ALERT_KEY, _hideGoalAlert);

		PlayerPrefs.SetString (DATA_KEY, Json.Serialize (data));
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Called through RunGoalAlert.setGoal. Distance goals show the value with the kilometer or
	/// mile label. Time goals treat Value as minutes, so 30 becomes 1800 seconds before formatting.
	/// The set goal button is disabled afterwards.
	/// </summary>
	private void GoalSet (RunGoal goal)
	{
		_currentGoal = goal;
		if (_currentGoal.GoalType == RunGoal.Type.DISTANCE)
		{
			_goalValueText.text = _currentGoal.Value.ToString ();
			_goalLabelText.text = LanlevexFitUser.CurrentUser.UseMeters ? KILOMETER_TEXT.ToUpper () : MILE_TEXT.ToUpper ();
		}
		else if (_currentGoal.GoalType == RunGoal.Type.TIME)
		{
			_goalValueText.text = Helper.ConvertTimeToMinuteString (_currentGoal.Value * 60d, true);
			_goalLabelText.text = TIME_TEXT;
		}
		_setGoalButton.Disable ();
	}

	/// <summary>
	/// Called through RunGoalAlert.hideAlert and saved at once, so PrepareForRun skips the goal
	/// alert on later runs too.
	/// </summary>
	public void HideAlert (bool hide)
	{
		_hideGoalAlert = hide;
		Save ();
	}

	private void LocationAuthorization (string status)
	{
		// A status string that fails to parse leaves 0, which matches no authorized value. Only a
		// change from disallowed to allowed is handled, and it starts the Unity location feed
		// directly.
		int processedStatus = 0;
		int.TryParse (status, out processedStatus);
		// Status 3, which is Authorized or AuthorizedAlways, and WhenInUse (4) turn tracking on.
		if (!_canMove && (processedStatus == (int)CLAuthorizationStatus.kCLAuthorizationStatusAuthorized || processedStatus == (int)CLAuthorizationStatus.kCLAuthorizationStatusAuthorizedWhenInUse))
		{
			_canMove = true;
			Input.location.Start ();
		}
	}

	private void Accuracy (string accuracy)
	{
		// A reading that does not parse is ignored, and the previous rating is kept.
		float reading = 0;
		float.TryParse (accuracy, out reading);
		if (float.TryParse (accuracy, out reading))
		{
			AdjustAccuracy (reading);
		}
	}

	private void AddPoint (string point)
	{
		// Points are dropped unless a run is being tracked and not paused; empty strings are
		// skipped too.
		if (displayState != TrackingState.TRACKING || paused || point == string.Empty)
		{
			return;
		}

		// Get dictionary and fitnessActivityPathPoint
		Dictionary <string, object> data = Json.Deserialize (point) as Dictionary <string, object>;
		FitnessActivityPathPoint newPoint = new FitnessActivityPathPoint (data);

		// Increment distance
		if (newPoint.Type != "start")
		{
			// Each non-start point's TOTAL_DISTANCE value is added to the running total, so it is
			// treated as the distance since the previous point. A missing value adds 0.
			double distance = 0;
			if (data.ContainsKey (FitnessActivity.TOTAL_DISTANCE))
			{
				distance = Convert.ToDouble (data[FitnessActivity.TOTAL_DISTANCE]);
			}
			activity.Total_distance += distance;
			_distanceText.text = Helper.GenerateDisplayDistance (activity.Total_distance).ToString ();
		}
		
		// Update accuracy
		if (data.ContainsKey (ACCURACY_KEY))
		{
			AdjustAccuracy ((float)Convert.ToDouble (data[ACCURACY_KEY]));
		}

		// Update time if needed
		double seconds = 0d;

		if (data.ContainsKey (FitnessActivityPathPoint.TIMESTAMP))
		{
			seconds = Convert.ToDouble (data [FitnessActivityPathPoint.TIMESTAMP]);
		}

		// A zero or missing timestamp keeps the Duration that Update has been accumulating.
		if (seconds != 0d)
		{
			activity.Duration = seconds;
			_timeText.text = Helper.ConvertTimeToMinuteString (activity.Duration, true);
		}

		// Update display
		_paceText.text = activity.GetPaceString ();
		// The same time and distance formula as GoToPostActivity, without records, passed through
		// CalculateCoins for the live display.
		int coins = 0;

		// Time
		coins += Mathf.RoundToInt ((float)activity.Duration / TIME_FOR_XP) * XP_PER_TIME;

		// Distance
		coins += (int)Helper.GenerateDisplayDistance (activity.Total_distance, false) * XP_PER_MILE;

		_coinText.text = LanlevexFitUser.CurrentUser.CalculateCoins (coins).ToString ();
		_caloriesText.text = Mathf.RoundToInt ((float)Helper.CaloriesBurnedRunning (activity.Total_distance)).ToString ();

		// Run activity updated
		if (activityUpdated != null)
		{
			activityUpdated (activity);
		}

		activity.Path.Add (newPoint);
		
		// An "end" point from the location feed closes the run just as StopActivity would.
		if (newPoint.Type == "end")
		{
			FinishRun ();
		}
	}

	private void UpdateTime (string time)
	{
		// float.Parse throws on a non-numeric string, unlike Accuracy, which skips such input.
		activity.Duration = float.Parse (time);
		_timeText.text = Helper.ConvertTimeToMinuteString (activity.Duration, true);
	}

	private void LocationServicesChanged ()
	{
		// Re-reads the permission; the start button is re-enabled only while the view is active.
		_canMove = Input.location.isEnabledByUser;
		if (_canMove && _active)
		{
			_stateButton.Enable ();
		}
	}
		
	private void LanguageChanged ()
	{
		// The distance and goal labels follow the user's unit setting. For a run with no goal, the
		// goal value text is reset to the NONE string as well.
		_timeLabelText.text = DURATION_LABEL;
		_paceLabelText.text = PACE_LABEL;
		_distanceLabelText.text = LanlevexFitUser.CurrentUser.UseMeters ? KILOMETER_TEXT.ToUpper () : MILE_TEXT.ToUpper ();
		_calorieLabelText.text = CALORIES_LABEL;
		_coinLabelText.text = COINS_LABEL;
		_goalHeader.text = GOAL_HEADER;

		if (_currentGoal.GoalType == RunGoal.Type.DISTANCE)
		{
			_goalLabelText.text = LanlevexFitUser.CurrentUser.UseMeters ? KILOMETER_TEXT.ToUpper () : MILE_TEXT.ToUpper ();
		}
		else if (_currentGoal.GoalType == RunGoal.Type.TIME)
		{
			_goalLabelText.text = TIME_TEXT;
		}
		else if (_currentGoal.GoalType == RunGoal.Type.NONE)
		{
			_goalValueText.text = NO_GOAL_TEXT;
			_goalLabelText.text = SET_GOAL_TEXT;
		}
	}
}
