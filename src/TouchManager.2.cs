using UnityEngine;

/// <summary>
/// Sends each touch to its phase's event each frame. Canceled touches raise no event, so a Began
/// may never be matched by an End.
/// </summary>
public class TouchManager : MonoBehaviour {
	public static event System.Action<Touch> BeginTouch;
	public static event System.Action<Touch> EndTouch;
	public static event System.Action<Touch> OnChangeTouchPos;
	public LayerMask touchInputMask;


	void Update () {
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
		}
	}
}
