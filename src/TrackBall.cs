using UnityEngine;
using UnityEngine.UI;

public class TrackBall : MonoBehaviour
{
	// Public Properties for the inspector.
	public Bounds TrackBallAreaOffset;
	public Image TrackBallArea;
	public Vector2 Clamp;
	public float Decay;

	private Bounds _trackBallArea;
	private bool _canMove;
	private bool _applyDecay;
	private string _currentScene;
	private Vector2 _trackBallDeltas;

	private Touch? _initTouch;
	private Touch? _finalTouch;
	private Vector3 center;

	private void Awake()
	{
		_canMove = false;
		_trackBallArea = new Bounds(
			Camera.main.WorldToScreenPoint(TrackBallArea.transform.position),
			TrackBallArea.rectTransform.rect.size);
		_trackBallDeltas = Vector2.zero;
	}

	private void OnEnable()
	{
		// Subscribes whenever enabled, since OnDisable unsubscribes.
		TouchManager.BeginTouch += BeginTouch;
		TouchManager.OnChangeTouchPos += OnTouchChangePos;
	}

	private void OnDisable()
	{
		TouchManager.BeginTouch -= BeginTouch;
		TouchManager.OnChangeTouchPos -= OnTouchChangePos;

		switch(_currentScene)
		{
		case "Centipede":
		break;
		}
	}

	private void Update()
	{
		if(!_applyDecay)
			return;
		if(Mathf.Abs(_trackBallDeltas.x) <= Decay &&
		   Mathf.Abs(_trackBallDeltas.y) <= Decay)
		{
			_applyDecay = false;
			_trackBallDeltas = Vector2.zero;
			return;
		}

		_trackBallDeltas.x -= (_trackBallDeltas.x > 0) ? Decay : -Decay;
		_trackBallDeltas.y -= (_trackBallDeltas.y > 0) ? Decay : -Decay;
	}

	private void BeginTouch(Touch touch)
	{
		if(!_canMove || (_initTouch != null &&
		   _initTouch.Value.fingerId != touch.fingerId))
		{
			return;
		}

		_initTouch = touch;
		center = Camera.main.WorldToScreenPoint(TrackBallArea.transform.position);
	}

	private void OnTouchChangePos(Touch touch)
	{
		if(_initTouch == null || _initTouch.Value.fingerId != touch.fingerId)
		{
			return;
		}

		if(!_canMove)
		{
			_trackBallDeltas = Vector2.zero;
			_initTouch = null;
			_applyDecay = true;
			return;
		}

		_trackBallDeltas = touch.position - _initTouch.Value.position;

		_trackBallDeltas.Normalize();
		_initTouch = touch;
	}

	private Vector2 GetTrackBallDeltas()
	{
		return _trackBallDeltas;
	}

	// Public Methods
	public void SetUpEvents(string scene)
	{
		switch(scene)
		{
		//Subscribe to events.
		case "Centipede":
			GameContainer.GetXYPos += GetTrackBallDeltas;
		break;
		}

		_currentScene = scene;
	}

	public void PointerDown()
	{
		_canMove = true;
		_trackBallDeltas = Vector2.zero;
		_applyDecay = false;
		_initTouch = null;
	}

	public void PointerUp()
	{
		if(!_canMove)
			return;

		_canMove = false;
		_applyDecay = true;
	}

	public void PointerExit()
	{
		if(!_canMove)
			return;

		_canMove = false;
		_applyDecay = true;
	}
		#if UNITY_EDITOR
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(_trackBallArea.center, _trackBallArea.size);
	}
		#endif
}
