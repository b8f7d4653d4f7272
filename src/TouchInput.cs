/*
 * Captures where a touch ends and, on the next `Update`, scales that point from
 * `NativeScreenDimensions` into game-screen dimensions, keeping the result for
 * `GetConvertedPoint`. `EndTouch` ignores new touches while a capture is still pending. The game
 * dimensions come only from `SetGameScreenDimensions`, and until then they are zero.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour {

	public Vector2 NativeScreenDimensions;

	private Vector2 _gameScreenDimensions;
	private Vector2 _touchPoint;
	private Vector2 _convertedTouchPoint;

	private bool _beginConversion;

	private void Awake() {
		TouchManager.EndTouch += EndTouch;

		_beginConversion = false;
	}

	private void OnDisable() {
		TouchManager.EndTouch -= EndTouch;
	}

	private void Update() {
		if(!_beginConversion) {
			return;
		}

		_beginConversion = false;
		// When the two sizes match, the point is copied without scaling.
		if(_gameScreenDimensions == NativeScreenDimensions) {
			_convertedTouchPoint = _touchPoint;
			return;
		}

		// With native 1080×1920 and game 540×960 both scales are 0.5, so a touch at (200, 400)
		// becomes (100, 200). While the game dimensions are still zero, the scale is 0 and every
		// point converts to (0, 0).
		float xScale = _gameScreenDimensions.x/NativeScreenDimensions.x;
		float yScale = _gameScreenDimensions.y/NativeScreenDimensions.y;
		print(xScale + " " + yScale);
		_convertedTouchPoint = new Vector2(_touchPoint.x * xScale, _touchPoint.y * yScale);

		print("touch: " + _touchPoint + " convertedTouch: " + _convertedTouchPoint);
	}

	private void EndTouch(Touch touch) {
		// Only the first end touch before the next `Update` is kept, and later ones are dropped.
		if(_beginConversion) {
			return;
		}

		_beginConversion = true;
		_touchPoint = touch.position;
	}

	private void SetGameScreenDimensions(Vector2 dimensions) {
		_gameScreenDimensions = dimensions;
	}

	private Vector2 GetConvertedPoint() {
		return _convertedTouchPoint;
	}
}
