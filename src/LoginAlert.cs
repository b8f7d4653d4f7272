/*
 * A log-in and sign-up alert. Email and password come from the fields' edit-done callbacks, and
 * two toggles choose between signing in and signing up. Submit sends the request through
 * DeveloperAPI while a loading alert runs. The alert subscribes to loggedIn for one request only:
 * both LoggedIn and Timeout unsubscribe, and only LoggedIn closes the alert. Every opening resets
 * to log-in mode.
 */
using UnityEngine;
using dranevel.UI;
using UnityEngine.UI;

public class LoginAlert : UIAlert {
    public static LoginAlert Instance = null;

    public Text _submitText;
    public Image _loginToggle;
    public Image _signUpToggle;
    public Color _toggledOn;
    public Color _toggledOff;

    /// <summary>
    /// False means sign in and true means sign up. Only LogInToggle and SignUpToggle change it.
    /// </summary>
    bool _signUp = false;
    /// <summary>
    /// Stays null until the field reports an edit, so an untouched field counts as blank.
    /// </summary>
    string _email = null;
    string _password = null; 
    string LOG_IN = "LOG IN";
    string SIGN_UP = "SIGN UP";
    
    protected override void Init()
    {
        base.Init();
        Instance = this;
    }

    protected override void CleanUp()
    {
        base.CleanUp();
        Instance = null;
    }

    public void EmailEditDone(string email)
    {
        _email = email;
    }

    public void PasswordEditDone(string password)
    {
        _password = password;
    }

    public void DeveloperSubmit()
    {
        // The email is checked first. If both are blank, && skips the password check, so only the
        // email alert appears.
        if (!EmptyEmail () && !EmptyPassword())
        {
            // Subscribed before the request is sent. LoggedIn or Timeout removes it again.
            DeveloperAPI.loggedIn += LoggedIn;

            if (_signUp)
            {
                // Both branches start the same loading alert, with Timeout as its callback.
                LoadAlert.Instance.StartLoad("Logging In", Timeout, 1f, 20f, 0.15f);
                DeveloperAPI.Instance.SignUp(_email, _password);
            }
            else
            {
                LoadAlert.Instance.StartLoad("Logging In", Timeout, 1f, 20f, 0.15f);
                DeveloperAPI.Instance.SignIn(_email, _password);
            }
        }
    }

    public void LogInToggle()
    {
        _signUp = false;
        _signUpToggle.color = _toggledOff;
        _loginToggle.color = _toggledOn;
        _submitText.text = LOG_IN;
    }

    public void SignUpToggle()
    {
        _signUp = true;
        _signUpToggle.color = _toggledOn;
        _loginToggle.color = _toggledOff;
        _submitText.text = SIGN_UP;
    }

    public void ResetPassword()
    {
        SingleInputAlert.Instance.Present("Email", "Please enter your email", string.Empty, EmailEntered, null, true);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // Every opening returns to log-in mode, including the toggle colours and the submit label.
        LogInToggle();
    }

    bool EmptyEmail() 
    {
        // A null or empty value, or one that Helper.CheckIfSpaces flags, shows an alert. Returning
        // true stops the submit.
        if (string.IsNullOrEmpty(_email) || Helper.CheckIfSpaces(_email)) 
        {
            AlertView.Present("Sorry!", "Email cannot be blank.", null, null, false, string.Empty);
            return true;
        }

        return false;
    }
    
    bool EmptyPassword() 
    {
        if (string.IsNullOrEmpty(_password) || Helper.CheckIfSpaces(_password)) 
        {
            AlertView.Present("Sorry!", "Password cannot be blank.", null, null, false, string.Empty);
            return true;
        }

        return false;
    }
    
    private void LoggedIn(string identityId)
    {
        // Removing itself means the handler runs once per submitted request.
        DeveloperAPI.loggedIn -= LoggedIn;
        Close();
    }

    private void Timeout()
    {
        DeveloperAPI.loggedIn -= LoggedIn;
        // The alert stays open after a timeout so the user can submit again.
        AlertView.Present("Sorry!", "Your connection timedout. Please try again.", null, null, false, string.Empty);
    }

    private void EmailEntered(string email)
    {
        // The entered email goes to the reset request without the blank checks used for log-in.
        DeveloperAPI.Instance.ResetPassword(email);
    }
}
