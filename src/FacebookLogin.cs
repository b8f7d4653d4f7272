/*
 * Persistent singleton around the Facebook SDK login. `BeginLogin` initializes the SDK if needed,
 * and `_loginFromInit` tells the `Initialized` callback to retry the login once.
 * `LoginFromSettings` instead toggles between logging in and out, pausing the user's sync
 * meanwhile and resuming it in the callback or on logout. Subscribers learn the outcome through
 * the static `loggedIn` and `loggedOut` events.
 */
using UnityEngine;

public class FacebookLogin : MonoBehaviour {

	public static FacebookLogin Instance = null;

	public static event System.Action loggedIn;
	public static event System.Action loggedOut;

	private bool _fromSettings;
	private bool _loginFromInit;

	private void Awake()
	{
		// The first instance survives scene loads, and any later copy destroys its own object.
		if (Instance == null){
			Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}else{
			Destroy(this.gameObject);
		} 
	}

	public void Initialize() {
		if(!FB.IsInitialized) {
			// `Initialize` passes itself as the init callback, so it runs again and stops once
			// `IsInitialized` is true.
			FB.Init(Initialize);
		}
	}

	public void BeginLogin() {
		_fromSettings = false;
		FBLogin();
	}

	public void LoginFromSettings() {
		// Only one social login may be active, so a Google+ user is refused here before any sync
		// is paused.
		if(LanlevexFitUser.CurrentUser.LoginUsed == Login.GOOGLE_PLUS) {
			AlertView.Present("Sorry!", "You can only use one social login at a time. Please sign out of Google+.", null, null, false, "OK");
			return;
		}
		LanlevexFitUser.CurrentUser.PauseSync();
		if(!FB.IsLoggedIn) {
			FB.Login("email", LoginCallback);
		}
		else {
			LogOut();
		}
		// `LoginCallback` reads this flag to decide whether the sync paused above must be resumed.
		_fromSettings = true;
	}

	private void FBLogin() {
		if(!FB.IsInitialized) {
			_loginFromInit = true;
			FB.Init(Initialized);
		}
		else {
			if(!FB.IsLoggedIn) {
				FB.Login("email", LoginCallback);
			}
			else {
				OnLoggedIn();
			}
		}
	}

	private void LogOut() {
		FB.Logout();
		if(loggedOut != null) {
			loggedOut();
		}
		LanlevexFitUser.CurrentUser.ResumeSync();
	}

	private void Initialized() {
		if(_loginFromInit) {
			_loginFromInit = false;
			FBLogin();
		}
	}

	/// <summary>
	/// If the login did not succeed, `FB.IsLoggedIn` stays false and no login is recorded or
	/// announced.
	/// </summary>
	private void LoginCallback(FBResult result) {
		if(_fromSettings) {
			LanlevexFitUser.CurrentUser.ResumeSync();
		}
		if(FB.IsLoggedIn) {
			OnLoggedIn();
		}
	}

	private void OnLoggedIn() {
		LanlevexFitUser.CurrentUser.SetLogin(Login.FACEBOOK);
		if(loggedIn != null) {
			loggedIn();
		}
	}
}
