using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bar of a BarGraph with its caption.
/// </summary>
public class BarGraphSection : MonoBehaviour
{
	public Image _fill;
	public Text _label;

	/// <summary>
	/// The fill is set at once; fill is a fraction from 0 to 1.
	/// </summary>
	public void AnimateFill(float fill)
	{
		_fill.fillAmount = fill;
	}
}
