/*
 * A routine summary list view. LanguageChanged writes the localized length label and exercises
 * header into their Text fields, and the string initializers hold the default English text.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;
using dranevel.Localization;

public class RoutineSummaryView : UIListView
{
	public Text _lengthLabel;
	public Text _exercisesHeader;

	[LocalizationKey ("LengthLabel")]
	private string LENGTH_LABEL = "Length:";

	[LocalizationKey ("ExercisesHeader")]
	private string EXERCISES_HEADER = "EXERCISES";

	private void LanguageChanged()
	{
		_lengthLabel.text = LENGTH_LABEL;
		_exercisesHeader.text = EXERCISES_HEADER;
	}
}
