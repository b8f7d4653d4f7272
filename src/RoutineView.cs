/*
 * A workout screen view with two sections, single exercises and workout plans. Each of its five
 * labels has a matching LocalizationKey string, and LanguageChanged assigns all five.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;
using dranevel.Localization;

public class RoutineView : UIView 
{
	public Text _nowHeader;
	public Text _singleExerciseText;
	public Text _planHeader;
	public Text _prebuiltRoutineText;
	public Text _mangeRoutinesText;

// ---- Strings ----

	[LocalizationKey ("NowHeader")]
	private string NOW_HEADER = "SINGLE EXERCISES";

	/// <summary>
	/// The key LogExercise differs from the field name; the label this string fills is
	/// _singleExerciseText.
	/// </summary>
	[LocalizationKey ("LogExercise")]
	private string LOG_EXERCISE_TEXT = "Log a Single Exercise";

	[LocalizationKey ("PlanHeader")]
	private string PLAN_HEADER = "WORKOUT PLANS";

	[LocalizationKey ("PrebuiltText")]
	private string PREBUILT_TEXT = "Choose a Workout Plan";

	[LocalizationKey ("ManageText")]
	private string MANAGE_TEXT = "Manage My Workout Plans";

	private void LanguageChanged()
	{
		_nowHeader.text = NOW_HEADER;
		_singleExerciseText.text = LOG_EXERCISE_TEXT;
		_planHeader.text = PLAN_HEADER;
		_prebuiltRoutineText.text = PREBUILT_TEXT;
		_mangeRoutinesText.text = MANAGE_TEXT;
	}
}
