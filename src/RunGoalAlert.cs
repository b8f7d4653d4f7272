/*
 * A two-step goal picker for a run. The alert opens with the distance and time buttons. Choosing
 * one records the goal type and swaps the buttons for a value field, a unit label and a confirm
 * button. Confirm parses the value and raises setGoal; the toggle raises hideAlert with its state.
 * A single RunGoal created in Init is reused across every opening.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.UI;
public class RunGoalAlert : UIAlert {

    public static RunGoalAlert Instance = null;

    public static event System.Action<RunGoal> setGoal;
    public static event System.Action<bool> hideAlert;
    public UIButton _distanceButton;
    public UIButton _paceButton;
    public UIButton _timeButton;
    public UIButton _confirmButton;
    public UIText _valueClarifier;
    public UIInputField _valueField;
    public Text _headerText;
    public Text _toggleText;

    [LocalizationKey("Header")]
    string HEADER_TEXT = "Choose Your Goal";
    [LocalizationKey("DistanceButton")]
    string DISTANCE_BUTTON_TEXT = "DISTANCE";
    [LocalizationKey("TimeButton")]
    string TIME_BUTTON_TEXT = "TIME";
    [LocalizationKey("InputLabel")]
    string VALUE_LABEL_TEXT = "Enter your target value:";
    [LocalizationKey("InputPlaceholder")]
    string VALUE_PLACEHOLDER_TEXT = "Enter text...";
    [LocalizationKey("DistanceClarifier")]
    string DISTANCE_CLARIFIER_TEXT = "miles";
    [LocalizationKey("TimeClarifier")]
    string TIME_CLARIFIER_TEXT = "minutes";
    [LocalizationKey("Confirm")]
    string CONFIRM_TEXT = "CONFIRM";
    [LocalizationKey("ToggleLabel")]
    string TOGGLE_TEXT = "Don't show again";

    /// <summary>
    /// Every setGoal listener receives this same object, so later openings change a goal that a
    /// listener kept.
    /// </summary>
    RunGoal _goal;

    protected override void Init () 
    {
        base.Init ();
        Instance = this;
        _goal = new RunGoal ();
    }

    protected override void CleanUp()
    {
        base.CleanUp();
        Instance = null;
    }

    /// <summary>
    /// Cleared before base.OnOpen so each opening starts with no goal type, the type buttons and an
    /// empty, hidden value field.
    /// </summary>
    protected override void OnOpen()
    {
        _goal.GoalType = RunGoal.Type.NONE;
        _valueField.Text = string.Empty;
        _distanceButton.Activate();
        _timeButton.Activate();
        _valueField.Deactivate();
        _confirmButton.Deactivate();
        _valueClarifier.Deactivate();
        
        base.OnOpen();
    }

    public void DistanceGoal()
    {
        // Swaps the UI first, then records which goal type was chosen.
        SwitchToAmount();
        _goal.GoalType = RunGoal.Type.DISTANCE;
        _valueClarifier.Text = DISTANCE_CLARIFIER_TEXT;
    }

    public void TimeGoal()
    {
        SwitchToAmount();
        _goal.GoalType = RunGoal.Type.TIME;
        _valueClarifier.Text = TIME_CLARIFIER_TEXT;
    }

    /// <summary>
    /// A value that is not a number keeps the alert open, so another can be entered.
    /// </summary>
    public void Confirm()
    {
        float value;
        // float.TryParse here uses the current culture, so the accepted decimal separator depends
        // on the device's settings.
        if (!float.TryParse (_valueField.Text, out value))
        {
            return;
        }

        // Closes before storing the value and notifying listeners.
        Close();
        // Example: "3.1" after DistanceGoal yields a goal of type DISTANCE with value 3.1.
        _goal.Value = value;

        if (setGoal != null)
        {
            setGoal(_goal);
        }
    }

    public void ToggleChanged(bool on)
    {
        if (hideAlert != null)
        {
            // Forwards every change with the new state. The alert itself stores nothing.
            hideAlert(on);
        }
    }

    void SwitchToAmount()
    {
        _distanceButton.Deactivate();
        _timeButton.Deactivate();
        _valueField.Activate();
        _confirmButton.Activate();
        _valueClarifier.Activate();
    }

    void LanguageChanged() 
    {
        _headerText.text = HEADER_TEXT;
        _distanceButton.Text = DISTANCE_BUTTON_TEXT;
        _timeButton.Text = TIME_BUTTON_TEXT;
        _valueField._label.text = VALUE_LABEL_TEXT;
        _valueField.PlaceholderText = VALUE_PLACEHOLDER_TEXT;
        _confirmButton.Text = CONFIRM_TEXT;
        _toggleText.text = TOGGLE_TEXT;
    }
}
