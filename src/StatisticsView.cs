/*
 * Statistics screen: the user's age, height and weight fields, a completion-rate wheel, stat
 * components indexed by SetIndex, and a bar graph and list showing one component's seven-bucket
 * history at the chosen interval. UpdateSet stores a StatisticsSet in the matching component.
 * LoadDailyData(int) picks which component the graph reads, and the Load methods switch between
 * that set's daily, weekly and monthly arrays. While code writes the input fields, a flag stops
 * the changed handlers from pushing the same values back to the user. On resume after the date has
 * changed, it raises refreshStatistics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.Events;


public class StatisticsView : UIView
{
    public enum GraphState 
    {
        DAILY,
        WEEKLY,
        MONTHLY
    }


    /// <summary>
    /// The order matches _statsComponents and the headers chosen in LoadDailyData(int): 0 steps, 1
    /// calories, 2 exercises, 3 workouts.
    /// </summary>
    public enum SetIndex
    {
        STEPS,
        CALORIES,
        EXERCISES,
        ROUTINES,
    }



    private const char COLOR_DELIMETER = '#';
    private const int DEFAULT_HEIGHT = 5;


    /// <summary>
    /// Initial values are the English texts; each field is tagged with its localization key.
    /// </summary>
    [LocalizationKey("AgeLabel")]
    private string AGE_LABEL = "Age";
    [LocalizationKey("WeightLabel")]
    private string WEIGHT_LABEL = "Weight";
    [LocalizationKey("HeightLabel")]
    private string HEIGHT_LABEL = "Height";

    [LocalizationKey("CompletionRateLabel")]
    private string COMPLETION_RATE_LABEL = "Exercise Success Rate";

    [LocalizationKey("LifetimeTotalLabel")]
    private string LIFETIME_TOTAL_LABEL = "LIFETIME TOTAL";

    [LocalizationKey("StepsHeader")]
    private string STEPS_HEADER = "TODAY'S STEPS";
    [LocalizationKey("CaloriesHeader")]
    private string CALORIES_HEADER = "TODAY'S CALS";
    [LocalizationKey("ExercisesHeader")]
    private string EXERCISES_HEADER = "COMPLETED\nEXERCISES";
    [LocalizationKey("RoutineHeader")]
    private string ROUTINE_HEADER = "COMPLETED\nWORKOUTS";

    [LocalizationKey("HistoryText")]
    private string HISTORY_TEXT = "HISTORY";
    [LocalizationKey("DailyText")]
    private string DAILY_TEXT = "DAILY";
    [LocalizationKey("WeeklyText")]
    private string WEEKLY_TEXT = "WEEKLY";
    [LocalizationKey("MonthlyText")]
    private string MONTHLY_TEXT = "MONTHLY";

    [LocalizationKey("StepsHistoryHeader")]
    private string STEPS_HISTORY_HEADER = "Steps History";
    [LocalizationKey("CaloriesHistoryHeader")]
    private string CALORIES_HISTORY_HEADER = "Calories History";
    [LocalizationKey("ExerciseHistoryHeader")]
    private string EXERCISE_HISTORY_HEADER = "Exercise History";
    [LocalizationKey("WorkoutHistoryHeader")]
    private string WORKOUT_HISTORY_HEADER = "Workout History";


    public InputField _ageField;
    public InputField _feetField;
    public InputField _inchesField;
    public InputField _weightField;

    public Text _completionRateText;
    public Text _completionRateLabel;
    public Text _lifeTimeTotalText;
    public Text _lifetimeTotalLabel;
    public Text _usernameText;

    public Text _stepsHeader;
    public Text _caloriesHeader;
    public Text _exercisesHeader;
    public Text _routinesHeader;

    public Text _historyHeader;

    public UIButton _dailyToggle;
    public UIButton _weeklyToggle;
    public UIButton _monthlyToggle;

    public BarGraph _barGraph;
    public PercentWheel _percentWheel;

    public StatsComponent[] _statsComponents;
    public StatisticsDataElement[] _dataElements;

    /// <summary>
    /// True only while UpdateAge, UpdateWeight or UpdateHeight writes a field, so the Changed
    /// handlers ignore those writes.
    /// </summary>
    private bool _eventTextUpdate;

    public static event Action refreshStatistics;

    public static StatisticsView Instance = null;

    /// <summary>
    /// Index into _statsComponents of the set the graph shows; only LoadDailyData(int) changes it.
    /// </summary>
    private int _dataIndex;

    /// <summary>
    /// Defaults to DAILY, the first enum value.
    /// </summary>
    private GraphState _graphState;

    /// <summary>
    /// Midnight of the day the last set arrived through UpdateSet or a refresh was raised; checked
    /// on resume.
    /// </summary>
    private DateTime _lastUpdatedDate;

    private void OnApplicationPause(bool pause)
    {
        // Acts only on resume (pause false) after init, and raises at most one refresh per change
        // of calendar day.
        if (!pause && refreshStatistics != null && _init)
        {
            if (System.DateTime.Now.Date != _lastUpdatedDate)
            {
                refreshStatistics();
                _lastUpdatedDate = System.DateTime.Now.Date;
            } 
        }
    }

    protected override void OnInit(bool inCurrentViewController)
    {
        base.OnInit(inCurrentViewController);

        // The first view to initialize becomes Instance; CleanUp clears it no matter which view
        // calls it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    protected override void CleanUp()
    {
        base.CleanUp();

        Instance = null;
    }



    protected override void Activation()
    {
        base.Activation();

        GoogleFitAPI.Instance.GetStats();

        _usernameText.text = LanlevexFitUser.CurrentUser.Username;

        // Native plugin dependencies
        AndroidStepManager.GetDailySteps();
    }

    public void LoadDailyData(int index)
    {
        _dataIndex = index;

        StatisticsSet set = GetSetForIndex(_dataIndex);
        // Always redraws, even on the daily view, because the index may have changed; the
        // parameterless Load methods skip the redraw when the interval is unchanged.
        SetupDailyData(GetSetForIndex(_dataIndex));
        _graphState = GraphState.DAILY;

        // LifeTimeTotal is written only here, so switching interval keeps the value from the last
        // index load.
        _lifeTimeTotalText.text = set.LifeTimeTotal.ToString();

        // The active interval's toggle gets its highlighted colour and the other two their normal
        // colour.
        _dailyToggle._button.image.color = _dailyToggle._button.colors.highlightedColor;
        _weeklyToggle._button.image.color = _weeklyToggle._button.colors.normalColor;
        _monthlyToggle._button.image.color = _monthlyToggle._button.colors.normalColor;

        // Indexes follow SetIndex; an index outside 0 to 3 leaves the previous header in place.
        if( _dataIndex == 0 ) { _historyHeader.text = STEPS_HISTORY_HEADER; }
        if( _dataIndex == 1 ) { _historyHeader.text = CALORIES_HISTORY_HEADER; }
        if( _dataIndex == 2 ) { _historyHeader.text = EXERCISE_HISTORY_HEADER; }
        if( _dataIndex == 3 ) { _historyHeader.text = WORKOUT_HISTORY_HEADER; }
    }

    public void LoadDailyData()
    {
        // Because _graphState starts as DAILY, this does nothing until weekly or monthly has been
        // shown; the first daily draw goes through LoadDailyData(int).
        if (_graphState == GraphState.DAILY)
        {
            return;
        }

        SetupDailyData(GetSetForIndex(_dataIndex));
        _graphState = GraphState.DAILY;

        _dailyToggle._button.image.color = _dailyToggle._button.colors.highlightedColor;
        _weeklyToggle._button.image.color = _weeklyToggle._button.colors.normalColor;
        _monthlyToggle._button.image.color = _monthlyToggle._button.colors.normalColor;
    }

    public void LoadWeeklyData()
    {
        if (_graphState == GraphState.WEEKLY)
        {
            return;
        }

        SetupWeeklyData(GetSetForIndex(_dataIndex));
        _graphState = GraphState.WEEKLY;

        _dailyToggle._button.image.color = _dailyToggle._button.colors.normalColor;
        _weeklyToggle._button.image.color = _weeklyToggle._button.colors.highlightedColor;
        _monthlyToggle._button.image.color = _monthlyToggle._button.colors.normalColor;
    }


    public void LoadMonthlyData()
    {
        if (_graphState == GraphState.MONTHLY)
        {
            return;
        }

        SetupMonthlyData(GetSetForIndex(_dataIndex));
        _graphState = GraphState.MONTHLY;

        _dailyToggle._button.image.color = _dailyToggle._button.colors.normalColor;
        _weeklyToggle._button.image.color = _weeklyToggle._button.colors.normalColor;
        _monthlyToggle._button.image.color = _monthlyToggle._button.colors.highlightedColor;
    }

    public void FeetChanged(string feet)
    {
        if (_eventTextUpdate)       // do not enter an infinite loop
        {
            return;
        }
        
        // Empty text is ignored, so clearing a field does not call UpdateFeet.
        if (string.IsNullOrEmpty(feet))
        {
            return;
        }

        LanlevexFitUser.CurrentUser.UpdateFeet(feet);
    }


    public void InchesChanged(string inches)
    {
        if (_eventTextUpdate)       // do not enter an infinite loop
        {
            return;
        }

        if (string.IsNullOrEmpty(inches))
        {
            return;
        }

        LanlevexFitUser.CurrentUser.UpdateInches(inches);
    }


    public void WeightChanged(string weight)
    {
        if (_eventTextUpdate)       // do not enter an infinite loop
        {
            return;
        }

        if (string.IsNullOrEmpty(weight))
        {
            return;
        }

        LanlevexFitUser.CurrentUser.UpdateWeight(weight);
    }


    public void AgeChanged(string age)
    {
        if (_eventTextUpdate)       // do not enter an infinite loop
        {
            return;
        }

        if (string.IsNullOrEmpty(age))
        {
            return;
        }

        LanlevexFitUser.CurrentUser.UpdateAge(age);
    }


    public void UpdateSet(StatisticsSet set, SetIndex index)
    {
        _statsComponents[(int)index].SetData(set);
        // Any set update marks today as handled, so a resume on the same day raises no refresh.
        _lastUpdatedDate = System.DateTime.Now.Date;
    }


    public void UpdateAge(string age)
    {
        _eventTextUpdate = true;

        _ageField.text = age;

        _eventTextUpdate = false;
    }


    public void UpdateWeight(string weight)
    {
        _eventTextUpdate = true;

        _weightField.text = weight;

        _eventTextUpdate = false;
    }


    public void UpdateHeight(Height height)
    {
        _eventTextUpdate = true;

        if (height.Invalid)
        {
            _inchesField.text = _feetField.text = "N/A";
        }

        else 
        {
            _feetField.text = height.Feet.ToString();
            _inchesField.text = height.Inches.ToString();
        }
        
        _eventTextUpdate = false;
    }


    public void UpdateCompletionRate(float rate)
    {
        // rate is a 0 to 1 fraction: 0.82 gives "82%", and the same value fills the wheel.
        _completionRateText.text = Mathf.RoundToInt(rate * 100).ToString() + "%";
        _percentWheel.SetFill(rate);
    }

    private StatisticsSet GetSetForIndex(int index)
    {
        // An index past the end returns null.
        if (index < _statsComponents.Length)
        {
            return _statsComponents[index].InformationSet;
        }

        return null;
    }


    private void SetupDailyData(StatisticsSet set)
    {
        // Each interval runs the same three steps on its own seven-bucket array: bar fills, axis
        // labels, then list rows.
        _barGraph.SetValues(CalculateFills(ref set.DailyData));
        _barGraph.SetLabels(GetLabels(ref set.DailyData));

        SetListElements(ref set.DailyData);
    }


    private void SetupWeeklyData(StatisticsSet set)
    {
        _barGraph.SetValues(CalculateFills(ref set.WeeklyData));
        _barGraph.SetLabels(GetLabels(ref set.WeeklyData));

        SetListElements(ref set.WeeklyData);
    }


    private void SetupMonthlyData(StatisticsSet set)
    {
        _barGraph.SetValues(CalculateFills(ref set.MonthlyData));
        _barGraph.SetLabels(GetLabels(ref set.MonthlyData));

        SetListElements(ref set.MonthlyData);
    }


    /// <summary>
    /// Scales every value against the largest, so values 2, 4 and 8 give fills 0.25, 0.5 and 1.
    /// Because max is a float, 3 / 8 gives 0.375, not 0. When no value is above zero, every fill is
    /// 0 and no division happens.
    /// </summary>
    private float[] CalculateFills(ref StatisticsData[] data)
    {
        float[] fills = new float[data.Length];
        float max = 0;

        for (int i = 0; i < data.Length; ++i)
        {
            if (data[i].Value > max)
            {
                max = data[i].Value;
            }
        }

        for (int i = 0; i < data.Length; ++i)
        {
            if (max > 0)
            {
                fills[i] = data[i].Value / max;
            }

            else 
            {
                fills[i] = 0;
            }
        }

        return fills;
    }


    private string[] GetLabels(ref StatisticsData[] data)
    {
        string[] labels = new string[data.Length];

        for (int i = labels.Length - 1; i >= 0; --i)
        {
            labels[i] = data[i].GraphLabel();
        }
        
        return labels;
    }


    /// <summary>
    /// Fills one row per data element from the bucket in the same slot, so data needs at least as
    /// many entries as _dataElements. Each row gets the bucket's DateString, plus its clarifier and
    /// its value followed by a space.
    /// </summary>
    private void SetListElements(ref StatisticsData[] data)
    {
        for (int i = 0; i < _dataElements.Length; ++i)
        {
            _dataElements[i].SetData(data[i].DateString(), Helper.ColorFormattedString(data[i].Clarifier, data[i].Value.ToString() + " ", false));
        }
    }

    /// <summary>
    /// Reapplies the localized strings to the headers, labels and toggles, and to every component's
    /// history button.
    /// </summary>
    private void LanguageChanged()
    {
        _completionRateLabel.text = COMPLETION_RATE_LABEL;
        _lifetimeTotalLabel.text = LIFETIME_TOTAL_LABEL;
        _stepsHeader.text = STEPS_HEADER;
        _caloriesHeader.text = CALORIES_HEADER;
        _exercisesHeader.text = EXERCISES_HEADER;
        _routinesHeader.text = ROUTINE_HEADER;
        _dailyToggle.Text = DAILY_TEXT;
        _weeklyToggle.Text = WEEKLY_TEXT;
        _monthlyToggle.Text = MONTHLY_TEXT;

        for (int i = 0; i < _statsComponents.Length; i++)
        {
            _statsComponents[i]._buttonText.text = HISTORY_TEXT;
        }
    }
}
