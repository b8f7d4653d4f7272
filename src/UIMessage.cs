/*
 * A list row that raises its load and delete taps as events carrying its _guid. It shows or
 * enables its optional delete button along with the row's own visuals and enabled state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMessage : AlternatingListItem {
	public Button _deleteButton;
	
	public override void PresentVisuals(bool display)
	{
		base.PresentVisuals(display);
		if (_deleteButton) _deleteButton.image.enabled = display;
	}

	protected override void Enabled()
	{
		base.Enabled();
		if (_deleteButton) _deleteButton.interactable = true;
	}

	protected override void Disabled()
	{
		base.Disabled();
		if (_deleteButton) _deleteButton.interactable = false;
	}

	public void LoadMessage() {
		// Nothing happens when no handler is attached, as after the inbox unhooks a removed row.
		if (loadMessage != null) {
			loadMessage(_guid);
		}
	}
	
	public void DeleteMessage() {
		if (deleteMessage != null) {
			deleteMessage(_guid);
		}
	}
	
	public event Action<string> loadMessage;
	public event Action<string> deleteMessage;
	
}
