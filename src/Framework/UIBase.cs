/*
 * Lifecycle base for UI elements and thin wrappers around Unity's Button, Text, Image, InputField
 * and Toggle. The _init flag guards Setup and Teardown, so Prepare and Release each run once per
 * cycle. Activate shows the visuals and then enables or disables the element according to
 * _startsDisabled, while Deactivate hides and disables it. Subclasses override PresentVisuals,
 * Enabled and Disabled and call the base first, so the effects add up along the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace dranevel.UI {

	/// <summary>
	/// The base of every UI element: set up once, then activated, enabled or disabled, and deactivated
	/// by its view.
	/// </summary>
	public class UIBase : MonoBehaviour {
		public bool _startsDisabled;
		protected bool _init;
		protected bool _active;

		public bool Active { get { return _active; } }

		void Awake() {
			// An element that wakes before a UIViewController exists is set up later, on its first
			// Activate or on an outside call to Setup.
			if (UIViewController.Instance) Setup();
		}

		void OnDestroy() {
			Teardown();
		}

		internal void Setup() {
			if (_init) return;
			_init = true;
			// activeSelf ignores the parents, so _active reflects only this GameObject's own flag.
			_active = gameObject.activeSelf;
			Prepare();
		}

		internal void Teardown() {
			if (!_init) return;
			// The flag is cleared before Release, so a second Teardown does nothing and Setup can
			// run again later.
			_init = false;
			Release();
		}

		internal virtual void Prepare() {
			OnInit();
		}

		internal virtual void Release() {
			OnCleanUp();
		}

		protected virtual void OnInit() { }

		protected virtual void OnCleanUp() { }

		public void Activate() {
			Setup();
			_active = true;
			PresentVisuals(true);
			// Every activation passes through Enable or Disable, so an element marked
			// _startsDisabled stays non-interactable until something calls Enable.
			if (_startsDisabled) Disable(); else Enable();
			OnActivate();
		}

		public void Deactivate() {
			_active = false;
			PresentVisuals(false);
			// Deactivate always disables, so interactivity comes back only through Activate or
			// Enable.
			Disable();
			OnDeactivate();
		}

		public void Enable() {
			Enabled();
		}

		public void Disable() {
			Disabled();
		}

		public virtual void PresentVisuals(bool display) { }

		protected virtual void OnActivate() { }

		protected virtual void OnDeactivate() { }

		protected virtual void Enabled() { }

		protected virtual void Disabled() { }
	}

	/// <summary>
	/// A UI element wrapping a button and its label; enabled means interactable.
	/// </summary>
	public class UIButton : UIBase {
		public Button _button;
		public Text _text;

		public string Text {
			// With no label assigned, reading gives an empty string and writing is ignored.
			get { return _text ? _text.text : string.Empty; }
			set { if (_text) _text.text = value; }
		}

		/// <summary>
		/// False when no button is assigned.
		/// </summary>
		public bool Interactable { get { return _button && _button.interactable; } }

		public override void PresentVisuals(bool display) {
			base.PresentVisuals(display);
			if (_button) {
				_button.enabled = display;
				// Hides the button's image as well as turning off the Button component.
				if (_button.image) _button.image.enabled = display;
			}
			if (_text) _text.enabled = display;
		}

		protected override void Enabled() {
			base.Enabled();
			if (_button) _button.interactable = true;
		}

		protected override void Disabled() {
			base.Disabled();
			if (_button) _button.interactable = false;
		}
	}

	/// <summary>
	/// A UI element wrapping a text label.
	/// </summary>
	public class UIText : UIBase {
		public Text _text;

		public string Text {
			get { return _text ? _text.text : string.Empty; }
			set { if (_text) _text.text = value; }
		}

		public override void PresentVisuals(bool display) {
			base.PresentVisuals(display);
			if (_text) _text.enabled = display;
		}
	}

	/// <summary>
	/// A UI element wrapping an image.
	/// </summary>
	public class UIImage : UIBase {
		public Image _image;

		public Sprite CurrentSprite {
			get { return _image.sprite; }
			set { _image.sprite = value; }
		}

		public override void PresentVisuals(bool display) {
			base.PresentVisuals(display);
			if (_image) _image.enabled = display;
		}
	}

	/// <summary>
	/// A UI element wrapping an input field, its placeholder and a label; OnSubmitData is called when
	/// editing ends.
	/// </summary>
	public class UIInputField : UIBase {
		public InputField _inputField;
		public Text _label;

		public string Text {
			get { return _inputField.text; }
			set { _inputField.text = value; }
		}

		public string PlaceholderText {
			set {
				// Only a Text placeholder is updated; a placeholder of any other graphic type is
				// left as it is.
				Text placeholder = _inputField.placeholder as Text;
				if (placeholder) placeholder.text = value;
			}
		}

		internal override void Prepare() {
			if (_inputField) {
				// Removing before adding keeps a single listener when Prepare runs again after a
				// Teardown.
				_inputField.onEndEdit.RemoveListener(OnSubmitData);
				_inputField.onEndEdit.AddListener(OnSubmitData);
			}
			base.Prepare();
		}

		protected virtual void OnSubmitData(string value) { }

		public override void PresentVisuals(bool display) {
			base.PresentVisuals(display);
			if (_inputField) {
				_inputField.enabled = display;
				if (_inputField.placeholder) _inputField.placeholder.enabled = display;
			}
			if (_label) _label.enabled = display;
		}

		protected override void Enabled() {
			base.Enabled();
			if (_inputField) _inputField.interactable = true;
		}

		protected override void Disabled() {
			base.Disabled();
			if (_inputField) _inputField.interactable = false;
		}
	}

	/// <summary>
	/// A UI element wrapping a toggle; enabled means interactable.
	/// </summary>
	public class UIToggle : UIBase {
		public Toggle _toggle;

		public override void PresentVisuals(bool display) {
			base.PresentVisuals(display);
			// Only the Toggle component is switched; its graphics are left as they are.
			if (_toggle) _toggle.enabled = display;
		}

		protected override void Enabled() {
			base.Enabled();
			if (_toggle) _toggle.interactable = true;
		}

		protected override void Disabled() {
			base.Disabled();
			if (_toggle) _toggle.interactable = false;
		}
	}
}
