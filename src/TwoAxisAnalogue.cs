using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two axis Analogue.
/// </summary>
public class TwoAxisAnalogue : MonoBehaviour
{
	/* Public Properties.*/
	public Bounds AnalogueAreaOffset;
	public Image AnalogueArea;

	private Bounds _analogueArea;
	private bool _canMove = false;
	private Vector2 _analoguePos;
	private string _currentScene;
	private int _touchID;

	private void Awake()
	{
		_analogueArea = new Bounds(AnalogueArea.rectTransform.position,
			AnalogueArea.rectTransform.rect.size);

		_analoguePos = Vector2.zero;
		_canMove = false;
	}

	private void OnEnable()
	{
		// Subscribes whenever enabled, since OnDisable unsubscribes.
		TouchManager.BeginTouch += OnTouchBegin;
		TouchManager.EndTouch += OnTouchEnd;
		TouchManager.OnChangeTouchPos += OnChangeTouchPosition;
		PlayerMovement.GetMovementInput += GetAnaloguePos;
	}

	private void OnDisable()
	{
		TouchManager.BeginTouch -= OnTouchBegin;
		TouchManager.EndTouch -= OnTouchEnd;
		TouchManager.OnChangeTouchPos -= OnChangeTouchPosition;
		PlayerMovement.GetMovementInput -= GetAnaloguePos;

		switch(_currentScene)
		{
		case "Centipede":
		break;
		}
	}

	private void OnTouchBegin(Touch touch)
	{
		Vector3 touchPos = new Vector3(touch.position.x, touch.position.y, 0.0f);
		Debug.Log("pos: " + touchPos + " area: " + _analogueArea);

		if(touchPos.x < Screen.width * 0.5f)
			return;

		if(touchPos.y < Screen.height * 0.25f)
		{
			_analogueArea.center = touchPos;
			AnalogueArea.rectTransform.position = touchPos;
		}
		Debug.Log("here");
		_canMove = true;
		_touchID = touch.fingerId;
	}

	private void OnTouchEnd(Touch touch)
	{
		if(touch.fingerId != _touchID)
		{
			return;
		}

		_canMove = false;
		_touchID = -1;

		_analoguePos = Vector2.zero;
	}

	private void OnChangeTouchPosition(Touch touch)
	{
		if(!_canMove || touch.fingerId != _touchID)
			return;

		Vector3 diffCenter = (Vector3)touch.position - _analogueArea.center;

		_analoguePos = diffCenter.normalized;
	}

	private Vector2 GetAnaloguePos()
	{
		return _analoguePos;
	}

	// Public Methods
	public void SetUpEvents(string scene)
	{
		switch(scene)
		{
		//Subscribe to events.
		case "Centipede":
			break;
		}

		_currentScene = scene;
	}

		#if UNITY_EDITOR
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(_analogueArea.center, _analogueArea.size);
	}
		#endif
}
