/*
 * A circular progress display. PresentVisuals shows or hides its background, fill and labels
 * together, and SetFill sets how much of the fill image is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;

public class PercentWheel : UIBase
{
	public Image _backgroundImage;
	public Image _fillImage;
	public Text[] _labelComponents;

	public override void PresentVisuals (bool display)
	{
		base.PresentVisuals (display);

		if (_backgroundImage)
		{
			_backgroundImage.enabled = display;
		}

		if (_fillImage)
		{
			_fillImage.enabled = display;
		}

		for (int i = 0; i < _labelComponents.Length; i++)
		{
			_labelComponents[i].enabled = display;
		}
	}

	/// <summary>
	/// Unity clamps Image.fillAmount to the 0 to 1 range, so pass a fraction: 0.75 draws three
	/// quarters, while 75 would draw the whole fill.
	/// </summary>
	public void SetFill (float percent)
	{
		_fillImage.fillAmount = percent;
	}
}
