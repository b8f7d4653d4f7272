/*
 * An alert for creating a username. When a user is created it either asks for a username or loads
 * the main view. On submit it checks the name with AWSBinding before setting it. The flow is
 * UserCreated → GetUserName → Present, then SetUserName → CheckExistingUsername → Exists → SetName
 * → UsernameCreated, which closes the alert. The static members act on the instance registered in
 * Init.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.UI;

public class UserNameView : UIAlert {

    public Text _titleText;
    public Text _messageText;
    public Text _confirmText;
    public UIText _errorText;
    public UIInputField UserNameInput;
    /// <summary>
    /// Reads the input of the registered instance, so it needs Init to have run first.
    /// </summary>
    public static string InputValue { get { return instance.UserNameInput.Text; } }
    public Loader _loader;
    static UserNameView instance;

    [LocalizationKey("InputPlaceholder")]
    string INPUT_PLACEHOLDER_TEXT = string.Empty;
    [LocalizationKey("Confirm")]
    string CONFIRM_TEXT = "CONFIRM";
    [LocalizationKey("UsernameExistsError")]
    string USERNAME_EXISTS_ERROR = "Username Already Exists";
    [LocalizationKey("AlertHeader")]
    string ALERT_HEADER = "Create a Username";
    [LocalizationKey("AlertBody")]
    string ALERT_BODY = "Enter a username";
    
    protected override void Init () 
    {
        base.Init ();

        if (instance == null) 
        { 
            instance = this; 
        }
        
        // Both handlers are removed in CleanUp. GetUserName also removes itself after the first
        // UserCreated.
        LanlevexFitUser.UserCreated += GetUserName;
        AWSBinding.UsernameCreated += UsernameCreated;
    }
    
    protected override void CleanUp()
    {
        base.CleanUp();

        LanlevexFitUser.UserCreated -= GetUserName;
        AWSBinding.UsernameCreated -= UsernameCreated;
    }

    public static void Present(string title, string message)
    {
        instance._titleText.text = title;
        instance._messageText.text = message;
        instance.Open ();
    }
    
    public void SetUserName()
    {
        // Empty or space-only input is rejected before any network call, and the loader is not
        // started.
        if (string.IsNullOrEmpty(InputValue) || Helper.CheckIfSpaces(InputValue)) 
        {
            AlertView.Present("Sorry!", "Please input some text.", null, null, false, string.Empty);
            return;
        }

        // The loader keeps running until Exists reports a taken name or UsernameCreated arrives.
        _loader.Start(null);
        AWSBinding.Instance.CheckExistingUsername(InputValue, Exists);
    }

    void GetUserName(string displayAlert)
    {
        LanlevexFitUser.UserCreated -= GetUserName;
        LoadAlert.Instance.Done();

        // This is an ordinal string comparison with "True". Any other value, even lowercase
        // "true", takes the load path.
        if (displayAlert == bool.TrueString)
        {
            Present(ALERT_HEADER, ALERT_BODY);
        }
        else
        {
            MainViewController.BeginLoad();
            MainViewController.LoadMain();
        }
    }

    void Exists(bool exists)
    {
        if (!exists)
        {
            _errorText.Deactivate();
            // The name is free: the error is hidden, and the loader keeps running until
            // UsernameCreated.
            AWSBinding.Instance.SetName(InputValue);
        }
        else
        {
            // The name is taken: the loader stops and the error is shown, while the alert stays
            // open for another try.
            _loader.Done();
            _errorText.Activate();
        }
    }
    
    void UsernameCreated()
    {
        _loader.Done();
        Close();

        // Only users whose WasGuest is false go on to the main view here. For others the alert
        // just closes.
        if (!LanlevexFitUser.CurrentUser.WasGuest)
        {
            MainViewController.LoadMain();
        }
    }

    void LanguageChanged()
    {
        _confirmText.text = CONFIRM_TEXT;
        _errorText.Text = USERNAME_EXISTS_ERROR;
        UserNameInput.PlaceholderText = INPUT_PLACEHOLDER_TEXT;
    }
}
