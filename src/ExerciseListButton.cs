using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the exercise list. Tapping it raises selected, its info button raises displayInfo,
/// both with the exercise id.
/// </summary>
public class ExerciseListButton : ListItem
{
	public static event Action<string> selected;
	public static event Action<string> displayInfo;

	public Image _icon;

	public override void PresentVisuals(bool display)
	{
		base.PresentVisuals(display);
		if(_icon)
		{
			_icon.enabled = display;
		}
	}

	public void SetIcon(Sprite icon)
	{
		_icon.sprite = icon;
	}

	public void Select()
	{
		if(selected != null)
		{
			selected(_guid);
		}
	}

	public void Info()
	{
		if(displayInfo != null)
		{
			displayInfo(_guid);
		}
	}
}
