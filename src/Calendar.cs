/*
 * Keeps one persistent calendar that stores today's date and the start of the current week in save
 * data. It checks for day, week, month and year rollovers at start and on resume, and raises
 * static events for them. It also draws the month grid of CalendarButton cells, colouring their
 * dots from RoutineManager's workouts. It fills list views with WorkoutButton items for a single
 * day. A UIFlow value switches between browsing and picking a plan's start date, which changes
 * month navigation and which bottom bar is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dranevel.Localization;
using dranevel.UI;

public class Calendar : MonoBehaviour
{
	public enum UIFlow
	{
		CALENDAR = 0,
		DATE_PICKER = 1
	}

	private const string DATE_KEY = "8Bit_Date";

	private const string WEEK_KEY = "8Bit_Week";

	public Color _inProgressColor;

	public Color _completeColor;

	public Color _failedColor;

	public Sprite _workoutBG;

	public Sprite _completeWorkoutBG;

	public UIListView _calendarView;

	public UIListView _mainMenuView;

	public Text _dayLabel;

	public Text _monthLabel;

	public Text _workoutHeader;

	public Text _emptyItemText;

	public Text _scheduleButtonText;

	public Text _scheduleInfoText;

	public Image _highlight;

	public WorkoutButton _workoutPrefab;

	public CalendarBottom _normalBottom;

	public CalendarBottom _datePickerBottom;

	public CalendarButton[] _calendarButtons;

	/// <summary>
	/// Workout count from the most recent LoadDay; MainMenuActivated reads it right after loading
	/// today's list.
	/// </summary>
	private int _workouts;

	/// <summary>
	/// Month shown in the grid; it starts at currentDate and moves one month at a time.
	/// </summary>
	private DateTime _currentDisplayDate;

	private UIFlow _uiFlow;

	private SaveData saveData;

	private const string CALENDAR_VIEW = "Calendar View";

	private const DayOfWeek LAST_DAY_OF_WEEK = DayOfWeek.Saturday;

	/// <summary>
	/// Static so other code can read it through CurrentDay; it is set by Load and SendNewDayEvent.
	/// </summary>
	private static DateTime currentDate;

	/// <summary>
	/// Sunday at midnight of the current week, read through WeekStart; it moves only once at least
	/// seven days have passed.
	/// </summary>
	private static DateTime startOfWeek;

	[LocalizationKey("WorkoutsHeader")]
	private string WORKOUTS_HEADER = "WORKOUTS";

	[LocalizationKey("EmptyItem")]
	private string EMPTY_ITEM_TEXT = "New Workout";

	[LocalizationKey("DefaultItemAlt")]
	private string DEFAULT_ITEM_ALT_TEXT = "Add More";

	[LocalizationKey("WelcomeHeader")]
	private string WELCOME_HEADER = "Your Calendar";

	[LocalizationKey("WelcomeBody")]
	private string WELCOME_BODY = "Here's where you can see what you have in store and what you have done. Any workouts will appear here, green circles show one you've done, and red ones you've missed. If they're blue you haven't done them yet. Tap any day to see what's in store. You can start your workouts here too, and see what exercises you logged outside of workouts in Daily Activity.";

	[LocalizationKey("Schedule")]
	private string SCHEDULE = "SCHEDULE";

	[LocalizationKey("ScheduleInfo")]
	private string SCHEDULE_INFO = "( pick a day to start this plan )";

	private string FIRST_SCHEDULED_HEADER = "Ready To Workout?";

	[LocalizationKey("FirstScheduledBody")]
	private string FIRST_SCHEDULED_BODY = "Great! You've added your first workout. You can tap the workout to enter it and get started.";

	private static Calendar instance = null;

	public static event Action newDayEvent;

	public static event Action newWeekEvent;

	public static event Action newMonthEvent;

	public static event Action newYearEvent;

	public static event Action pickStartDate;

	public static DateTime WeekStart
	{
		get
		{
			return startOfWeek;
		}
	}

	public static DateTime CurrentDay
	{
		get
		{
			return currentDate;
		}
	}

	private void Awake()
	{
		// The first instance survives scene loads and reads saved state before registering itself.
		// Any later copy destroys itself, so the statics have one owner.
		if (instance == null)
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			Load();
			instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Start()
	{
		RoutineManager.pickStartDate += PickDate;
		ScheduledRoutineItem.deleteRoutine += Delete;
		_calendarView.activatedEvent += CalendarViewActivated;
		_calendarView.deactivatedEvent += CalendarViewDeactivated;
		_mainMenuView.activatedEvent += MainMenuActivated;
		// Hands the highlight image and dot colours to CalendarButton's statics, which every cell
		// reads when it is set up or selected.
		CalendarButton._highlight = _highlight;
		CalendarButton.InProgressColor = _inProgressColor;
		CalendarButton.CompleteColor = _completeColor;
		CalendarButton.FailedColor = _failedColor;
		// Rollovers are handled before the date label and the main menu list are filled, so both
		// use the updated currentDate.
		CheckForNewDate();
		base.enabled = false;
		_dayLabel.text = currentDate.ToShortDateString();
		if (!LanlevexFitUser.CurrentUser.FirstTime)
		{
			LoadDay(currentDate, _mainMenuView);
		}
	}

	private void OnApplicationPause(bool pause)
	{
		// The date may have changed while paused, so rollovers are checked again on resume.
		if (!pause)
		{
			CheckForNewDate();
		}
	}

	private void OnDestroy()
	{
		RoutineManager.pickStartDate -= PickDate;
		ScheduledRoutineItem.deleteRoutine -= Delete;
		_calendarView.activatedEvent -= CalendarViewActivated;
		_calendarView.deactivatedEvent -= CalendarViewDeactivated;
		_mainMenuView.activatedEvent -= MainMenuActivated;
	}

	/// <summary>
	/// Walks back by the weekday number in days plus the time of day. For example, a Wednesday at
	/// 15:30 has DayOfWeek 3, so 3 days and 15:30 are removed, giving Sunday at 00:00.
	/// </summary>
	public static DateTime CalculateStartOfWeek(DateTime dateTime)
	{
		int daysSinceSunday = (int)dateTime.DayOfWeek;
		TimeSpan timeSpan = dateTime.TimeOfDay + new TimeSpan(daysSinceSunday * 24, 0, 0);
		return dateTime - timeSpan;
	}

	/// <summary>
	/// Same idea for the month: day 10 at 08:00 loses 9 days and 8 hours, landing on the 1st at
	/// 00:00. Day 1 only loses its time of day.
	/// </summary>
	public static DateTime CalculateStartOfMonth(DateTime dateTime)
	{
		int day = dateTime.Day;
		if (day == 1)
		{
			return dateTime - dateTime.TimeOfDay;
		}
		TimeSpan timeSpan = dateTime.TimeOfDay + new TimeSpan((day - 1) * 24, 0, 0);
		return dateTime - timeSpan;
	}

	/// <summary>
	/// True when the date falls 0 to 6 days after startOfWeek and its month is the week-start month
	/// or a later one.
	/// </summary>
	public static bool InCurrentWeek(DateTime date)
	{
		TimeSpan timeSpan = date - startOfWeek;
		if (CheckForSameOrNextMonth(date) && timeSpan <= new TimeSpan(6, 0, 0, 0) && timeSpan >= TimeSpan.Zero)
		{
			return true;
		}
		return false;
	}

	public static bool InCurrentMonth(DateTime date)
	{
		if (date.Month == currentDate.Month)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks from the largest unit down and fires every smaller event too, so a new year also
	/// fires the month, week and day events. Week runs before day because SendNewDayEvent saves
	/// both keys, so the new week start must already be set.
	/// </summary>
	public void CheckForNewDate()
	{
		DateTime now = DateTime.Now;
		if (currentDate.Year != now.Year)
		{
			SendNewYearEvent();
			SendNewMonthEvent();
			SendNewWeekEvent(now);
			SendNewDayEvent(now);
		}
		else if (currentDate.Month != now.Month)
		{
			SendNewMonthEvent();
			SendNewWeekEvent(now);
			SendNewDayEvent(now);
		}
		else if (currentDate.Day != now.Day)
		{
			SendNewWeekEvent(now);
			SendNewDayEvent(now);
		}
	}

	/// <summary>
	/// Treats December to January as moving forward, so a week starting in December still matches
	/// January dates.
	/// </summary>
	private static bool CheckForSameOrNextMonth(DateTime date)
	{
		if (date.Month == startOfWeek.Month)
		{
			return true;
		}
		if (date.Month != startOfWeek.Month && (date.Month > startOfWeek.Month || (startOfWeek.Month == 12 && date.Month == 1)))
		{
			return true;
		}
		return false;
	}

	private void SendNewYearEvent()
	{
		if (Calendar.newYearEvent != null)
		{
			Calendar.newYearEvent();
		}
	}

	private void SendNewMonthEvent()
	{
		if (Calendar.newMonthEvent != null)
		{
			Calendar.newMonthEvent();
		}
	}

	/// <summary>
	/// Fires only once the whole days since the stored week start reach 7. For example, a week
	/// start of Sunday 00:00 and a current time of the next Sunday at 09:00 gives 7 days. Handlers
	/// run before startOfWeek moves, so they still see the old week start.
	/// </summary>
	private void SendNewWeekEvent(DateTime date)
	{
		if ((date - startOfWeek).Days >= 7)
		{
			if (Calendar.newWeekEvent != null)
			{
				Calendar.newWeekEvent();
			}
			startOfWeek = CalculateStartOfWeek(date);
			// Overwrites the key when it already exists, otherwise adds it.
			if (saveData[WEEK_KEY] != null)
			{
				saveData[WEEK_KEY] = startOfWeek.ToShortDateString();
			}
			else
			{
				saveData.AddData(WEEK_KEY, startOfWeek.ToShortDateString());
			}
		}
	}

	/// <summary>
	/// Handlers run while currentDate still holds the previous day; it is then replaced and
	/// persisted.
	/// </summary>
	private void SendNewDayEvent(DateTime date)
	{
		if (Calendar.newDayEvent != null)
		{
			Calendar.newDayEvent();
		}
		currentDate = date;
		Save();
	}

	/// <summary>
	/// Stored values are short date strings. When a key is absent, the current time is used and the
	/// week start is computed from it.
	/// </summary>
	private void Load()
	{
		saveData = new SaveData("8Bit_Calendar");
		if (saveData[DATE_KEY] != null)
		{
			currentDate = DateTime.Parse((string)saveData[DATE_KEY]);
		}
		else
		{
			currentDate = DateTime.Now;
		}
		if (saveData[WEEK_KEY] != null)
		{
			startOfWeek = DateTime.Parse((string)saveData[WEEK_KEY]);
		}
		else
		{
			startOfWeek = CalculateStartOfWeek(currentDate);
		}
	}

	private void Save()
	{
		saveData[DATE_KEY] = currentDate.ToShortDateString();
		saveData[WEEK_KEY] = startOfWeek.ToShortDateString();
		saveData.Save();
	}

	/// <summary>
	/// The month itself is loaded later, when the calendar view activates.
	/// </summary>
	public void SetupNormalCalendar()
	{
		_uiFlow = UIFlow.CALENDAR;
		if (LanlevexFitUser.CurrentUser.FirstTimeCalendar)
		{
			ShowFirstTimeAlert();
		}
	}

	/// <summary>
	/// Unlike the normal flow, the picker loads the current month right away.
	/// </summary>
	public void SetupDatePicker()
	{
		_uiFlow = UIFlow.DATE_PICKER;
		if (LanlevexFitUser.CurrentUser.FirstTimeCalendar)
		{
			ShowFirstTimeAlert();
		}
		LoadCurrentMonth();
	}

	public void LoadNextMonth()
	{
		// In the picker, moving forward stops once the next month would pass one year from today.
		// Showing today plus 11 months may still advance; showing today plus 12 months may not.
		if (_uiFlow == UIFlow.DATE_PICKER && OutsideFutureBounds())
		{
			AlertView.Present("Warning!", "Sorry, but we do not allow you to schedule programs more than a year in advance");
			return;
		}
		_currentDisplayDate = _currentDisplayDate.AddMonths(1);
		LoadMonth();
	}

	public void LoadPreviousMonth()
	{
		// In the picker, the grid cannot move before the month containing today.
		if (_uiFlow == UIFlow.DATE_PICKER && OutsidePastBounds())
		{
			AlertView.Present("Warning!", "Sorry, but we do not allow you to schedule programs in a previous month.");
			return;
		}
		_currentDisplayDate = _currentDisplayDate.AddMonths(-1);
		LoadMonth();
	}

	/// <summary>
	/// Answers RoutineManager's request by switching to date picking, then passes the request on to
	/// Calendar's own listeners.
	/// </summary>
	public void PickDate()
	{
		SetupDatePicker();
		if (Calendar.pickStartDate != null)
		{
			Calendar.pickStartDate();
		}
	}

	/// <summary>
	/// Clearing the user flag keeps the welcome text from showing again.
	/// </summary>
	private void ShowFirstTimeAlert()
	{
		AlertView.Present(WELCOME_HEADER, WELCOME_BODY);
		LanlevexFitUser.CurrentUser.FirstTimeCalendar = false;
	}

	private void LoadCurrentMonth()
	{
		_currentDisplayDate = currentDate;
		LoadMonth();
	}

	private void LoadMonth()
	{
		bool highlightToday = true;
		int todayIndex = -1;
		// Hides the today highlight when leaving the current month; highlightToday then stops today from
		// being re-highlighted below.
		if (_highlight.enabled && (currentDate.Month != _currentDisplayDate.Month || currentDate.Year != _currentDisplayDate.Year))
		{
			highlightToday = false;
			_highlight.enabled = false;
		}
		_monthLabel.text = LocalizationDictionary.Instance.DateInfo.GetMonthName(_currentDisplayDate.Month).ToUpper() + " " + _currentDisplayDate.Year.ToString();
		DateTime firstOfMonth = new DateTime(_currentDisplayDate.Year, _currentDisplayDate.Month, 1);
		// Cells run Sunday first, so the 1st goes in the cell matching its weekday. For example, a
		// 30-day month starting on a Tuesday uses cells 2 to 31, and cells 0, 1 and 32 onward are
		// turned off.
		int firstCell = (int)firstOfMonth.DayOfWeek;
		int endCell = DateTime.DaysInMonth(_currentDisplayDate.Year, _currentDisplayDate.Month) + firstCell;
		int i = 0;
		for (i = 0; i < firstCell; i++)
		{
			_calendarButtons[i].Deactivate();
		}
		// Workouts are fetched once for the month and matched to each day, giving each cell one
		// completion flag per workout on that day.
		List<Workout> workoutsForMonth = RoutineManager.Instance.GetWorkoutsForMonth(firstOfMonth);
		int day = 1;
		DateTime date = DateTime.Now;
		for (i = firstCell; i < endCell; i++)
		{
			date = firstOfMonth.AddDays(day - 1);
			List<bool> workoutCompletion = new List<bool>();
			for (int j = 0; j < workoutsForMonth.Count; j++)
			{
				if (DateTimeExtensions.EqualityBasedOnDay(workoutsForMonth[j].Date, date))
				{
					workoutCompletion.Add(workoutsForMonth[j].Completed);
				}
			}
			_calendarButtons[i].SetInformation(day, date, workoutCompletion);
			_calendarButtons[i].Activate();
			if (highlightToday && DateTimeExtensions.EqualityBasedOnDay(date, currentDate))
			{
				_highlight.enabled = true;
				_highlight.rectTransform.anchoredPosition = (_calendarButtons[i].transform as RectTransform).anchoredPosition;
				todayIndex = i;
			}
			day++;
		}
		for (; i < _calendarButtons.Length; i++)
		{
			_calendarButtons[i].Deactivate();
		}
		// Selecting today's cell moves the highlight and raises CalendarButton.selected, which in
		// normal flow loads that day's list.
		if (todayIndex != -1)
		{
			_calendarButtons[todayIndex].Selected();
		}
		// The day list shows the display date: today in the current month, or the same day number,
		// clamped by AddMonths, in other months.
		LoadDay(_currentDisplayDate, _calendarView);
	}

	/// <summary>
	/// Brings the view's item count in line with the day's workouts by creating or removing
	/// WorkoutButtons, then fills each item in order. For the view named CALENDAR_VIEW,
	/// _normalBottom's element list mirrors the items, so the bottom bar's Activate and Deactivate
	/// include the buttons.
	/// </summary>
	private void LoadDay(DateTime date, UIListView view)
	{
		List<Workout> workoutsForDate = RoutineManager.Instance.GetWorkoutsForDate(date.Date);
		int i = 0;
		_workouts = workoutsForDate.Count;
		if (view._listItems.Count != workoutsForDate.Count)
		{
			if (view._listItems.Count < workoutsForDate.Count)
			{
				for (i = view._listItems.Count; i < workoutsForDate.Count; i++)
				{
					WorkoutButton workoutButton = (WorkoutButton)UnityEngine.Object.Instantiate(_workoutPrefab, Vector3.zero, Quaternion.identity);
					view.AddElement(workoutButton);
					if (view.name == CALENDAR_VIEW)
					{
						_normalBottom._uiElements.Add(workoutButton);
					}
				}
			}
			else
			{
				// The same number of elements is trimmed from the end of the bottom's list to keep
				// the two counts equal.
				int surplus = view._listItems.Count - workoutsForDate.Count;
				view.RemoveElements(surplus);
				if (view.name == CALENDAR_VIEW)
				{
					_normalBottom._uiElements.RemoveRange(_normalBottom._uiElements.Count - surplus, surplus);
				}
			}
		}
		// With no workouts the view shows its empty item with the new-workout text. Otherwise that
		// default item text becomes the add-more prompt.
		if (view._listItems.Count == 0)
		{
			view.ActivateEmptyItem();
			view._defaultListItemText.text = EMPTY_ITEM_TEXT;
			return;
		}
		view._defaultListItemText.text = DEFAULT_ITEM_ALT_TEXT;
		// Completed workouts get the complete background and others the normal one; the icon comes
		// from the routine's category.
		for (i = 0; i < view._listItems.Count; i++)
		{
			(view._listItems[i] as WorkoutButton).SetInfo(workoutsForDate[i].ScheduledRoutineUID, workoutsForDate[i].RoutineInfo.Name, CategoryIconUtility.Instance.GetIcon(workoutsForDate[i].RoutineInfo.Category), (!workoutsForDate[i].Completed) ? _workoutBG : _completeWorkoutBG);
		}
	}

	/// <summary>
	/// Compares month starts, so day and time are ignored. Stepping back is refused when the
	/// previous month begins before the month holding today.
	/// </summary>
	private bool OutsidePastBounds()
	{
		return CalculateStartOfMonth(_currentDisplayDate.AddMonths(-1)) < CalculateStartOfMonth(currentDate);
	}

	private bool OutsideFutureBounds()
	{
		return _currentDisplayDate.AddMonths(1) > currentDate.AddYears(1);
	}

	/// <summary>
	/// A cell selection loads a day list only in normal flow; in the picker it leaves the list
	/// alone.
	/// </summary>
	private void DaySelected(DateTime date)
	{
		if (_uiFlow == UIFlow.CALENDAR)
		{
			LoadDay(date, _calendarView);
		}
	}

	/// <summary>
	/// Subscribes to cell selection only in normal flow, shows the bottom bar for the current flow,
	/// then redraws from today's month.
	/// </summary>
	private void CalendarViewActivated()
	{
		if (_uiFlow == UIFlow.CALENDAR)
		{
			CalendarButton.selected += DaySelected;
		}
		if (_uiFlow == UIFlow.DATE_PICKER)
		{
			_normalBottom.Deactivate();
			_datePickerBottom.Activate();
		}
		else
		{
			_datePickerBottom.Deactivate();
			_normalBottom.Activate();
		}
		LoadCurrentMonth();
	}

	/// <summary>
	/// Unsubscribes under the same flow check used when subscribing.
	/// </summary>
	private void CalendarViewDeactivated()
	{
		if (_uiFlow == UIFlow.CALENDAR)
		{
			CalendarButton.selected -= DaySelected;
		}
	}

	/// <summary>
	/// The first-plan alert appears once, and only if today has at least one workout, as counted by
	/// the LoadDay call just before.
	/// </summary>
	private void MainMenuActivated()
	{
		LoadDay(currentDate, _mainMenuView);
		if (LanlevexFitUser.CurrentUser.FirstTimePlanScheduled && _workouts > 0)
		{
			AlertView.Present(FIRST_SCHEDULED_HEADER, FIRST_SCHEDULED_BODY);
			LanlevexFitUser.CurrentUser.FirstTimePlanScheduled = false;
		}
	}

	/// <summary>
	/// Removes the first item with the given UUID from each list. The calendar item is also dropped
	/// from the bottom bar's element list so the two stay matched.
	/// </summary>
	private void Delete(string uuid)
	{
		for (int i = 0; i < _mainMenuView._listItems.Count; i++)
		{
			if ((_mainMenuView._listItems[i] as WorkoutButton).UUID == uuid)
			{
				_mainMenuView.RemoveElement(i);
				break;
			}
		}
		for (int j = 0; j < _calendarView._listItems.Count; j++)
		{
			if ((_calendarView._listItems[j] as WorkoutButton).UUID == uuid)
			{
				_normalBottom._uiElements.Remove(_calendarView._listItems[j]);
				_calendarView.RemoveElement(j);
				break;
			}
		}
	}

	private void LanguageChanged()
	{
		_workoutHeader.text = WORKOUTS_HEADER;
		_emptyItemText.text = EMPTY_ITEM_TEXT;
		_scheduleButtonText.text = SCHEDULE;
		_scheduleInfoText.text = SCHEDULE_INFO;
	}
}
