using UnityEngine;

namespace RoutineEditor
{
	/// <summary>
	/// Sits on a tag toggle of the editor with the Exercise.Tag it stands for. Its Toggle's
	/// onValueChanged calls ToggleChanged; only turning on is reported, not the "off" a ToggleGroup sends.
	/// </summary>
	public class ExerciseTagToggle : dranevel.UI.UIToggle
	{
		public static event System.Action<Exercise.Tag> selectedTag;

		public Exercise.Tag _tag;

		public void ToggleChanged(bool isOn)
		{
			if(isOn && selectedTag != null)
			{
				selectedTag(_tag);
			}
		}
	}
}
