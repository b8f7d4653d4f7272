using UnityEngine;

namespace RoutineEditor
{
	/// <summary>
	/// One cell of the icon picker: its button's image is the icon. Picking it makes it the
	/// selected element, which ProgramEditor.CloseIconSelector reads, and moves the highlight onto it.
	/// </summary>
	public class IconElement : dranevel.UI.UIButton
	{
		public static RectTransform _highlight;
		public static IconElement _selectedElement;

		// Names the button after its icon, so the cell can be picked by name.
		protected override void OnActivate()
		{
			base.OnActivate();

			if(_button && _button.image && _button.image.sprite)
			{
				_button.name = _button.image.sprite.name;
			}
		}

		public void Selected()
		{
			_selectedElement = this;

			if(_highlight)
			{
				_highlight.SetParent(transform, false);
				_highlight.anchoredPosition = Vector2.zero;
				_highlight.gameObject.SetActive(true);
			}
		}
	}
}
