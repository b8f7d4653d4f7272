/*
 * Switches a button between a selected look, with highlight-coloured text and ScaledDimensions as
 * its layout size, and a deselected look with white text and the size captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonFadeAndScale : MonoBehaviour
{
	public Text ButtonText;

	public Button Self;

	public LayoutElement Element;

	public Vector2 ScaledDimensions;

	private Vector2 _originalDimensions;

	private void Awake()
	{
		_originalDimensions = new Vector2(Element.preferredWidth, Element.preferredHeight);
	}

	public void FadeAndScaleSelect()
	{
		ButtonText.color = Self.colors.highlightedColor;
		Element.preferredWidth = ScaledDimensions.x;
		Element.preferredHeight = ScaledDimensions.y;
	}

	public void FadeAndScaleDeselect()
	{
		ButtonText.color = Color.white;
		Element.preferredWidth = _originalDimensions.x;
		Element.preferredHeight = _originalDimensions.y;
	}
}
