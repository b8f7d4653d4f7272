/*
 * Activates or deactivates a group of UI elements together, with the canvas group blocking
 * raycasts only while active.
 */
using System.Collections.Generic;
using UnityEngine;
using dranevel.UI;

public class CalendarBottom : MonoBehaviour
{
	public CanvasGroup _canvasGroup;

	public List<UIBase> _uiElements;

	public void Activate()
	{
		for (int i = 0; i < _uiElements.Count; i++)
		{
			_uiElements[i].Activate();
		}
		_canvasGroup.blocksRaycasts = true;
	}

	public void Deactivate()
	{
		for (int i = 0; i < _uiElements.Count; i++)
		{
			_uiElements[i].Deactivate();
		}
		_canvasGroup.blocksRaycasts = false;
	}
}
