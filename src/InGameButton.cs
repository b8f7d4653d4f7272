/*
 * Swaps a button image between up and down sprites and records the pressed state in `IsPressed`.
 * Both calls are ignored while the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameButton : MonoBehaviour {

	public Image GameButton;

	public Sprite UpImage;
	public Sprite DownImage;

	private bool _isPressed;

	public bool IsPressed {
		get { return _isPressed; }
	}

	private void Awake() {
		if(GameButton != null) {
			GameButton.sprite = UpImage;
		}
		_isPressed = false;
	}

	public void SetPos(Vector3 pos) {
		GameButton.transform.position = pos;
	}

	public void ButtonDown() {
		// A press that is followed by disabling the component leaves `IsPressed` true until an up
		// arrives while enabled.
		if(!enabled) {
			return;
		}
		GameButton.sprite = DownImage;
		_isPressed = true;
	}

	public void ButtonUp() {
		if(!enabled) {
			return;
		}
		GameButton.sprite = UpImage;
		_isPressed = false;
	}
}
