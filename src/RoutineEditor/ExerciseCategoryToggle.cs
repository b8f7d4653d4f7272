using UnityEngine;

namespace RoutineEditor
{
	/// <summary>
	/// Sits on a category toggle of the editor with the Exercise.Category it stands for. Its Toggle's
	/// onValueChanged calls ToggleChanged; only turning on is reported, not the "off" a ToggleGroup sends.
	/// </summary>
	public class ExerciseCategoryToggle : dranevel.UI.UIToggle
	{
		public static event System.Action<Exercise.Category> selectedCategory;

		public Exercise.Category _category;

		public void ToggleChanged(bool isOn)
		{
			if(isOn && selectedCategory != null)
			{
				selectedCategory(_category);
			}
		}
	}
}
