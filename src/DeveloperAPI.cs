using MiniJSON;
using BestHTTP;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Developer API
/// </summary>
public class DeveloperAPI : APIConnection
{
    #region Constants
    /// <summary>The base URl.</summary>
    private const string BASE_URI = "https://fitness-api.example/";
    /// <summary>The sign up endpoint</summary>
    private const string SIGN_UP_ENDPOINT = "sign_up";
    /// <summary>The sign in endpoint</summary>
    private const string SIGN_IN_ENDPOINT = "sign_in";
    /// <summary>The password reset endpoint</summary>
    private const string RESET_ENDPOINT = "password_resets";
    /// <summary>The test data endpoint</summary>
    private const string TEST_DATA_ENDPOINT = "test_response";
    /// <summary>The test errors endpoint</summary>
    private const string TEST_ERRORS_ENDPOINT = "test_errors";
    /// <summary>The content length key.</summary>
    private const string CONTENT_LENGTH = "Content-Length";
    /// <summary>The auth token key.</summary>
    public const string TOKEN_KEY = "token";
    /// <summary>The identity Id key.</summary>
    public const string IDENTITY_KEY = "identity_id";
    /// <summary>The errors key.</summary>
    private const string ERRORS_KEY = "errors";
    /// <summary>The email key.</summary>
    private const string EMAIL_FIELD = "email";
    /// <summary>The password key.</summary>
    private const string PASSWORD_FIELD = "password";
    /// <summary>The data key.</summary>
    private const string DATA_KEY = "developer_data";
    #endregion

    #region Static Variables
    /// <summary>The singleton instance.</summary>
    public static DeveloperAPI Instance = null;

    // Event delegates
    /// <summary>
    /// Occurs when logged in.
    /// </summary>
    public static event Action<string> loggedIn;
    /// <summary>
    /// Occurs when logged out.
    /// </summary>
    public static event Action loggedOut;
    #endregion

    #region Variables
    /// <summary>Are we logged in?</summary>
    private bool _loggedIn = false;
    /// <summary>Is this a sigup request?</summary>
    private bool _signUp = false;
    /// <summary>The email.</summary>
    private string _email = null;
    /// <summary>The password.</summary>
    private string _password = null;
    /// <summary>The authentication token.</summary>
    private string _token = null;
    /// <summary>The identity Id.</summary>
    private string _identityId = null;
    #endregion

    #region Accessors
    /// <summary>
    /// Gets a value indicating whether the user is logged in.
    /// </summary>
    /// <value><c>true</c> if logged in; otherwise, <c>false</c>.</value>
    public bool LoggedIn
    {
        get
        {
            return _loggedIn;
        }
    }

    /// <summary>
    /// Gets the email.
    /// </summary>
    /// <value>The email.</value>
    public string Email
    {
        get
        {
            return _email;
        }
    }
    #endregion

