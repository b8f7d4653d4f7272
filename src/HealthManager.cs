/*
 * Keeps one stored row per day for steps and one for calories in the SimpleSQL HealthItem table,
 * and feeds step and calorie statistics to StatisticsView. Start loads every stored row and builds
 * daily, weekly, monthly and lifetime totals from them. A timer registered in Awake asks the
 * Android step manager for counts every UPDATE_MINUTES once home has been reached, and DailySteps
 * handles each count it receives. It either opens new rows for a new day or updates today's rows,
 * grants XP for new steps, refreshes the view and posts the record to the step services. The first
 * instance registers these callbacks and any later copy destroys itself; _stepsItem and
 * _caloriesItem are the live rows shared by all of these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using dranevel;
using dranevel.Localization;
using SimpleSQL;

public class HealthManager : MonoBehaviour
{
    /// <summary>
    /// Index into DailyData whose matched rows become the live items and whose values become each
    /// set's TotalAmount.
    /// </summary>
    private const int          LAST_ITEM       = 6;
    /// <summary>
    /// Gives 100 XP per 1,000 steps: 2,340 steps is 2.34 units, so 234 XP; 4 steps is 0.4, which
    /// rounds to 0, so no reward is given.
    /// </summary>
    private const int          XP_PER_STEP_UNIT = 100;
    private const int          STEPS_PER_UNIT = 1000;

    /// <summary>
    /// Template passed to InsertValuesIntoString with the day's full step count, in both branches
    /// of DailySteps.
    /// </summary>
    [LocalizationKey("StepsRewardText")]
    private string             STEPS_GOAL      = "You've walked a total of {x} steps today.";

    [LocalizationKey("StepsClarifier")]
    private string             STEPS_CLARIFIER = "steps";

    [LocalizationKey("CaloriesClarifier")]
    private string             CALORIES_CLARIFIER = "calories";

    private const int          UPDATE_MINUTES  = 10;

    public SimpleSQLManager    _database;

    /// <summary>
    /// Live rows for the current day; same-day counts change them in place and write them back by
    /// UID, while a new day replaces them with fresh rows.
    /// </summary>
    private HealthItem   _stepsItem;
    private HealthItem   _caloriesItem;
    private StatisticsSet      _stepsSet;
    private StatisticsSet      _caloriesSet;
    private DateTime    _lastUpdate;
    /// <summary>
    /// Set through StopReportingSteps; while true, rewards go straight to the user without showing
    /// GoalCompleteView.
    /// </summary>
    private bool                _skipStepReport = false;
    
    #region Start & Destroy
    private static HealthManager instance = null;
    /// <summary>
    /// Keeps a single instance: only the first registers the timer and the step event, and any
    /// later copy destroys its GameObject.
    /// </summary>
    private void Awake()
    {   
        if (instance == null)
        {
            instance = this;
            AppStateWatcher.Instance.RegisterTimeChange(UpdateDailySteps, UPDATE_MINUTES);
            AndroidStepManager.dailySteps += DailySteps;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The table must exist before GenerateInitialStatistics queries it, and SetStepItem runs
        // last so the step manager receives the item chosen there.
        _database.CreateTable<HealthItem>();

        GenerateInitialStatistics();

        AndroidStepManager.SetStepItem(_stepsItem);
    }

    private void OnDestroy()
    {
        AppStateWatcher.Instance.UnregisterTimeChange(UpdateDailySteps, UPDATE_MINUTES);
        AndroidStepManager.dailySteps -= DailySteps;
    }
    #endregion

    #region Data Handling
    private void GenerateInitialStatistics()
    {
        _stepsSet    = new StatisticsSet();
        _caloriesSet = new StatisticsSet();

        _stepsItem            = new HealthItem();
        _stepsItem.UnitType   = HealthUnit.STEPS;

        _caloriesItem            = new HealthItem();
        _caloriesItem.UnitType   = HealthUnit.CALORIES;

        int i = 0, j = 0, stepTotal = 0, calorieTotal = 0;
        List<HealthItem> stepsInRange;
        // All rows of each unit are read once, and the loops below filter them in memory.
        List<HealthItem> steps        = new List<HealthItem>(_database.Table<HealthItem>().Where(s => s.UnitType == HealthUnit.STEPS));
        List<HealthItem> caloriesInRange = new List<HealthItem>();
        List<HealthItem> calories     = new List<HealthItem>(_database.Table<HealthItem>().Where(c => c.UnitType == HealthUnit.CALORIES));
        DateTime currentDate          = new DateTime();
        DateTime endBound             = new DateTime();

        // For each day slot, the first row whose date equals the slot's date wins (break), so any
        // further row on the same day is left out of the daily value; the int cast drops any
        // fraction.
        for (i = 0 ; i < _stepsSet.DailyData.Length ; i++)
        {
            currentDate = _stepsSet.DailyData[i].Date;

            _stepsSet.DailyData[i].Clarifier = STEPS_CLARIFIER;
            _caloriesSet.DailyData[i].Clarifier = CALORIES_CLARIFIER;

            for (j = 0 ; j < steps.Count ; j++)
            {
                if (steps[j].Date.Date == currentDate)
                {
                    _stepsSet.DailyData[i].Value = (int)steps[j].Value;

                    // A row matched at LAST_ITEM becomes the live item; if none matches, the empty
                    // items created above stay live.
                    if (i == LAST_ITEM)
                    {
                        _stepsItem = steps[j];
                    }

                    break;
                }
            }

            for (j = 0 ; j < calories.Count ; j++)
            {
                if (calories[j].Date.Date == currentDate)
                {
                    _caloriesSet.DailyData[i].Value = (int)calories[j].Value;

                    if (i == LAST_ITEM)
                    {
                        _caloriesItem = calories[j];
                    }
                    break;
                }
            }
        }

        // Each week sums every row dated from the slot's date through EndOfWeek() inclusive,
        // comparing date parts only so that the time of day cannot exclude a row.
        for (i = 0 ; i < _stepsSet.WeeklyData.Length ; i++)
        {
            currentDate     = _stepsSet.WeeklyData[i].Date;
            endBound        = currentDate.EndOfWeek();

            stepsInRange = new List<HealthItem>(
                steps.Where(s => s.Date.Date >= currentDate && s.Date.Date <= endBound)
            );

            caloriesInRange = new List<HealthItem>(
                calories.Where(c => c.Date.Date >= currentDate && c.Date.Date <= endBound)
            );

            calorieTotal = stepTotal = 0;
            for (j = 0 ; j < stepsInRange.Count ; j++)
            {
                    stepTotal += (int)stepsInRange[j].Value;
            }

            for (j = 0 ; j < caloriesInRange.Count ; j++)
            {
                    calorieTotal += (int)caloriesInRange[j].Value;
            }

            _stepsSet.WeeklyData[i].Clarifier = STEPS_CLARIFIER;
            _stepsSet.WeeklyData[i].Value     = stepTotal;

            _caloriesSet.WeeklyData[i].Clarifier = CALORIES_CLARIFIER;
            _caloriesSet.WeeklyData[i].Value     = calorieTotal;
        }

        // Months use the same inclusive range, ending at EndOfMonth().
        for (i = 0 ; i < _stepsSet.MonthlyData.Length ; i++)
        {
            currentDate     = _stepsSet.MonthlyData[i].Date;
            endBound        = currentDate.EndOfMonth();

            stepsInRange = new List<HealthItem>(
                steps.Where(s => s.Date.Date >= currentDate && s.Date.Date <= endBound)
            );

            caloriesInRange = new List<HealthItem>(
                calories.Where(c => c.Date.Date >= currentDate && c.Date.Date <= endBound)
            );

            calorieTotal = stepTotal = 0;
            for (j = 0 ; j < stepsInRange.Count ; j++)
            {
                stepTotal += (int)stepsInRange[j].Value;
            }

            for (j = 0 ; j < caloriesInRange.Count ; j++)
            {
                calorieTotal += (int)caloriesInRange[j].Value;
            }

            _stepsSet.MonthlyData[i].Clarifier = STEPS_CLARIFIER;
            _stepsSet.MonthlyData[i].Value     = stepTotal;

            _caloriesSet.MonthlyData[i].Clarifier = CALORIES_CLARIFIER;
            _caloriesSet.MonthlyData[i].Value     = calorieTotal;
        }

        calorieTotal = stepTotal = 0;
        // Every stored row is added onto the new sets' LifeTimeTotal, including repeated rows for
        // the same day.
        for (i = 0 ; i < steps.Count ; i++)
        {
             _stepsSet.LifeTimeTotal += (int)steps[i].Value;
        }

        for (i = 0 ; i < calories.Count ; i++)
        {
             _caloriesSet.LifeTimeTotal += (int)calories[i].Value;
        }

        // The headline amount is the value of the day at LAST_ITEM.
        _stepsSet.TotalAmount    = _stepsSet.DailyData[LAST_ITEM].Value;
        _caloriesSet.TotalAmount = _caloriesSet.DailyData[LAST_ITEM].Value;

        StatisticsView.Instance.UpdateSet(_stepsSet,    StatisticsView.SetIndex.STEPS);
        StatisticsView.Instance.UpdateSet(_caloriesSet, StatisticsView.SetIndex.CALORIES);
    }

    /// <summary>
    /// Writes only Value and looks the row up by UID, so it relies on the row having been inserted
    /// or loaded earlier; an UPDATE that matches no UID changes nothing.
    /// </summary>
    private void UpdateStepItem()
    {
        string query = "UPDATE HealthItem SET Value = ? WHERE UID = ?";
        _database.Execute(query, _stepsItem.Value, _stepsItem.UID);
    }

    private void UpdateCalorieItem()
    {
        string query = "UPDATE HealthItem SET Value = ? WHERE UID = ?";
        _database.Execute(query, _caloriesItem.Value, _caloriesItem.UID);
    }
    #endregion

    #region Actions
    /// <summary>
    /// Static switches that act on the singleton instance set in Awake.
    /// </summary>
    public static void StopReportingSteps()
    {
        instance._skipStepReport = true;
    }

    public static void ContinueReportingSteps()
    {
        instance._skipStepReport = false;
    }

    /// <summary>
    /// Timer callback; counts are requested only after MainViewController reports that home has
    /// been hit.
    /// </summary>
    private void UpdateDailySteps()
    {
        if (MainViewController.HasHitHome())
        {
            AndroidStepManager.GetDailySteps();
        }
    }

    /// <summary>
    /// Handles each count from the dailySteps event subscribed in Awake, branching on whether the
    /// live step row is dated today.
    /// </summary>
    private void DailySteps(int steps)
    {
        if (DateTime.Now.Date != _stepsItem.Date.Date)
        {
            // Saves the previous day's final values before the references are replaced.
            UpdateStepItem();

            UpdateCalorieItem();

            _stepsItem = new HealthItem()
            {
                UID         = Guid.NewGuid().ToString(),
                Date        = DateTime.Now.Date,
                Value       = steps,
                UnitType    = HealthUnit.STEPS
            };
            AndroidStepManager.SetStepItem(_stepsItem);

            _stepsSet.LifeTimeTotal += steps;

            // Both new rows are inserted in one transaction below.
            string query = "INSERT INTO HealthItem (UID, Value, UnitType, Date) VALUES (?, ?, ?, ?)";

            _caloriesItem = new HealthItem()
            {
                UID         = Guid.NewGuid().ToString(),
                Date        = _stepsItem.Date,
                Value       = Helper.CaloriesBurnedForSteps(steps),
                UnitType    = HealthUnit.CALORIES
            };

            // Lifetime totals and the view use the rounded calories, while the stored row keeps
            // the value returned by CaloriesBurnedForSteps.
            int cal = Mathf.RoundToInt((float)_caloriesItem.Value);
            _caloriesSet.LifeTimeTotal += cal;

            // Insert Values
            _database.BeginTransaction();
            _database.Execute(query, _stepsItem.UID, steps, _stepsItem.UnitType, _stepsItem.Date);
            _database.Execute(query, _caloriesItem.UID, _caloriesItem.Value, _caloriesItem.UnitType, _caloriesItem.Date);
            _database.Commit();


            // On the first report of a day, the reward is based on the whole count.
            int stepRewards = Mathf.RoundToInt((float)steps / STEPS_PER_UNIT * XP_PER_STEP_UNIT);

            if (stepRewards > 0)
            {
                if (_skipStepReport)
                {
                    LanlevexFitUser.CurrentUser.GoalComplete(stepRewards);
                }
                else
                {
                    GoalCompleteView.Display(Helper.InsertValuesIntoString(STEPS_GOAL, steps), stepRewards);
                }
            }

            // The sets receive the full count because the day is new.
            _stepsSet.Update(steps);
            _stepsSet.TotalAmount = steps;
            _caloriesSet.Update(cal);
            _caloriesSet.TotalAmount = cal;

            // Passes false after inserting a new row and true after updating the existing one.
            WalgreensAPI.Instance.PostStepRecord(_stepsItem, false);
            GoogleFitAPI.Instance.PostStepCount(_stepsItem, false);
        }
        else
        {

            // Within the same day only the change since the last report counts: going from 3,000
            // to 4,500 gives a diff of 1,500, adds 1,500 to LifeTimeTotal and grants 150 XP, while
            // the message still shows 4,500. A lower count gives a negative diff, which lowers the
            // lifetime total and grants no reward because stepRewards is not above 0.
            int diff = steps - (int)_stepsItem.Value;

            if (diff == 0)
            {
                // An unchanged count skips the writes, the rewards and the view refresh.
                return;
            }

            _stepsSet.LifeTimeTotal += diff;

            _stepsItem.Value                  = steps;
            UpdateStepItem();

            // The stored calorie value is recomputed from the full count, but LifeTimeTotal only
            // gains the calories for the diff.
            _caloriesItem.Value               = Helper.CaloriesBurnedForSteps(steps);
            UpdateCalorieItem();

            int cal = Mathf.RoundToInt((float)Helper.CaloriesBurnedForSteps(diff));
            _caloriesSet.LifeTimeTotal += cal;

            int stepRewards = Mathf.RoundToInt((float)diff / STEPS_PER_UNIT * XP_PER_STEP_UNIT);

            if (stepRewards > 0)
            {
                if (_skipStepReport)
                {
                    LanlevexFitUser.CurrentUser.GoalComplete(stepRewards);
                }
                else
                {
                    GoalCompleteView.Display(Helper.InsertValuesIntoString(STEPS_GOAL, steps), stepRewards);
                }
            }

            _stepsSet.Update(diff);
            _stepsSet.TotalAmount = steps;
            _caloriesSet.Update(cal);
            _caloriesSet.TotalAmount = Mathf.RoundToInt((float)_caloriesItem.Value);

            WalgreensAPI.Instance.PostStepRecord(_stepsItem, true);
            GoogleFitAPI.Instance.PostStepCount(_stepsItem, true);
        }

        // Both branches end by pushing the updated sets to the view.
        StatisticsView.Instance.UpdateSet(_stepsSet,    StatisticsView.SetIndex.STEPS);
        StatisticsView.Instance.UpdateSet(_caloriesSet, StatisticsView.SetIndex.CALORIES);
    }
    #endregion
}
