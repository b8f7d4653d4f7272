/*
 * A text-input alert that keeps one static pair of callbacks. Present stores the callbacks, fills
 * the title, message and placeholder, and opens the alert. Confirm passes the input text to the
 * confirm callback, and Cancel runs the cancel callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;

public class PostMessageAlert : UIAlert {
    public static PostMessageAlert Instance = null;

    private static event Action<string> confirm;
    private static event Action cancel;
	
	public Text _titleText;
	public Text _messageText;
	public InputField _inputField;
	public UIButton _closeButton;

	protected override void Init() {
		base.Init();
		
		// The first alert to initialise becomes Instance, and later ones don't replace it.
		if (Instance == null) {
			Instance = this;
		}
	}

	public override void Close() {
		base.Close();
	}

	public void Present(string title, string message, string inputPlaceholder, Action<string> confirmCallback, Action cancelCallback, bool showClose = false) {
		// The callbacks are static, so a second Present replaces the first one's callbacks before
		// either fires.
		confirm = confirmCallback;
		cancel = cancelCallback;
		
		(_inputField.placeholder as Text).text = inputPlaceholder;
		
		// The close button is activated when asked, but Present does not hide it otherwise.
		if (showClose) {
			_closeButton.Activate();
		}
		
		_titleText.text = title;
		_messageText.text = message;
		Open();
	}

	public void Confirm() {
		// Closes and clears before the callback runs, so a callback may open the alert again with
		// its own callbacks, and no callback fires twice.
		Close();
		Action<string> confirmed = confirm;
		confirm = null;
		cancel = null;
		if (confirmed != null) confirmed(_inputField.text);
	}

	public void Cancel() {
		Close();
		Action cancelled = cancel;
		confirm = null;
		cancel = null;
		if (cancelled != null) cancelled();
	}
}
