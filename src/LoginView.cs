using UnityEngine;
using System;
using dranevel.UI;

/// <summary>
/// The login screen. Once Cognito is set up it starts the login used last time; its buttons start
/// the Facebook, Google+ and developer-account logins, or continue as a guest.
/// </summary>
public class LoginView : UIView {
	public static event Action GuestLoggedIn;

	protected override void OnInit (bool inCurrentViewController) {
		base.OnInit(inCurrentViewController);
		LanlevexFitUser.cognitoSetup += CognitoSetup;
	}
	protected override void CleanUp () {
		base.CleanUp();
		LanlevexFitUser.cognitoSetup -= CognitoSetup;
	}

	private void CognitoSetup (Login login) {
		switch(login) {
		case Login.FACEBOOK: FacebookLogin.Instance.BeginLogin(); break;
		case Login.GOOGLE_PLUS: GooglePlusAPI.Instance.Connect(); break;
		case Login.DEVELOPER: DeveloperAPI.Instance.Connect(); break;
		default: LanlevexFitUser.CurrentUser.NoLogin(); break;
		}
	}

	public void Guest () {
		if(GuestLoggedIn != null)
			GuestLoggedIn();
	}
	public void Facebook () {
		FacebookLogin.Instance.BeginLogin();
	}
	public void GooglePlus () {
		GooglePlusAPI.Instance.Connect();
	}
	public void Developer () {
		LoginAlert.Instance.Open();
	}
}
