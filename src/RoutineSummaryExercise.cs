/*
 * A button for one exercise in a routine summary. Initialize sets its shortened name, guid and
 * category icon, and Examine raises the static examine event with that guid.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;

public class RoutineSummaryExercise : UIButton
{
	public static event System.Action<string> examine;

	public string GUID;

	public Image _iconImage;

	public override void PresentVisuals (bool display)
	{
		base.PresentVisuals (display);

		if (_iconImage)
		{
			_iconImage.enabled = display;
		}
	}

	public void Initialize (string name, string guid, Sprite categorySprite)
	{
		// The name goes through Helper.TruncateString with a limit of 12 before it is displayed.
		_text.text = Helper.TruncateString (name, 12);
		GUID = guid;
		_iconImage.sprite = categorySprite;
	}

	public void Examine ()
	{
		if (examine != null)
		{
			examine (GUID);
		}
	}
}
