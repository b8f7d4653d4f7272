/*
 * Runs a SuperBreakout game and its UI. Start finds the game child, loads the saved high score and
 * subscribes to DisplayGameInfo.start and the TouchManager events; OnDisable removes those
 * handlers. Each frame, Update handles the quit key, spots the end of a game, stores and reports a
 * new best score, and feeds control input to the game. Touches on the slider are turned into a
 * local x value scaled by 2.24 and kept in _touchPoint until Update reads it. StartImage's sprite
 * doubles as shared state: Play sets PauseSprite, and StartGame, LoadMainScene and the game-over
 * block in Update set StartSprite.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using System.Collections;

public class SuperBreakoutGameContainer : MonoBehaviour
{
  private const int CONTROL_TYPE_Digital = 0;
  private const int CONTROL_TYPE_Analog = 1;
  private const int CONTROL_TYPE_PointOfContact = 2;

  private SuperBreakout superBreakout;
  private Vector2 _touchPoint;

  /// <summary>
  /// Selects the input branch in Update; ChangeControlType can switch it at runtime.
  /// </summary>
  public int ControlType = CONTROL_TYPE_PointOfContact;
  public int GameType = 2;

  public InGameButton Right;
  public InGameButton Left;
  public InGameButton Slider;
  public Image SliderBar;
  public Image StartImage;
  public Image FadeToWhite;
  public Sprite StartSprite;
  public Sprite PauseSprite;

  public SingleAxisAnalogue Analogue;

  public delegate float GetAnaloguePosEvent();
  public static event GetAnaloguePosEvent GetAnaloguePos;
  private Transform _breakoutTransform;
  private int _playerHighScore;
  private bool _pausedOnLeave;

  void Start()
  {

    // The game must be a direct child with this name, or the next line throws.
    _breakoutTransform = transform.Find("Super Breakout");
    superBreakout = _breakoutTransform.GetComponent<SuperBreakout>();
    DisplayGameInfo.start += Play;

    TouchManager.BeginTouch += BeginTouch;
    TouchManager.OnChangeTouchPos += OnTouchChangePosition;

    // With no saved score, the local best stays 0 and SuperBreakout's own high score is left
    // unchanged.
    if (PlayerPrefs.HasKey("PlayerHighScoreBreakout"))
    {
      _playerHighScore = PlayerPrefs.GetInt("PlayerHighScoreBreakout");
      superBreakout.SetHighScore(GameType, _playerHighScore);
    }
    else
    {
      _playerHighScore = 0;
    }
  }

  /// <summary>
  /// Leaving pauses a running game and coming back resumes only that game, so a pause followed by
  /// a resume leaves the state as it was; StartGame swaps the icon too.
  /// </summary>
  void OnApplicationPause(bool paused)
  {
    // Example: leaving while the game runs calls StartGame, which pauses it, and sets
    // _pausedOnLeave to true. Returning calls StartGame again, which unpauses it, and sets the
    // flag back to false. Leaving while already paused does nothing, and neither does the return
    // that follows.
    if (paused ? !superBreakout.IsGameOver() && !superBreakout.IsPaused() : _pausedOnLeave)
    {
      StartGame();
      _pausedOnLeave = paused;
    }
  }

  void OnDisable()
  {
    DisplayGameInfo.start -= Play;
    TouchManager.BeginTouch -= BeginTouch;
    TouchManager.OnChangeTouchPos -= OnTouchChangePosition;
  }

  void Update()
  {
    // Escape is ignored while an alert or the info panel is open, so only one quit prompt can
    // appear.
    if (!AlertView.IsOpen && !DisplayGameInfo.Instance.IsOpen && Input.GetKeyDown(KeyCode.Escape))
    {
      LoadMainScene();
    }

    float ySpeed = 0;

    if (GetAnaloguePos != null)
    {
      ySpeed = GetAnaloguePos();
    }

    // The sprite is switched inside this block, so it runs on only one frame per finished game.
    if (superBreakout.IsGameOver() && StartImage.sprite == PauseSprite)
    {
      StartImage.sprite = StartSprite;
      StartImage.rectTransform.anchoredPosition = new Vector2(7, 0);
      int endScore = superBreakout.GetCurrentScore(1);

      if (superBreakout.IsNewHighScore())
      {
        superBreakout.SetHighScore(GameType, endScore);
      }

      Debug.Log("ScoreRequirement: " + (_playerHighScore < endScore) + " PlayerPrefsLoaded: " + _playerHighScore + " CurrentScore: " + endScore);

      // A new best is saved and reported only for an authenticated user; otherwise
      // _playerHighScore keeps its old value.
      if (_playerHighScore < endScore && Social.localUser.authenticated)
      {
        _playerHighScore = endScore;
        PlayerPrefs.SetInt("PlayerHighScoreBreakout", _playerHighScore);

        Social.ReportScore(endScore, "atarifit.superbreakout", ShowLeaderBoard);
      }
    }

    switch (ControlType)
    {
      case CONTROL_TYPE_Digital:
        superBreakout.buttons[0] = Left.IsPressed;
        superBreakout.buttons[1] = Right.IsPressed;
        break;
      case CONTROL_TYPE_Analog:
        break;

      case CONTROL_TYPE_PointOfContact:
        // Only x values from 0 to 1 reach the game. OnTouchChangePosition stores x on that scale,
        // and the starting value (0,0) also passes.
        if (_touchPoint.x >= 0 && _touchPoint.x <= 1)
        {
          superBreakout.SetContactPosition(_touchPoint);
        }
        break;
    }

    // buttons[2] is set again every frame, so a true from Serve lasts only until this line next
    // runs.
    superBreakout.buttons[2] = Input.GetButton("Fire1");

    if (Input.GetButtonDown("Fire2"))
    {
      superBreakout.SetGameMode(GameType);
      Vector3 slider = _breakoutTransform.InverseTransformPoint(Slider.GameButton.rectTransform.position);
      // Uses the same 2.24 scaling as OnTouchChangePosition and Play, so all contact positions
      // share one scale.
      slider.x /= 2.24f;

      superBreakout.StartGame(1);
      superBreakout.SetContactPosition(slider);
    }

    if (Input.GetButtonDown("Fire3"))
    {
      superBreakout.ResetGame();
    }

    if (Input.GetButtonDown("Jump"))
    {
      string status;
      if (superBreakout.IsNewHighScore())
      {
        status = "New high score earned";
      }
      else if (superBreakout.IsGameOver())
      {
        status = "Game over";
      }
      else
      {
        status = "Playing game";
      }
      status += ", Current score: " + superBreakout.GetCurrentScore(1);
      status += ", Cavity high score: " + superBreakout.GetHighScore(2).ToString();
      status += ", Progressive high score: " + superBreakout.GetHighScore(0).ToString();
      status += ", Double high score: " + superBreakout.GetHighScore(SuperBreakout.GameModeDouble).ToString();
      print("SuperBreakout: " + status);
      // After the status is printed, fixed values replace the three high scores in SuperBreakout;
      // PlayerPrefs is not touched.
      superBreakout.SetHighScore(2, 123);
      superBreakout.SetHighScore(0, 456);
      superBreakout.SetHighScore(SuperBreakout.GameModeDouble, 789);
      superBreakout.Pause(!superBreakout.IsPaused());
    }
  }

  public void LoadMainScene()
  {
    // Only a running game is paused, and the icon changes to match. If the prompt is dismissed,
    // the game stays paused until StartGame toggles it.
    if (!superBreakout.IsGameOver() && !superBreakout.IsPaused())
    {
      superBreakout.Pause(true);
      StartImage.sprite = StartSprite;
      StartImage.rectTransform.anchoredPosition = new Vector2(7, 0);
    }
    // QuitConfirm runs only when YES is chosen; the other action is null.
    AlertView.Present("Quit?", "Are you sure you want to quit?", QuitConfirm, null, true, "YES");

  }

  void QuitConfirm()
  {
    FadeToWhite.gameObject.SetActive(true);
    StartCoroutine(LoadMainCoroutine());
  }

  IEnumerator LoadMainCoroutine()
  {
    Color color = FadeToWhite.color;
    // Alpha rises by 0.1 each frame, from 0.1 up to about 1, so the fade takes about ten frames
    // before loading starts.
    for (float i = 0.1f; i < 1.1f; i += 0.1f)
    {
      color.a = i;
      FadeToWhite.color = color;
      yield return null;
    }
    Application.LoadLevelAsync("AndroidStartup");
  }

  public void StartGame()
  {
    // A finished game is not toggled. Instead the info panel opens, and its start event calls
    // Play.
    if (superBreakout.IsGameOver())
    {
      DisplayGameInfo.Instance.Open();
      return;
    }
    superBreakout.Pause(!superBreakout.IsPaused());

    // The sprite and its offset follow the new paused state, the same pairing used in Update and
    // LoadMainScene.
    StartImage.sprite = superBreakout.IsPaused() ? StartSprite : PauseSprite;
    StartImage.rectTransform.anchoredPosition = new Vector2(superBreakout.IsPaused() ? 7 : 0, 0);
  }

  public void Serve()
  {
    superBreakout.buttons[2] = true;
  }

  public void ChangeControlType(int type)
  {
    ControlType = type;
  }

  private void ShowLeaderBoard(bool success)
  {
    if (success)
    {
      GameCenterPlatform.ShowLeaderboardUI("atarifit.superbreakout", UnityEngine.SocialPlatforms.TimeScope.Today);
    }
  }

  /// <summary>
  /// Stores the raw screen position, unlike OnTouchChangePosition, which stores the scaled local
  /// position.
  /// </summary>
  private void BeginTouch(Touch touch)
  {
    if (superBreakout.IsGameOver() || !Slider.IsPressed)
    {
      return;
    }

    _touchPoint = touch.position;
  }

  private void OnTouchChangePosition(Touch touch)
  {
    if (superBreakout.IsGameOver() || !Slider.IsPressed)
    {
      return;
    }

    // The world x is kept for placing the slider, and the local x, scaled by 2.24, is what the
    // game receives.
    Vector3 point = Camera.main.ScreenToWorldPoint(touch.position);
    float mouseX = point.x;
    point = _breakoutTransform.InverseTransformPoint(point);
    point.x /= 2.24f;

    // Example: a scaled x of 0.5 moves the slider and updates _touchPoint, but 0.97 changes
    // neither.
    if (point.x >= 0.05f && point.x <= 0.95f)
    {
      Slider.SetPos(new Vector3(mouseX, Slider.GameButton.rectTransform.position.y, 0));
      _touchPoint = point;
    }
  }

  /// <summary>
  /// Called from DisplayGameInfo.start. It starts a game of GameType for player 1 and shows the
  /// pause icon, so Update's game-over block can fire when the game ends.
  /// </summary>
  private void Play()
  {
    superBreakout.SetGameMode(GameType);
    Vector3 contactPosition = Slider.GameButton.rectTransform.position;
    contactPosition = _breakoutTransform.InverseTransformPoint(contactPosition);
    contactPosition.x /= 2.24f;
    print(contactPosition);
    superBreakout.StartGame(1);
    StartImage.sprite = PauseSprite;
    StartImage.rectTransform.anchoredPosition = new Vector2(0, 0);
  }
}