    #region MonoBehaviours Callbacks
    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
        // Singleton pattern - if we don't already have an instance of this, set it
        // to this and load any data
        if (DeveloperAPI.Instance == null)
        {
            // First time running, create and save
            DeveloperAPI.Instance = this;
            // Load runs only for the first instance, so the stored email, password and identity id
            // are restored once and a duplicate object never overwrites them.
            Load();

            // This keeps the singleton alive across scene loads, and the else branch destroys any
            // copy that a later scene brings in.
            GameObject.DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroy any duplicates
            GameObject.DestroyImmediate(gameObject);
        }
    }
    #endregion

    #region Public Members
    /// <summary>
    /// Creates a new user account
    /// </summary>
    /// <param name="email">The user's email.</param>
    /// <param name="password">The user's password.</param>
    public void SignUp(string email, string password)
    {
        // The credentials are kept in fields because AppenLoginBody and CreateLogin read them from
        // there, and a later successful response saves them.
        _email = email;
        _password = password;

        // Sign up and sign in both pass LoginResponse as the callback, so they share the same
        // success and error handling.
        HTTPRequest request = new HTTPRequest(new Uri(BASE_URI + SIGN_UP_ENDPOINT), HTTPMethods.Post, LoginResponse);

        // Append the body of the message
        AppenLoginBody(ref request);
        request.Send();
    }

    /// <summary>
    /// Signs the user in with their login credentials.
    /// </summary>
    /// <param name="email">The email.</param>
    /// <param name="password">The password.</param>
    public void SignIn(string email, string password)
    {
        _email = email;
        _password = password;

        HTTPRequest request = new HTTPRequest(new Uri(BASE_URI + SIGN_IN_ENDPOINT), HTTPMethods.Post, LoginResponse);

        // Append the body of the message
        AppenLoginBody(ref request);
        request.Send();
    }

    /// <summary>
    /// Connect to LanlevexFit DevAPI.
    /// </summary>
    public void Connect()
    {
        // Proceed to sending login callback
        SendLoggedIn();
    }

    /// <summary>
    /// Signs the user out.
    /// </summary>
    public void SignOut()
    {
        // With the identity id now empty, Save leaves it out, and the next Load keeps _loggedIn
        // false.
        _email = _password = _identityId = _token = string.Empty;
        _loggedIn = false;
        Save();

        if (loggedOut != null)
        {
            loggedOut();
        }
    }

    /// <summary>
    /// Sends a password reset request
    /// </summary>
    /// <param name="email">The email address to reset the password for.</param>
    public void ResetPassword(string email)
    {
        HTTPRequest request = new HTTPRequest(new Uri(BASE_URI + RESET_ENDPOINT), HTTPMethods.Post, PasswordResponse);
        request.AddField(EMAIL_FIELD, email);
        request.Send();
    }
    #endregion

    #region Private Members
    /// <summary>
    /// Sends the logged in callback.
    /// </summary>
    private void SendLoggedIn()
    {
        // The login type is set before the listeners run, so handlers already see the developer
        // login.
        LanlevexFitUser.CurrentUser.SetLogin(Login.DEVELOPER);
        if (loggedIn != null)
        {
            // Listeners may receive a null or empty id when Connect is called before any
            // successful login.
            loggedIn(_identityId);
        }
    }

    /// <summary>
    /// Appends the body with the login credentials
    /// </summary>
    /// <param name="request">The request.</param>
    public void AppenLoginBody(ref HTTPRequest request)
    {
        // This reads the stored fields, so callers must assign _email and _password before
        // building the request.
        request.AddField(EMAIL_FIELD, _email);
        request.AddField(PASSWORD_FIELD, _password);
    }
    #endregion

    #region DevAPI Functions
    /// <summary>
    /// Creates the login for network.
    /// </summary>
    /// <returns>The login.</returns>
    public WWW CreateLogin()
    {
        WWWForm form = new WWWForm();
        form.AddField(EMAIL_FIELD, _email);
        form.AddField(PASSWORD_FIELD, _password);

        return new WWW(BASE_URI + SIGN_IN_ENDPOINT, form);
    }
    #endregion

    #region Saving
    /// <summary>
    /// Load this instance.
    /// </summary>
    private void Load()
    {
        // Load player prefs string
        string json = PlayerPrefs.GetString(DATA_KEY, string.Empty);
        // When the stored string is empty or missing, every field keeps its default and _loggedIn
        // stays false.
        if (!string.IsNullOrEmpty(json))
        {
            JsonObject obj = new JsonObject(json);
            if (obj.HasField(EMAIL_FIELD))
            {
                _email = obj.GetField<string>(EMAIL_FIELD);
            }
            if (obj.HasField(PASSWORD_FIELD))
            {
                _password = obj.GetField<string>(PASSWORD_FIELD);
            }
            // The logged-in state comes only from a stored identity id, never from the email or
            // password.
            if (obj.HasField(IDENTITY_KEY))
            {
                _identityId = obj.GetField<string>(IDENTITY_KEY);
                _loggedIn = true;
            }
        }
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    private void Save()
    {
        // Create JSON data
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(EMAIL_FIELD, _email);
        data.Add(PASSWORD_FIELD, _password);
        // The id is written only when it is non-empty, because Load treats its presence as being
        // logged in.
        if (!string.IsNullOrEmpty(_identityId)) data.Add(IDENTITY_KEY, _identityId);

        PlayerPrefs.SetString(DATA_KEY, Json.Serialize(data));
        PlayerPrefs.Save();
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Passwords request response.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="response">The response.</param>
    private void PasswordResponse(HTTPRequest request, HTTPResponse response)
    {
        // Any state other than Finished gets the same generic message as a failing status code.
        if (request.State == HTTPRequestStates.Finished)
        {
            if (response.IsSuccess)
            {
                AlertView.Present("Success!", "We've sent you an email with a link to reset your password.");
            }
            else
            {
                AlertView.Present("Sorry!", "An error occured. Please try again later.");
            }
        }
        else
        {
            AlertView.Present("Sorry!", "An error occured. Please try again later.");
        }
    }

    /// <summary>
    /// Login response.
    /// </summary>
    /// <param name="request">The original request.</param>
    /// <param name="response">The response from the server.</param>
    private void LoginResponse(HTTPRequest request, HTTPResponse response)
    {
        HandleResponse(request, response);
    }

    /// <summary>
    /// Handles the success of the connection.
    /// </summary>
    /// <param name="request">The request to the endpoint.</param>
    /// <param name="response">The response from the endpoint.</param>
    protected override void OnSuccess(HTTPRequest request, HTTPResponse response)
    {
        base.OnSuccess(request, response);

        // Cast response to JSON
        JsonObject json = new JsonObject(response.DataAsText);

        // Get fields
        if (json.HasField(IDENTITY_KEY))
        {
            // If the body has no identity id, the previous one is kept, saved and reported to
            // listeners.
            _identityId = json.GetField<string>(IDENTITY_KEY);
        }

        // Save any new information
        Save();

        // Set as logged in
        _loggedIn = true;

        // Proceed to sending login callback
        SendLoggedIn();
    }

    /// <summary>
    /// Raises the finished with error event.
    /// </summary>
    /// <param name="request">Request.</param>
    /// <param name="response">Response.</param>
    protected override void OnFinishedWithError(HTTPRequest request, HTTPResponse response)
    {
        base.OnFinishedWithError(request, response);

        // The loading alert is closed before any error alert is presented.
        LoadAlert.Instance.Done();

        // Check for specific code
        if (response.StatusCode == 401)
        {
            // Incorrect username and password
            AlertView.Present("Sorry!", "You entered an incorrect login or password. Please try again.");
        }
        else
        {
            // Otherwise we have some other error
            JsonObject json = new JsonObject(response.DataAsText);
            // A non-401 error whose body has no errors field shows no alert at all.
            if (json.HasField(ERRORS_KEY))
            {
                // Get the errors dictionary
                Dictionary<string, object> errors = json.GetField<Dictionary<string, object>>(ERRORS_KEY);

                /* Email handling */
                string errorString = string.Empty;
                // Only email and password errors are shown and other keys are ignored. If neither
                // key is present, the alert body is empty.
                if (errors.ContainsKey(EMAIL_FIELD))
                {
                    errorString += "Email: ";

                    // Get the errors as a list of string
                    List<object> msgs = errors[EMAIL_FIELD] as List<object>;

                    // Add them to the string separated by commas
                    for (int i = 0; i < msgs.Count; ++i)
                    {
                        // For example, ["is invalid", "is taken"] becomes "Email: is invalid, is
                        // taken".
                        errorString += (string)msgs[i];
                        // A separator goes only between entries, never after the last one.
                        if (i + 1 < msgs.Count)
                        {
                            errorString += ", ";
                        }
                    }
                }

                /* Password handling */
                if (errors.ContainsKey(PASSWORD_FIELD))
                {
                    // The password section starts on a new line, so without email errors the text
                    // begins with a newline.
                    errorString += "\nPassword: ";

                    // Get the errors as a list of string
                    List<object> msgs = errors[PASSWORD_FIELD] as List<object>;

                    // Add them to the string separated by commas
                    for (int i = 0; i < msgs.Count; ++i)
                    {
                        errorString += (string)msgs[i];
                        if (i + 1 < msgs.Count)
                        {
                            errorString += ", ";
                        }
                    }
                }


                AlertView.Present("Error(s) with Login!", errorString);
            }
        }
    }
    #endregion
}
