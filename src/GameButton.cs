/*
 * A menu button for one game. It fills its title and price labels and shows or hides them along
 * with the button. On click it announces the game through the static OnClick event, then fades to
 * white and loads that game's scene.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using System.Collections;

public class GameButton : UIButton {
	public delegate void OnClickEvent(GameInfo info);
	public static event OnClickEvent OnClick;

	public Text _gameTitleText;
	public Text _gamePriceText;
	public Image _coinIcon;
	public dranevel.UI.UIImage _fadeToWhite;

	public GameInfo _info;

	public void Clicked() {
		if(OnClick != null)
			OnClick(_info);

		StartCoroutine (LoadGame ());
	}

	/// <summary>
	/// Raises the overlay's alpha in 0.1 steps, one per frame. It then stores the chosen game on
	/// the current user and starts the async load, switching to landscape first for the Pong scene.
	/// </summary>
	IEnumerator LoadGame() {
		_fadeToWhite.Activate();
		Color color = _fadeToWhite._image.color;
		
		for(float x = .1f; x <= 1.1f; x += .1f) {
			color.a = x;
			_fadeToWhite._image.color = color;
			yield return null;
		}

		LanlevexFitUser.CurrentUser.CurrentGame = _info;

		if(_info.SceneToLoad == "Pong")
			Screen.orientation = ScreenOrientation.LandscapeRight;

		Application.LoadLevelAsync (_info.SceneToLoad);
	}

	protected override void OnInit() {
		base.OnInit ();

		if(_gamePriceText)
			_gamePriceText.text = _info.Price.ToString();

		if(_gameTitleText)
			_gameTitleText.text = _info.Title;
	}

	public override void PresentVisuals(bool display) {
		base.PresentVisuals (display);

		if(_gamePriceText)
			_gamePriceText.enabled = display;

		if(_gameTitleText)
			_gameTitleText.enabled = display;

		if(_coinIcon)
			_coinIcon.enabled = display;
	}
}
