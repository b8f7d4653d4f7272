/*
 * A section title with rows of dots on both sides; PresentVisuals shows or hides the dots and the
 * header text together.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;

public class SectionHeader : UIBase
{
	public Image[] _leftDots, _rightDots;
	public Text _header;

	public override void PresentVisuals (bool display)
	{
		base.PresentVisuals (display);

		int i = 0;

		// Empty slots in either dot array are skipped, so the arrays may hold unassigned entries.
		for (i = 0; i < _leftDots.Length; i++)
		{
			if (_leftDots [i])
			{
				_leftDots[i].enabled = display;
			}
		}

		for (i = 0; i < _rightDots.Length; i++)
		{
			if (_rightDots [i])
			{
				_rightDots[i].enabled = display;
			}
		}

		if (_header)
		{
			_header.enabled = display;
		}
	}
}
