/*
 * Connects a Centipede component to the scene's UI. Each frame it feeds the trackball position and
 * the fire button to it, watches for game over to offer score submission, and handles quit, pause
 * and start. Play runs on the info dialog's start event. The player's best score is read from
 * PlayerPrefs in Start and written back on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameContainer : MonoBehaviour {
	public delegate Vector2 GetXYPosEvent();
	public static event GetXYPosEvent GetXYPos;

	private Centipede centipede;
	
	private const int CONTROL_TYPE_Digital    = 0;
	private const int CONTROL_TYPE_Analog     = 1;
    private const int CONTROL_TYPE_PointOfContact = 2;
	public int ControlType = CONTROL_TYPE_Analog;

	public InGameButton Fire;
	public TrackBall TrackBall;
	public Image StartImage;
	public Sprite StartSprite;
	public Sprite PauseSprite;
	public Image FadeToWhite;
	
	int _playerHighScore;
	int _currentScore;
	bool _pausedOnLeave;

	void Awake() {
		TrackBall.SetUpEvents (Application.loadedLevelName);
		DisplayGameInfo.start += Play;
	}

	void Start () {
		centipede = transform.Find("Centipede").GetComponent<Centipede>();

		if(PlayerPrefs.HasKey("PlayerHighScoreCentipede")) {
			_playerHighScore = PlayerPrefs.GetInt("PlayerHighScoreCentipede");
		} else {
			_playerHighScore = 0;
		}
	}

	void OnApplicationPause(bool paused) {
		// Leaving pauses a running game and coming back resumes only that game, so a game the
		// player paused stays paused; StartGame swaps the icon too.
		if(paused ? !centipede.IsGameOver() && !centipede.IsPaused() : _pausedOnLeave) {
			StartGame ();
			_pausedOnLeave = paused;
		}
	}

	void OnDisable() {
		PlayerPrefs.SetInt("PlayerHighScoreCentipede", _playerHighScore);
		DisplayGameInfo.start -= Play;
	}

	void Update() {
		if(!AlertView.IsOpen && !DisplayGameInfo.Instance.IsOpen && Input.GetKeyDown(KeyCode.Escape)) {
			LoadMainScene ();
		}

		// The sprite check makes this block run once per game end, because the block itself swaps
		// the icon back to the start sprite.
		if(centipede.IsGameOver() && StartImage.sprite == PauseSprite) {
			StartImage.sprite = StartSprite;
			StartImage.rectTransform.anchoredPosition = new Vector2(7, 0);

			_currentScore = centipede.GetCurrentScore();

			// A table entry asks for three-letter initials and finishes in SubmitHighScore.
			// Otherwise a new personal best is saved and reported only when the player is signed
			// in.
			if(centipede.IsNewHighScore()) {
				SingleInputAlert.Instance._inputField._inputField.characterLimit = 3;
				SingleInputAlert.Instance.Present("SUBMIT SCORE?", "Enter your initials.", "AAA", SubmitHighScore);
			} else {
				if(_playerHighScore < _currentScore && Social.localUser.authenticated) {
					_playerHighScore = _currentScore;
					PlayerPrefs.SetInt("PlayerHighScoreCentipede", _playerHighScore);
					Social.ReportScore(_currentScore, "atarifit.centipede", ShowLeaderBoard);
				}
			}
		}

		// Trackball axes reach the emulator at three quarters of their value, and button slot 4
		// carries the fire state.
		Vector2 pos = GetXYPos();
		
		centipede.analogX =  pos.x * .75f;
		centipede.analogY =  pos.y * .75f;
		
		centipede.buttons[4] = Fire.IsPressed;
	}

	void SubmitHighScore(string initials) {
		// Finds the first of table slots 1 to 8 holding a lower score, so the new entry goes in
		// its place.
		int i = 1;
		for(; i <= 8; ++i) {
			int score = centipede.GetHighScore(i);

			if(score < _currentScore)
				break;
		}

		centipede.SetHighScore(i, _currentScore, initials);

		// A limit of 0 lifts the three-character limit set in Update, so later alerts accept any
		// length.
		SingleInputAlert.Instance._inputField._inputField.characterLimit = 0;

		if(_playerHighScore < _currentScore) {
			_playerHighScore = _currentScore;
			Social.ReportScore(_currentScore, "atarifit.centipede", ShowLeaderBoard);
		}
	}

	void ShowLeaderBoard(bool success) {
		if(success)
			UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowLeaderboardUI("atarifit.centipede", UnityEngine.SocialPlatforms.TimeScope.Today);
	}

	/// <summary>
	/// A running game is paused and its icon reset before the quit alert opens, with QuitConfirm
	/// handed to the alert as its callback.
	/// </summary>
	public void LoadMainScene() {
		if(!centipede.IsGameOver() && !centipede.IsPaused()) {
			centipede.Pause(true);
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
	/// Raises the overlay's alpha from 0.1 in 0.1 steps, about ten frames, then loads the
	/// AndroidStartup scene.
	/// </summary>
	IEnumerator LoadMainCoroutine() {
		Color color = FadeToWhite.color;
		
		for(float x = .1f; x < 1.1f; x += .1f) {
			color.a = x;
			FadeToWhite.color = color;
			yield return null;
		}

		Application.LoadLevelAsync ("AndroidStartup");
	}
	
	/// <summary>
	/// When the game is over, this opens the info dialog instead, whose start event leads to Play.
	/// Otherwise it toggles pause and shows the start icon shifted 7 units while paused, or the
	/// pause icon while running.
	/// </summary>
	public void StartGame() {
		if(centipede.IsGameOver()) {
			DisplayGameInfo.Instance.Open();
			return;
		}
		
		centipede.Pause( !centipede.IsPaused() );
		StartImage.sprite = centipede.IsPaused() ? StartSprite : PauseSprite;
		StartImage.rectTransform.anchoredPosition = new Vector2(centipede.IsPaused() ? 7 : 0, 0);
	}
	
	public void ResetGame() {
		centipede.ResetGame();
		StartImage.sprite = StartSprite;
		StartImage.rectTransform.anchoredPosition = new Vector2(7, 0);
	}
	
	public void PauseGame() {
		centipede.Pause( !centipede.IsPaused() );
	}
	
	void GetFireState(bool state) {
		centipede.buttons[4] = state;
	}
	
	public void ViewGlobal() {
		
	}

	void Play() {
		centipede.StartGame(1);
		StartImage.sprite = PauseSprite;
		StartImage.rectTransform.anchoredPosition = new Vector2(0, 0);
	}
}
