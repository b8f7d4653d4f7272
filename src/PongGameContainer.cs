/*
 * Drives the Pong component from touch and UI. Touches on the slider become a paddle position in
 * Pong's local space, and Update passes that position to Pong each frame when point-of-contact
 * control is active. The start/pause icon follows Pong's state. The touch handlers and Play are
 * subscribed in Start and removed in OnDisable. Quitting fades to white and returns the screen to
 * portrait.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PongGameContainer : MonoBehaviour {
	public delegate float GetAnaloguePosEvent();
	public static event GetAnaloguePosEvent GetAnaloguePos;

	private Pong pong;

	private const int CONTROL_TYPE_Digital    = 0;
	private const int CONTROL_TYPE_Analog     = 1;
    private const int CONTROL_TYPE_PointOfContact = 2;
	public int ControlType = CONTROL_TYPE_PointOfContact;

	public InGameButton UpButton;
	public InGameButton DownButton;
	public Image SliderBar;
	public Image StartImage;
	public Image FadeToWhite;
	public Sprite StartSprite;
	public Sprite PauseSprite;
	public SingleAxisAnalogue Analogue;
	public InGameButton Slider;

	Transform _pongTransform;

	Vector3 _touchPoint;
	bool _pausedOnLeave;

	void Start() {
		_pongTransform = transform.Find("Pong");
		pong = _pongTransform.GetComponent<Pong>();

		DisplayGameInfo.start += Play;

		TouchManager.BeginTouch += BeginTouch;
		TouchManager.OnChangeTouchPos += OnTouchChangePosition;
	}

	void OnApplicationPause(bool paused) {
		// Leaving pauses a running game and coming back resumes only that game, so a game the
		// player paused stays paused; StartGame swaps the icon too.
		if(paused ? !pong.IsGameOver() && !pong.IsPaused() : _pausedOnLeave) {
			StartGame ();
			_pausedOnLeave = paused;
		}
	}

	void OnDisable() {
		TouchManager.BeginTouch -= BeginTouch;
		TouchManager.OnChangeTouchPos -= OnTouchChangePosition;
		DisplayGameInfo.start -= Play;
	}

	void Update() {
		if(!AlertView.IsOpen && !DisplayGameInfo.Instance.IsOpen && Input.GetKeyDown(KeyCode.Escape)) {
			LoadMainScene ();
		}

		float analogValue = 0;

		// After the game ends the icon shows the start sprite, so the next press reaches
		// StartGame's info-dialog branch.
		if(pong.IsGameOver() && StartImage.sprite == PauseSprite) {
			StartImage.sprite = StartSprite;
			StartImage.rectTransform.anchoredPosition = new Vector2(7, 0);
		}

		switch(ControlType) {
			case(CONTROL_TYPE_Digital):
			break;
			
			case(CONTROL_TYPE_Analog):
				pong.analogY = analogValue * .5f;
			break;
			case(CONTROL_TYPE_PointOfContact):
				// Only points within Pong's normalized height, from 0 at the top to -1 at the
				// bottom, are handed on.
				if(_touchPoint.y <= 0 && _touchPoint.y >= -1) {
					pong.SetContactPosition(_touchPoint);
				}
			break;
		}

		//Maps the KeyCode with specific functions.
		if(Input.GetButtonDown("Fire2")) {
			pong.StartGame(1);
		}
		
		if(Input.GetButtonDown("Fire3")) {
			pong.ResetGame();
		}
		
		if(Input.GetButtonDown ("Jump")) {
			string gameOver, currentscore;
			gameOver = pong.IsGameOver() ? "Game over" : "Playing game";
			currentscore = ", Current score: " + pong.GetCurrentScore();
			print ("Pong: " + gameOver + currentscore);

			pong.Pause(!pong.IsPaused());
		}
	}

	void BeginTouch(Touch touch) {
		if(pong.IsGameOver())
			return;

		if(Slider.IsPressed) {
			_touchPoint = touch.position;
		}
	}

	/// <summary>
	/// The touch goes from screen to world to Pong's local space, and its y is divided by 2.24,
	/// Pong's drawing scale, so local -1.12 becomes -0.5, which is row 123. Touches within 5% of
	/// either edge are ignored. The slider knob follows the touch's world y.
	/// </summary>
	void OnTouchChangePosition(Touch touch) {
		if(pong.IsGameOver())
			return;

		if(Slider.IsPressed) {
			Vector3 newTouchPoint = Camera.main.ScreenToWorldPoint(touch.position);
			float y = newTouchPoint.y;
			newTouchPoint = _pongTransform.InverseTransformPoint(newTouchPoint);
			newTouchPoint.y /= 2.24f;

			if(newTouchPoint.y <= -.05f && newTouchPoint.y >= -.95f) {
				Slider.SetPos(new Vector3(Slider.GameButton.rectTransform.position.x, y));
				_touchPoint = newTouchPoint;
			}
		}
	}

	void ChangeControlType(int type) {
		ControlType = type;
	}

	/// <summary>
	/// A running game is paused and its icon reset before the quit alert opens.
	/// </summary>
	public void LoadMainScene() {
		if(!pong.IsGameOver() && !pong.IsPaused()) {
			pong.Pause(true);
			StartImage.sprite = StartSprite;
			StartImage.rectTransform.anchoredPosition = new Vector2(7, 0);
		}

		AlertView.Present("Quit?", "Are you sure you want to quit?", QuitConfirm, null, true, "YES");
	}

	void QuitConfirm() {
		FadeToWhite.gameObject.SetActive(true);
		StartCoroutine (LoadMainCoroutine ());
	}

	/// <summary>
	/// Fades the overlay over about ten frames, then loads AndroidStartup and restores portrait,
	/// which GameButton switched to landscape for Pong.
	/// </summary>
	IEnumerator LoadMainCoroutine() {
		Color color = FadeToWhite.color;
		
		for(float x = .1f; x < 1.1f; x += .1f) {
			color.a = x;
			FadeToWhite.color = color;
			yield return null;
		}

		Application.LoadLevelAsync ("AndroidStartup");
		Screen.orientation = ScreenOrientation.Portrait;
	}
	
	/// <summary>
	/// When the game is over, this opens the info dialog, whose start event calls Play. Otherwise
	/// it toggles pause and sets the icon to match.
	/// </summary>
	public void StartGame() {
		if(pong.IsGameOver()) {
			DisplayGameInfo.Instance.Open();
			return;
		}
		
		pong.Pause( !pong.IsPaused() );
		StartImage.sprite = pong.IsPaused() ? StartSprite : PauseSprite;
		StartImage.rectTransform.anchoredPosition = new Vector2(pong.IsPaused() ? 7 : 0, 0);
	}
	
	public void PauseGame() {
		pong.Pause( !pong.IsPaused() );
	}

	public void Serve() {

	}

	void Play() {
		// The computed slider position is not used.
		Vector2 sliderPos = Slider.GameButton.rectTransform.anchoredPosition;
		sliderPos = _pongTransform.InverseTransformPoint(sliderPos);
		sliderPos.x /= 2.24f;

		pong.StartGame();
		StartImage.sprite = PauseSprite;
		StartImage.rectTransform.anchoredPosition = new Vector2(0, 0);
	}
}
