/*
 * A list view for a custom routine's summary that localizes only its fixed texts. When the
 * language changes it rewrites the exercises header, the name and description placeholders, and
 * the length field's label from keyed strings.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.UI;

public class CustomRoutineSummaryView : UIListView 
{
    public Text _exercisesHeader;
    public UIInputField _nameField;
    public UIInputField _lengthField;
    public UIInputField _descriptionField;

    [LocalizationKey("NamePlacholder")]
    string NAME_PLACEHOLDER = "Enter Name";
    [LocalizationKey("LengthLabel")]
    string LENGTH_LABEL = "Number of Weeks:";
    [LocalizationKey("DescriptionPlaceholder")]
    string DESCRIPTION_PLACEHOLDER = "Enter Description";
    [LocalizationKey("ExercisesHeader")]
    string EXERCISES_HEADER = "EXERCISES";

    void LanguageChanged()
    {
        _nameField.PlaceholderText = NAME_PLACEHOLDER;
        _lengthField._label.text = LENGTH_LABEL;
        _descriptionField.PlaceholderText = DESCRIPTION_PLACEHOLDER;
        _exercisesHeader.text = EXERCISES_HEADER;
    }
}
