using UnityEngine;

/// <summary>
/// Sends each touch to its phase's event each frame, raises no-touch when there is none, and also
/// reports a held left mouse button as a move. Canceled touches raise no event, so a Began may never
/// be matched by an End.
/// </summary>
public class TouchManager : MonoBehaviour {
	public static event System.Action<Touch> OnChangeTouchPos;
	public static event System.Action<Touch> BeginTouch;
	public static event System.Action<Touch> EndTouch;
	public static event System.Action NoTouch;
	public LayerMask touchInputMask;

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

		if(Input.touchCount > 0){
			foreach(Touch touch in Input.touches){
				if(touch.phase == TouchPhase.Began){
					if(BeginTouch != null)
						BeginTouch(touch);
				}
				else if(touch.phase == TouchPhase.Ended){
					if(EndTouch != null)
						EndTouch(touch);
				}else if((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) && OnChangeTouchPos != null){
					OnChangeTouchPos(touch);
				}
			}
		} else {
			if(NoTouch != null)
				NoTouch ();
		}

		if(OnChangeTouchPos != null && Input.touchCount == 0 && Input.GetMouseButton(0)) {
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
