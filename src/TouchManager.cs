using UnityEngine;

/// <summary>
/// Turns the first touch into static begin/move/no-touch events and also reports a held left mouse
/// button as a move.
/// </summary>
public class TouchManager : MonoBehaviour {
	public static event System.Action<Touch> OnChangeTouchPos;
	public static event System.Action<Touch> BeginTouch;
	public static event System.Action NoTouch;

	public static Touch GetTouch() {
		// Throws when there are no touches.
		return Input.touches[0];
	}

	private static int _touchCount;
	public static int TouchCount{
		get{
			return _touchCount;
		}
	}
	
	private static float _clickDelta;
	public static float TouchDelta {
		get{
		    return _clickDelta;
		}
	}
	
	void OnApplicationPause() {
		_touchCount = 0;
	}
	
	void Update() {
		_touchCount = Input.touchCount;

		// Only a single touch raises events; two or more count as no touch.
		if (Input.touchCount > 0 && Input.touchCount < 2 ) {
			if (Input.GetTouch(0).phase == TouchPhase.Began && BeginTouch != null) {
				BeginTouch(Input.GetTouch(0));
			} else {
				// A finished touch raises no move event.
				if(OnChangeTouchPos != null && Input.GetTouch(0).phase != TouchPhase.Ended)
					OnChangeTouchPos(Input.GetTouch(0));
			}
		} else {
			if(NoTouch != null)
				NoTouch ();
		}

		if(OnChangeTouchPos != null && Input.GetMouseButton(0)) {
			// Synthetic touch with only position and delta set, so its phase is the default.
			Touch mouseTouch = new Touch();
			mouseTouch.position = Input.mousePosition;
			mouseTouch.deltaPosition = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
			OnChangeTouchPos(mouseTouch);
		}
	}

	void OnDisable() {
		_touchCount = 0;
	}
}
