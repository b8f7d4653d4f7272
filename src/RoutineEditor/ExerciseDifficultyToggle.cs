using UnityEngine;

namespace RoutineEditor
{
	/// <summary>
	/// Sits on a difficulty toggle of the editor with the Exercise.Difficulty it stands for. Its Toggle's
	/// onValueChanged calls ToggleChanged; only turning on is reported, not the "off" a ToggleGroup sends.
	/// </summary>
	public class ExerciseDifficultyToggle : dranevel.UI.UIToggle
	{
		public static event System.Action<Exercise.Difficulty> selectedDifficulty;

		public Exercise.Difficulty _difficulty;

		public void ToggleChanged(bool isOn)
		{
			if(isOn && selectedDifficulty != null)
			{
				selectedDifficulty(_difficulty);
			}
		}
	}
}
