/*
 * Settings screen that keeps the sign-in and fitness-service buttons in step with each service's
 * connection state. OnInit subscribes handlers to static events on the service and login classes,
 * and CleanUp removes exactly the same set. The public Connection methods are button actions that
 * only start a connect or disconnect; the sprites and the visible login options change later, when
 * the services raise their events. Facebook, Google Plus and developer logins share UserLoggedIn
 * and UserLoggedOut, which leave one login option visible while signed in.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using dranevel.Localization;

public class SettingsView : UIView
{
    /// <summary>
    /// Fields tagged with LocalizationKey hold default English text under the given key;
    /// LanguageChanged copies the header and the toggle label into the UI.
    /// </summary>
    [LocalizationKey("Header")] private string HEADER = "SETTINGS";
    [LocalizationKey("RunGoalToggleLabel")] private string RUN_TOGGLE_LABEL = "Hide Run Goal Alert";

    [LocalizationKey("GoogleInfoHeader")] private string GOOGLE_FIT_INFO_HEADER = "Google Fit";
    [LocalizationKey("GoogleInfoBody")] private string GOOGLE_FIT_INFO_BODY = "Google Fit is an open platform that lets you control your fitness data from multiple apps and devices.";

    [LocalizationKey("WalgreensInfoHeader")] private string WALGREENS_INFO_HEADER = "Balance® Rewards";
    [LocalizationKey("WalgreensInfoBody")] private string WALGREENS_INFO_BODY = "Love Walgreens? We do too! If you connect your Balance® Rewards account you can earn points while using LanlevexFit!";

    [LocalizationKey("RunkeeperInfoHeader")] private string RUNKEEPER_INFO_HEADER = "Runkeeper";
    [LocalizationKey("RunkeeperInfoBody")] private string RUNKEEPER_INFO_BODY = "We want you to be able to continue to use your favorite apps so you can connect with your Runkeeper account to automatically upload any runs you complete in LanlevexFit.";
    [LocalizationKey("RunkeeperDisconnect")] private string RUNKEEPER_DISCONNECT = "Disconnecting...";

    /// <summary>
    /// These two have no LocalizationKey, so they stay as written here.
    /// </summary>
    private string LOG_IN = "LOG IN";
    private string LOG_OUT = "LOG OUT";

    public Text _header;
    public Text _goalToggleText;

    public Text _loginText;

    public Image _runkeeperImage;
    public Image _googleFitImage;
    public Image _googlePlusImage;
    public Image _walgreensImage;
    public Image _facebookImage;

    public Sprite RunKeeperIn;
    public Sprite RunKeeperOut;

    public Sprite GoogleFitIn;
    public Sprite GoogleFitOut;

    public Sprite GooglePlusIn;
    public Sprite GooglePlusOut;

    public Sprite WalgreensIn;
    public Sprite WalgreensOut;

    public Sprite FacebookIn;
    public Sprite FacebookOut;

    public GameObject FacebookObj;
    public GameObject GooglePlusObj;
    public GameObject DeveloperObj;

    protected override void OnInit(bool inCurrentViewController)
    {
        base.OnInit(inCurrentViewController);

        // The handlers sit on static events, so CleanUp must run to release them; otherwise the
        // events keep referencing this view after it is gone.
        GoogleFitAPI.connectedEvent += GoogleFitText;
        GooglePlusAPI.connectedEvent += GooglePlusText;
        WalgreensAPI.connectedEvent += WalgreensText;
        HealthGraphAPI.connectedEvent += RunkeeperText;

        FacebookLogin.loggedIn += FacebookLoggedIn;
        FacebookLogin.loggedOut += FacebookLoggedOut;

        DeveloperAPI.loggedIn += DeveloperLoggedIn;
        DeveloperAPI.loggedOut += DeveloperLoggedOut;
    }

    protected override void CleanUp()
    {
        base.CleanUp();

        GoogleFitAPI.connectedEvent -= GoogleFitText;
        GooglePlusAPI.connectedEvent -= GooglePlusText;
        WalgreensAPI.connectedEvent -= WalgreensText;
        HealthGraphAPI.connectedEvent -= RunkeeperText;

        FacebookLogin.loggedIn -= FacebookLoggedIn;
        FacebookLogin.loggedOut -= FacebookLoggedOut;

        DeveloperAPI.loggedIn -= DeveloperLoggedIn;
        DeveloperAPI.loggedOut -= DeveloperLoggedOut;
    }

    private void FacebookLoggedIn()
    {
        UserLoggedIn();
    }

    private void FacebookLoggedOut()
    {
        UserLoggedOut();
    }

    /// <summary>
    /// Google Plus reports a bool, so it is routed into the same login and logout paths that
    /// Facebook and the developer login use.
    /// </summary>
    private void GooglePlusText(bool connected)
    {
        if(connected == true)
        {
            UserLoggedIn();
        }
        else
        {
            UserLoggedOut();
        }
    }

    private void DeveloperLoggedIn(string identityId)
    {
        UserLoggedIn();
    }

    private void DeveloperLoggedOut()
    {
        UserLoggedOut();
    }

    /// <summary>
    /// Connected selects the Out sprite and disconnected the In sprite; WalgreensText and
    /// RunkeeperText do the same for their own images.
    /// </summary>
    private void GoogleFitText(bool connected)
    {
        if(connected == true)
        {
            _googleFitImage.sprite = GoogleFitOut;
        }
        else
        {
            _googleFitImage.sprite = GoogleFitIn;
        }
    }

    private void WalgreensText(bool connected)
    {
        if(connected == true)
        {
            _walgreensImage.sprite = WalgreensOut;
        }
        else
        {
            _walgreensImage.sprite = WalgreensIn;
        }
    }

    private void RunkeeperText(bool connected)
    {
        if (connected == true)
        {
            _runkeeperImage.sprite = RunKeeperOut;
        }
        else
        {
            _runkeeperImage.sprite = RunKeeperIn;
        }
    }

    /// <summary>
    /// Restores every login option: reactivates the Facebook, Google Plus and developer objects,
    /// resets their sprites to In and sets the login label to LOG_IN.
    /// </summary>
    private void UserLoggedOut()
    {
        if(FacebookObj.activeSelf == false)
        {
            FacebookObj.SetActive(true);
        }

        _facebookImage.sprite = FacebookIn;

        if (GooglePlusObj.activeSelf == false)
        {
            GooglePlusObj.SetActive(true);
        }

        _googlePlusImage.sprite = GooglePlusIn;

        if (DeveloperObj.activeSelf == false)
        {
            DeveloperObj.SetActive(true);
        }

        _loginText.text = LOG_IN;
    }

    /// <summary>
    /// Hides the login options other than the one in use, read from the current user's LoginUsed.
    /// Only the developer case changes the login label, and any other login type changes nothing.
    /// </summary>
    private void UserLoggedIn()
    {
        switch (LanlevexFitUser.CurrentUser.LoginUsed)
        {
            case Login.FACEBOOK:
                _facebookImage.sprite = FacebookOut;
                GooglePlusObj.SetActive(false);
                DeveloperObj.SetActive(false);
                break;

            case Login.DEVELOPER:
                FacebookObj.SetActive(false);
                GooglePlusObj.SetActive(false);
                _loginText.text = LOG_OUT;
                break;

            case Login.GOOGLE_PLUS:
                _googlePlusImage.sprite = GooglePlusOut;
                FacebookObj.SetActive(false);
                DeveloperObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// When not connected, an info alert is shown and Connect is passed to it as its first
    /// callback, so connecting starts only through that alert.
    /// </summary>
    public void GoogleFitConnection()
    {
        if(GoogleFitAPI.Instance.Connected == true)
        {
            GoogleFitAPI.Instance.Disconnect();
        }
        else
        {
            AlertView.Present(GOOGLE_FIT_INFO_HEADER, GOOGLE_FIT_INFO_BODY, GoogleFitAPI.Instance.Connect, null, true, string.Empty); 
        }
    }

    public void GooglePlusConnection()
    {
        // A Facebook login blocks Google Plus entirely, for both connecting and disconnecting, and
        // shows an apology alert instead.
        if (LanlevexFitUser.CurrentUser.LoginUsed == Login.FACEBOOK)
        {
            AlertView.Present("Sorry!", "You can only use one social login at a time. Please logout of Facebook.",
            null, null, false, "OK");
            return;
        }

        if (GooglePlusAPI.Instance.Connected == true)
        {
            GooglePlusAPI.Instance.Disconnect();
        }
        else
        {
            GooglePlusAPI.Instance.Connect();
        }
    }

    public void WalgreensConnection()
    {
        if (WalgreensAPI.Instance.Connected == true)
        {
            WalgreensAPI.Instance.Disconnect();
        }
        else
        {
            AlertView.Present(WALGREENS_INFO_HEADER, WALGREENS_INFO_BODY, WalgreensAPI.Instance.Connect, null, true, string.Empty); 
        }
    }

    public void RunkeeperConnection()
    {
        if (HealthGraphAPI.Instance.Connected == true)
        {
            // The load alert is started before Disconnect, with FinishDisconnect handed to it as
            // its callback.
            LoadAlert.Instance.StartLoad(RUNKEEPER_DISCONNECT, HealthGraphAPI.Instance.FinishDisconnect, 1f, 10f, 0.15f);
            HealthGraphAPI.Instance.Disconnect();
        }
        else
        {
            AlertView.Present(RUNKEEPER_INFO_HEADER, RUNKEEPER_INFO_BODY, HealthGraphAPI.Instance.Connect, null, true, string.Empty); 
        }
    }

    public void FacebookConnection()
    {
        // FacebookLogin handles both login and logout from this screen; the view only reacts to
        // its loggedIn and loggedOut events.
        FacebookLogin.Instance.LoginFromSettings();
    }

    public void DeveloperConnection()
    {
        // When signed in, this signs out; otherwise it opens the login alert, and the view updates
        // once DeveloperAPI raises loggedIn.
        if(DeveloperAPI.Instance.LoggedIn == true)
        {
            DeveloperAPI.Instance.SignOut();
        }
        else
        {
            LoginAlert.Instance.Open();
        }
    }

    private void LanguageChanged()
    {
        _header.text = HEADER;
        _goalToggleText.text = RUN_TOGGLE_LABEL;
    }
}
