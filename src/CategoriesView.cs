/*
 * Holds a view's five category labels and rewrites them from localization-keyed string fields when
 * the language changes. Each string field starts with the default text it carries.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.UI;

public class CategoriesView : UIView {

    public Text _absText;
    public Text _bodyWeightText;
    public Text _cardioText;
    public Text _gymText;
    public Text _sports;

    [LocalizationKey("Abs")]
    string ABS_TEXT = "Abs";
    [LocalizationKey("BodyWeight")]
    string BODY_TEXT = "Body Weight";
    [LocalizationKey("Cardio")]
    string CARDIO_TEXT = "Cardio";
    [LocalizationKey("Gym")]
    string GYM_TEXT = "Gym";
    /// <summary>
    /// This field is keyed "Sports" but defaults to "Classic", and that text is what goes onto the
    /// _sports label.
    /// </summary>
    [LocalizationKey("Sports")]
    string SPORTS_TEXT = "Classic";

    void LanguageChanged() 
    {
        _absText.text = ABS_TEXT;
        _bodyWeightText.text = BODY_TEXT;
        _cardioText.text = CARDIO_TEXT;
        _gymText.text = GYM_TEXT;
        _sports.text = SPORTS_TEXT;
    }
}
