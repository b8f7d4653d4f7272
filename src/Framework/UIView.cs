using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace dranevel.UI {

	/// <summary>
	/// A screen of UI elements that are activated and deactivated with it.
	/// </summary>
	public class UIView : UIBase {
		public List<UIBase> _elements = new List<UIBase>();

		public event Action activatedEvent;
		public event Action deactivatedEvent;

		internal override void Prepare() {
			UIViewController controller = UIViewController.Instance;
			OnInit(controller != null && controller._views.Contains(this));
		}

		internal override void Release() {
			CleanUp();
		}

		protected virtual void OnInit(bool inCurrentViewController) { }

		protected virtual void CleanUp() { }

		public void ActivateWithoutAnimation() {
			Activate(false);
		}

		public void Activate(bool animate) {
			gameObject.SetActive(true);
			Setup();
			_active = true;
			List<UIBase> elements = _elements.ToList();
			bool[] startsDisabled = elements.Select(e => e && e._startsDisabled).ToArray();
			foreach (UIBase element in elements) if (element) element.Activate();
			Activation();
			if (activatedEvent != null) activatedEvent();
			// An activated handler may decide how an element starts: apply what it changed.
			for (int i = 0; i < elements.Count; i++) {
				if (elements[i] && elements[i].Active && elements[i]._startsDisabled != startsDisabled[i]) {
					if (elements[i]._startsDisabled) elements[i].Disable(); else elements[i].Enable();
				}
			}
			UIViewController.PresentingView = false;
			OnAnimateIn();
		}

		public void Deactivate(bool animate) {
			if (!_active) return;
			_active = false;
			Deactivation();
			if (deactivatedEvent != null) deactivatedEvent();
			foreach (UIBase element in _elements.ToList()) if (element) element.Deactivate();
			gameObject.SetActive(false);
			UIViewController.PresentingView = false;
			OnAnimateOut();
		}

		public void AddUIElement(UIBase element, bool activate) {
			_elements.Add(element);
			if (activate) element.Activate();
		}

		public void RemoveUIElement(UIBase element) {
			_elements.Remove(element);
		}

		// A hidden view's object is inactive here, yet a view's work goes on while it is hidden: the controller runs it.
		public new Coroutine StartCoroutine(System.Collections.IEnumerator routine) {
			UIViewController controller = UIViewController.Instance;
			return gameObject.activeInHierarchy || !controller ? base.StartCoroutine(routine) : controller.StartCoroutine(routine);
		}

		protected virtual void Activation() { }

		protected virtual void Deactivation() { }

		protected virtual void OnAnimateIn() { }

		protected virtual void OnAnimateOut() { }
	}

	/// <summary>
	/// A view that keeps a list of items under a list transform, with an optional item for an empty list.
	/// </summary>
	public class UIListView : UIView {
		public List<UIBase> _listItems = new List<UIBase>();
		public RectTransform _listTransform;
		public UIBase _emptyListItem;
		public Text _defaultListItemText;

		public void AddElement(UIBase element) {
			DeactivateEmptyItem();
			if (_listTransform) element.transform.SetParent(_listTransform, false);
			_listItems.Add(element);
			element.Activate();
		}

		public void RemoveElement(UIBase element) {
			_listItems.Remove(element);
			Destroy(element.gameObject);
		}

		public void RemoveElement(int index) {
			RemoveElement(_listItems[index]);
		}

		public void RemoveElements(int count) {
			for (int i = 0; i < count && _listItems.Count > 0; i++) RemoveElement(_listItems.Count - 1);
		}

		public void ClearElements() {
			RemoveElements(_listItems.Count);
		}

		public void ActivateEmptyItem() {
			if (_emptyListItem) _emptyListItem.Activate();
		}

		public void DeactivateEmptyItem() {
			if (_emptyListItem) _emptyListItem.Deactivate();
		}

		public void SetListItemStates(bool interactable) {
			foreach (UIBase item in _listItems) {
				if (interactable) item.Enable(); else item.Disable();
			}
		}
	}

	/// <summary>
	/// A view opened over the others as an alert; while any alert is open the view controller loses focus.
	/// </summary>
	public class UIAlert : UIView {
		internal bool _opened;

		internal override void Prepare() {
			Init();
		}

		protected virtual void Init() { }

		public void Open() {
			if (!_opened) {
				_opened = true;
				UIAlertController.Opened();
			}
			Activate(true);
			OnOpen();
		}

		public virtual void Close() {
			if (!_opened) return;
			_opened = false;
			OnClose();
			Deactivate(true);
			UIAlertController.Closed();
		}

		public void AddElement(UIBase element) {
			_elements.Add(element);
			if (_active) element.Activate();
		}

		public void RemoveElement(UIBase element) {
			_elements.Remove(element);
		}

		protected virtual void OnOpen() { }

		protected virtual void OnClose() { }
	}

	/// <summary>
	/// Counts the open alerts; the view controller loses focus while any is open.
	/// </summary>
	public class UIAlertController : MonoBehaviour {
		public static UIAlertController Instance;
		internal static int _count;

		public int AlertCount { get { return _count; } }

		void Awake() {
			Instance = this;
		}

		internal static void Opened() {
			if (_count++ == 0) UIViewController.LoseFocus();
		}

		internal static void Closed() {
			if (_count > 0 && --_count == 0) UIViewController.GainFocus();
		}
	}

	/// <summary>
	/// Sets up every UI element in the scene when it wakes, activates its active views at start, and
	/// presents and removes views.
	/// </summary>
	public class UIViewController : MonoBehaviour {
		public static UIViewController Instance;
		public static bool PresentingView { get; set; }

		public List<UIView> _views = new List<UIView>();
		protected bool _hasFocus = true;
		readonly List<UIBase> _managed = new List<UIBase>();

		void Awake() {
			Instance = this;
			PresentingView = false;
			UIAlertController._count = 0;
			OnInit();
			foreach (UIBase b in Resources.FindObjectsOfTypeAll<UIBase>().OrderBy(b => b is UIAlert ? 2 : b is UIView ? 1 : 0)) {
				_managed.Add(b);
				try { b.Setup(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		void Start() {
			OnActivate();
		}

		void OnDestroy() {
			OnDeactivate();
			foreach (UIBase b in _managed) b.Teardown();
		}

		protected virtual void OnInit() { }

		protected virtual void OnActivate() {
			foreach (UIView view in _views) if (view && view.gameObject.activeSelf) view.Activate(true);
		}

		protected virtual void OnDeactivate() { }

		protected virtual void OnPresent(UIView view) {
			view.Activate(true);
		}

		public static void PresentUIView(UIView view) {
			if (Instance) Instance.OnPresent(view);
			else view.Activate(true);
		}

		public static void RemoveUIView(UIView view) {
			view.Deactivate(true);
		}

		public static void LoseFocus() {
			if (Instance) Instance._hasFocus = false;
		}

		public static void GainFocus() {
			if (Instance) Instance._hasFocus = true;
		}
	}
}
