/*
 * Collects a name and a description for a user-defined exercise. On confirm it raises logActivity
 * with a new exercise item stamped with a fresh GUID. The input fields' submit callbacks fill the
 * pending item one value at a time. After every confirm the item is replaced by an empty one and
 * both fields are cleared. Instance points to the most recently initialised alert.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.UI;

public class CustomActivityAlert : UIAlert 
{
    public static CustomActivityAlert Instance = null;

    public static event System.Action<CustomExerciseItem> logActivity;

    public Text _header;
    public Text _confirmText;
    public UIInputField _nameField;
    public UIInputField _infoField;

    [LocalizationKey("Header")]
    string HEADER_TEXT = "Enter Exercise Information";
    [LocalizationKey("NameLabel")]
    string NAME_LABEL_TEXT = "Name this Activity";
    [LocalizationKey("NamePlaceholder")]
    string NAME_PLACEHOLDER_TEXT = "Enter Activity Name";
    [LocalizationKey("InfoLabel")]
    string INFO_LABEL_TEXT = "Information";
    [LocalizationKey("InfoPlaceholder")]
    string INFO_PLACEHOLDER_TEXT = "Enter What You Did";
    [LocalizationKey("Confirm")]
    string CONFIRM_TEXT = "Log Exercise";

    /// <summary>
    /// Filled by NameSumbit and InfoSubmit. It is replaced after each Confirm, so a listener keeps
    /// the exact object it was given.
    /// </summary>
    private CustomExerciseItem _activity = new CustomExerciseItem();

    protected override void Init ()
    {
        base.Init ();

        Instance = this;
    }

    public void NameSumbit(string name)
    {
        _activity.Name = name;
    }

    public void InfoSubmit(string info)
    {
        _activity.Information = info;
    }

    public void Confirm()
    {
        // The alert closes whether or not anything gets logged.
        Close();
        // Nothing is logged without a listener or with an empty name, but the entered data is
        // still discarded below.
        if (logActivity != null && !string.IsNullOrEmpty(_activity.Name))
        {
            // Each logged item gets its own newly generated GUID string.
            _activity.UID = System.Guid.NewGuid().ToString();
            logActivity(_activity);
        }
        _activity = new CustomExerciseItem();
        // Empties both fields so the next opening matches the fresh, empty item.
        _nameField.Text = _infoField.Text = string.Empty;
    }

    void LanguageChanged()
    {
        _header.text = HEADER_TEXT;
        _confirmText.text = CONFIRM_TEXT;
        _nameField._label.text = NAME_LABEL_TEXT;
        _nameField.PlaceholderText = NAME_PLACEHOLDER_TEXT;
        _infoField._label.text = INFO_LABEL_TEXT;
        _infoField.PlaceholderText = INFO_PLACEHOLDER_TEXT;
    }
}
