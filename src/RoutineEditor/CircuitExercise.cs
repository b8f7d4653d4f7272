/*
 * One circuit entry that remembers its order index and, when selected, raises the static selected
 * event with that index. PresentVisuals shows or hides the button image, the button and the label
 * along with the base visuals.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoutineEditor
{
	public class CircuitExercise : dranevel.UI.UIBase
	{
		public static event System.Action<int> selected;
		public Button   _button;
		public Text     _nameText;
		
		private int     _orderIndex;
		
		public override void PresentVisuals(bool display)
		{
			base.PresentVisuals(display);
			
			if (_button)
			{
				if (_button.image)
				{
					_button.image.enabled = display;
				}
				
				_button.enabled = display;
			}
			
			if (_nameText)
			{
				_nameText.enabled = display;
			}
		}
		
		public void Initialize(int index, string name)
		{
			_orderIndex     = index;
			_nameText.text  = name;
		}
		
		public void Select()
		{
			if (selected != null)
			{
				selected(_orderIndex);
			}
		}
	}
}
