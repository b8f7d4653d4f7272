/*
 * A one-axis virtual stick. A touch beginning recenters the area on the finger, each movement sets
 * `_analoguePos` to one component of the normalized direction from that center, and a touch ending
 * resets it to 0. Game containers read the value through a `GetAnaloguePos` delegate that
 * `SetUpEvents` hooks for the named scene. `OnEnable` and `OnDisable` pair up the touch
 * subscriptions and that hook.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleAxisAnalogue: MonoBehaviour {
	
	public Bounds AnalogueAreaOffset;
	public Image AnalogueArea;
	public bool UseHorizontalAxis;
	
	private Bounds _analogueArea;
	
	private bool _canMove;
	private float _analoguePos;
	
	private string _currentScene;
	
	private void Awake() {
		// The area takes its start from the image's rect. Later only its center moves, and the
		// size matters only for the gizmo.
		_analogueArea = new Bounds(AnalogueArea.rectTransform.position, AnalogueArea.rectTransform.rect.size);
		
		_analoguePos = 0;
		_canMove = false;
	}
	
	private void OnEnable() {
		// Subscribes whenever enabled, since OnDisable unsubscribes, and hooks again the container
		// that SetUpEvents hooked before.
		TouchManager.BeginTouch += OnTouchBegin;
		TouchManager.EndTouch += OnTouchEnd;
		TouchManager.OnChangeTouchPos += OnChangeTouchPosition;
		// On the first enable `_currentScene` is still null, so nothing is hooked until
		// `SetUpEvents` is called.
		SetUpEvents(_currentScene);
	}
	
	private void OnDisable() {
		TouchManager.BeginTouch -= OnTouchBegin;
		TouchManager.EndTouch -= OnTouchEnd;
		TouchManager.OnChangeTouchPos -= OnChangeTouchPosition;
		
		// It must unhook from the same container that `SetUpEvents` hooked, which is why the scene
		// is kept.
		switch(_currentScene) {
    		case "Pong":
    			PongGameContainer.GetAnaloguePos -= GetAnaloguePos;
    			break;
    		case "SuperBreakout":
    			SuperBreakoutGameContainer.GetAnaloguePos -= GetAnaloguePos;
    			break;
    	}
	}
	
	private void OnTouchBegin(Touch touch) {
		Vector3 touchPos = new Vector3(touch.position.x, touch.position.y, 0);
		// The stick's origin becomes wherever the finger first lands.
		_analogueArea.center = touchPos;
		
		Debug.Log("Got it!");
		
		_canMove = true;
	}
	
	private void OnTouchEnd(Touch touch) {
		_canMove = false;
		_analoguePos = 0;
	}
	
	private void OnChangeTouchPosition(Touch touch) {
		if(!_canMove) {
			return;
		}
		
		// The full 2D offset is normalized before one component is taken, so the value stays in
		// -1..1. For example, an offset of (30, 40) gives 0.6 horizontally and 0.8 vertically.
		Vector3 vectorDirection = (Vector3)touch.position - _analogueArea.center;
		if(UseHorizontalAxis) {
			_analoguePos = vectorDirection.normalized.x;
		}
		else {
			_analoguePos = vectorDirection.normalized.y;
		}
	}
	
	private float GetAnaloguePos() {
		return _analoguePos;
	}
	
	/// <summary>
	/// Only "Pong" and "SuperBreakout" hook a provider. The scene is stored so OnDisable can unhook
	/// the same one and OnEnable hook it again.
	/// </summary>
	public void SetUpEvents(string scene) {
		switch(scene) {
    		case "Pong":
    			PongGameContainer.GetAnaloguePos += GetAnaloguePos;
    			break;
    		case "SuperBreakout":
    			SuperBreakoutGameContainer.GetAnaloguePos += GetAnaloguePos;
    			break;
    	}
    	
    	_currentScene = scene;
	}
	
	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		// The gizmo draws the current area, including the center set by the last touch.
		Gizmos.DrawWireCube(_analogueArea.center, _analogueArea.size);
	}
}
