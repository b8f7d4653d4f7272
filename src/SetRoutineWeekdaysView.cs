/*
 * A view for picking a routine's workout days. It has a header and one label per weekday, from
 * Sunday to Saturday. Each label is paired with a LocalizationKey string whose initializer is a
 * three-letter default, and LanguageChanged assigns all eight labels.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;
using dranevel.Localization;

public class SetRoutineWeekdaysView : UIView
{
	public Text _header;
	public Text _sundayText;
	public Text _mondayText;
	public Text _tuesdayText;
	public Text _wednesdayText;
	public Text _thursdayText;
	public Text _fridayText;
	public Text _saturdayText;

// ---- Strings ----

	[LocalizationKey ("Header")]
	private string HEADER_TEXT = "SET WORKOUT DAYS";

	[LocalizationKey ("Sunday")]
	private string SUNDAY_TEXT = "SUN";

	[LocalizationKey ("Monday")]
	private string MONDAY_TEXT = "MON";
	
	[LocalizationKey ("Tuesday")]
	private string TUESDAY_TEXT = "TUE";
	
	[LocalizationKey ("Wednesday")]
	private string WEDNESDAY_TEXT = "WED";
	
	[LocalizationKey ("Thursday")]
	private string THURSDAY_TEXT = "THU";
	
	[LocalizationKey ("Friday")]
	private string FRIDAY_TEXT = "FRI";
	
	[LocalizationKey ("Saturday")]
	private string SATURDAY_TEXT = "SAT";

	/// <summary>
	/// Each label takes the current value of its string field. The method is private and is not
	/// called within this class.
	/// </summary>
	private void LanguageChanged()
	{
		_header.text = HEADER_TEXT;
		_sundayText.text = SUNDAY_TEXT;
		_mondayText.text = MONDAY_TEXT;
		_tuesdayText.text = TUESDAY_TEXT;
		_wednesdayText.text = WEDNESDAY_TEXT;
		_thursdayText.text = THURSDAY_TEXT;
		_fridayText.text = FRIDAY_TEXT;
		_saturdayText.text = SATURDAY_TEXT;
	}
}
