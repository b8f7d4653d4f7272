using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

/// <summary>
/// A message alert with a title, a confirm button and an optional cancel button; alerts presented
/// while one is open wait in a queue and open in turn.
/// </summary>
public class AlertView : UIAlert {
	public Text _title;
	public Text _message;
	public Button _confirmButton;
	public Button _cancelButton;

	static AlertView _instance;
	static readonly Queue<Action> _waiting = new Queue<Action>();
	Action _confirm, _cancel;

	public static bool IsOpen { get { return _instance != null && _instance._opened; } }

	protected override void Init() {
		base.Init();
		_instance = this;
		_waiting.Clear();
		_confirmButton.onClick.AddListener(Confirm);
		_cancelButton.onClick.AddListener(Cancel);
		Label(_cancelButton, "CANCEL");
	}

	public static void Present(string title, string message, Action confirm = null, Action cancel = null, bool showCancel = false, string confirmLabel = "") {
		if (_instance == null) { Debug.Log("AlertView: " + title + " - " + message); return; }
		if (IsOpen) { _waiting.Enqueue(() => Present(title, message, confirm, cancel, showCancel, confirmLabel)); return; }
		AlertView a = _instance;
		a._title.text = title;
		a._message.text = message;
		a._confirm = confirm;
		a._cancel = cancel;
		Label(a._confirmButton, string.IsNullOrEmpty(confirmLabel) ? "OK" : confirmLabel);
		a._cancelButton.gameObject.SetActive(showCancel);
		a.Open();
	}

	internal static void Label(Button button, string text) {
		Text label = button.GetComponentInChildren<Text>(true);
		if (label) label.text = text;
	}

	void Confirm() {
		Answer(_confirm);
	}

	void Cancel() {
		Answer(_cancel);
	}

	void Answer(Action answer) {
		Close();
		if (answer != null) answer();
		if (!IsOpen && _waiting.Count > 0) _waiting.Dequeue()();
	}
}

/// <summary>
/// An alert showing a loading message; when the timeout runs out it closes and calls the timeout callback.
/// </summary>
public class LoadAlert : UIAlert {
	public static LoadAlert Instance;
	public Text _message;

	Action _timedOut;
	float _timeLeft;

	protected override void Init() {
		base.Init();
		Instance = this;
	}

	public void StartLoad(string message, Action timeoutCallback = null, float delay = 1f, float timeout = 10f, float fadeTime = 0.15f) {
		_message.text = message;
		_timedOut = timeoutCallback;
		_timeLeft = timeout;
		Open();
	}

	public void Done() {
		_timedOut = null;
		Close();
	}

	void Update() {
		_timeLeft -= Time.deltaTime;
		if (_timeLeft > 0) return;
		Action timedOut = _timedOut;
		Done();
		if (timedOut != null) timedOut();
	}
}

/// <summary>
/// An alert asking for one line of text; confirm passes the text entered, cancel is optional.
/// </summary>
public class SingleInputAlert : UIAlert {
	public static SingleInputAlert Instance;
	public Text _title;
	public Text _message;
	public UIInputField _inputField;
	public Button _confirmButton;
	public Button _cancelButton;

	Action<string> _confirm;
	Action _cancel;

	protected override void Init() {
		base.Init();
		Instance = this;
		_confirmButton.onClick.AddListener(Confirm);
		_cancelButton.onClick.AddListener(Cancel);
		AlertView.Label(_confirmButton, "OK");
		AlertView.Label(_cancelButton, "CANCEL");
	}

	public void Present(string title, string message, string placeholder, Action<string> confirm, Action cancel = null, bool showCancel = false) {
		_title.text = title;
		_message.text = message;
		_inputField.Text = string.Empty;
		_inputField.PlaceholderText = placeholder;
		_confirm = confirm;
		_cancel = cancel;
		_cancelButton.gameObject.SetActive(showCancel);
		Open();
	}

	void Confirm() {
		string text = _inputField.Text;
		Close();
		if (_confirm != null) _confirm(text);
	}

	void Cancel() {
		Close();
		if (_cancel != null) _cancel();
	}
}

/// <summary>
/// A loading label, shown with a message and hidden when done.
/// </summary>
public class Loader : MonoBehaviour {
	public Text _label;

	public void Start(string message) {
		_label.text = message ?? "Loading...";
		gameObject.SetActive(true);
	}

	public void Done() {
		gameObject.SetActive(false);
	}
}

/// <summary>
/// A list button that carries a GUID beside its text.
/// </summary>
public class ListItem : UIButton {
	protected string _guid;

	public string GUID { get { return _guid; } }

	public void Initialize(string guid, string text) {
		_guid = guid;
		Text = text;
	}
}
