/*
 * Keeps one persistent connection to a remote step-tracking service. It runs an OAuth
 * authorization-code flow, stores the tokens and their expiry dates in PlayerPrefs, and posts
 * runs, step counts and general exercises as JSON to the activity endpoint. Connect opens the
 * authorization page. ReceivedAuthCode checks the returned state and code, and GetAccessToken
 * exchanges that code; AccessTokenResponse then saves the tokens and raises connectedEvent. Each
 * Post method first stores its arguments as pending work, and if the access token has expired it
 * calls RefreshToken instead, so AccessTokenResponse can replay that post. PostResponse clears the
 * pending work once the server answers without an error description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using BestHTTP;
using dranevel.Localization;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Description: Walgreens API, step names can be found here: http://services.walgreens.com/helpv1/gettingstarted/dai-data-elements.jsp
/// </summary>
public class WalgreensAPI : APIConnection
{

    #region WebConnection

    // OAuth URL's
    private const string AUTH_CODE_URI = "https://www.walgreens.com/oauth/authorize.jsp";

    private const string TOKEN_URI = "https://services.walgreens.com/api/oauthtoken/v1";

    private const string DELETE_URI = "https://services.walgreens.com/api/oauthtoken/delete/v1";

    private const string ACTIVITY_URI = "https://services.walgreens.com/api/steps/activity/v1";

    /// <summary>
    /// Sent as client_secret in the token, refresh and delete requests, and as the apiKey query
    /// parameter on every activity post.
    /// </summary>
    private const string API_KEY = "YOUR_API_KEY";

    /// <summary>
    /// Sent in both the authorization request and the token requests, so the two values have to
    /// stay identical.
    /// </summary>
    private const string REDIRECT_URI = "atft://walgreens.com/";

    // Walgreens specific strings

    private const string BALANCE_API_SCOPE = "steps";

    /// <summary>
    /// Used as client_id in the OAuth requests and as affiliate_id in every activity post body.
    /// </summary>
    private const string CLIENT_ID = "YOUR_CLIENT_ID";

    /// <summary>
    /// The act field for both the code exchange and the refresh request. Disconnect sends its own
    /// act value instead.
    /// </summary>
    private const string ACT_STRING = "getOAuthToken";

    /// <summary>
    /// Sent as the channel field on the token, refresh and delete requests.
    /// </summary>
    private const string MOBILE_CHANNEL = "5";

	
	// Preference saved data keys

	/// <summary>
	/// The name of the object Data will be saved as, along with the "access_token", "access_token_expires_in", "refresh_token", and "refresh_token_expires_in".
	/// </summary>
	private const string DATA_KEY = "SaveData";

	/// <summary>
	/// The token key.
	/// </summary>
	private const string TOKEN_KEY = "access_token";
	
	/// <summary>
	/// The token expire key.
	/// </summary>
	private const string TOKEN_EXPIRE_KEY = "access_token_expires_in";
	
	/// <summary>
	/// The refresh key.
	/// </summary>
	private const string REFRESH_KEY = "refresh_token";
	
	/// <summary>
	/// The refresh expire key.
	/// </summary>
	private const string REFRESH_EXPIRE_KEY = "refresh_token_expires_in";

	/// <summary>
	/// The error code key.
	/// </summary>
	private const string ERROR_CODE_KEY = "error_code";

	/// <summary>
	/// The error key.
	/// </summary>
	private const string ERROR_KEY = "error";
	
	/// <summary>
	/// The error description key.
	/// </summary>
	private const string ERROR_DESCRIPTION_KEY = "error_description";

    /// <summary>
    /// Persisted with the tokens so that Load can restore the connected state without a new
    /// sign-in.
    /// </summary>
    private const string CONNECTED_KEY = "connected";

    /// <summary>
    /// Has two uses: parsing the expiry strings in the token response and formatting each post's
    /// timestamp field.
    /// </summary>
    private const string DATE_FORMAT_STRING = "yyyy-MM-dd HH:mm:ss";

    #endregion

    /// <summary>
    /// Stored in _duration to mean that no general exercise is waiting to be replayed after a token
    /// refresh.
    /// </summary>
    private const int INVALID = -1;
    

    /// <summary>
    /// _attemptingConnection stays true from the moment an auth code is accepted until
    /// AccessTokenResponse finishes, so ReceivedAuthCode ignores repeated callbacks. _updates holds
    /// the update flag of a pending step record.
    /// </summary>
    private bool _connected, _attemptingConnection, _updates, _eventAdded;

    /// <summary>
    /// Both default to DateTime.MinValue until they are loaded or received, so ValidAccessToken is
    /// false and CheckForRefreshToken does nothing.
    /// </summary>
    private DateTime _accessTokenExpirationDate, _refreshTokenExpirationDate;

    /// <summary>
    /// Set by the first instance's Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static WalgreensAPI Instance = null;

    private string _state, _authCode, _accessToken, _refreshToken, _geType;

    /// <summary>
    /// A run held for replay after a token refresh. PostResponse clears it on success.
    /// </summary>
    private FitnessActivity _activity;

    private HealthItem _stepItem;

    /// <summary>
    /// The duration of a pending general exercise, or INVALID when none is pending. Awake must set
    /// it before Load, because the int default of 0 would make AccessTokenResponse replay a general
    /// exercise.
    /// </summary>
    private int _duration;

    /// <summary>
    /// Raised with the current connected flag from Load, from a successful token response and from
    /// a successful disconnect.
    /// </summary>
    public static event Action<bool> connectedEvent;

    [LocalizationKey("ErrorHeader")]
    private string ERROR_HEADER = "Oops!";
    
    [LocalizationKey("NoResponse")]
    private string NO_RESPONSE = "Did not receive a response from Walgreen's servers";

    [LocalizationKey("Exception")]
    private string EXCEPTION = "Received exception: ";

    [LocalizationKey("EmptyData")]
    private string EMPTY_DATA = "Received an empty response.";

    [LocalizationKey("RefreshToken")]
    private string REFRESH_TOKEN_TEXT = "You need to refresh you access token. Please visit the Settings Page.";

    /// <summary>
    /// Connect and RefreshToken overwrite this before any token request sends it, and
    /// CreateRequestDicitonary overwrites it for each post.
    /// </summary>
    private string _transactionId = "1416589386272838";

    #region Monobehaviour Methods

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // Keeps the singleton, and its pending posts, alive across scene loads.
            DontDestroyOnLoad(gameObject);

            // Must come before Load. Load can start a refresh, and its response checks _duration
            // to decide whether to replay a general exercise.
            _duration = INVALID;

            Load();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Runs only on resume, so a token that expired while the app was in the background is
        // refreshed on return.
        if (pause == false)
        {
            CheckForRefreshToken();
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Generates the transaction identifier.
    /// </summary>
    /// <returns>The transaction identifier.</returns>
    private string GenerateTransactionId()
    {

        // Uses local time, matching the local DateTime.Now comparisons used for the token
        // expiries.
        DateTime date = DateTime.Now;

        // Appends year, month, day, hour, minute and second without padding or separators. Because
        // single-digit parts stay one character long, the length of the id varies.
        return date.Year + "" + date.Month + "" + date.Day + "" + date.Hour + "" + date.Minute + "" + date.Second;
    }

    /// <summary>
    /// Generates a random 16 digit OAuth state value.
    /// </summary>
    /// <returns>The state value.</returns>
    private string GenerateState()
    {

        byte[] bytes = new byte[8];
        // Fills the 8 bytes from a cryptographic random source, so the state can't be predicted
        // from earlier values.
        new RNGCryptoServiceProvider().GetBytes(bytes);

        // Reduces the 64-bit value modulo 10^16 and zero-pads it to 16 digits. For example, a
        // remainder of 42 becomes "0000000000000042".
        return (BitConverter.ToUInt64(bytes, 0) % 10000000000000000UL).ToString("D16");
    }

    /// <summary>
    /// Checs to see if the refresh token is expired
    /// </summary>
    private void CheckForRefreshToken()
    {

        // Refreshes only when the access token has expired (now at or after its expiry) and the
        // refresh token is still within its expiry, both bounds inclusive.
        if (_connected)
        {

            DateTime now = DateTime.Now;

            if (now >= _accessTokenExpirationDate && now <= _refreshTokenExpirationDate)
            {

                RefreshToken();
            }
        }
    }
    
    private bool ValidAccessToken()
    {
        
        // Inclusive comparison, so a token is still treated as valid at the exact moment it
        // expires.
        return DateTime.Now <= _accessTokenExpirationDate;
    }

    /// <summary>
    /// Parses the user identifier for a valid GUID.
    /// </summary>
    /// <returns>The user identifier.</returns>
    /// <param name="databaseId">Database identifier.</param>
    private string ParseUserId(string databaseId)
    {

        // Removes every hyphen, so "ab-12-cd" becomes "ab1212cd"... more precisely "ab12cd", and a
        // GUID string loses its dashes.
        return databaseId.Replace("-", string.Empty);
    }

    /// <summary>
    /// Removes the OAuth event.
    /// </summary>
    private void RemoveOAuthEvent()
    {

        // Detaches the handler that Connect added with OAuthManager.AddListener, so a later
        // redirect is not handled twice.
        OAuthManager.receivedAuthCode -= ReceivedAuthCode;
        _eventAdded = false;
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    private void Load()
    {

        //Load setting
        string data = PlayerPrefs.GetString(DATA_KEY, string.Empty);

        // An empty string means nothing was ever saved, and the fields keep their defaults (not
        // connected, MinValue expiry dates).
        if (data != string.Empty)
        {

            Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>;

            if (json.ContainsKey(TOKEN_KEY))
            {

                _accessToken = (string)json[TOKEN_KEY];
            }

            if (json.ContainsKey(REFRESH_KEY))
            {

                _refreshToken = (string)json[REFRESH_KEY];
            }

            if (json.ContainsKey(TOKEN_EXPIRE_KEY))
            {

                // The expiry dates were written by Save with the default DateTime.ToString format,
                // and DateTime.Parse reads them back here.
                _accessTokenExpirationDate = DateTime.Parse((string)json[TOKEN_EXPIRE_KEY]);
            }

            if (json.ContainsKey(REFRESH_EXPIRE_KEY))
            {

                _refreshTokenExpirationDate = DateTime.Parse((string)json[REFRESH_EXPIRE_KEY]);
            }

            Debug.Log(_accessTokenExpirationDate + " " + DateTime.Now);

            if (json.ContainsKey(CONNECTED_KEY))
            {

                _connected = (bool)json[CONNECTED_KEY];
            }

            // Tells listeners about the restored state right away, whether it is connected or not.
            if (connectedEvent != null)
            {

                connectedEvent(_connected);
            }

            // A stored session whose access token has expired is refreshed at startup, as long as
            // the refresh token is still within its expiry.
            CheckForRefreshToken();
        }
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    private void Save()
    {

        var data = new Dictionary<string, object>();
        data.Add(TOKEN_KEY, _accessToken);
        data.Add(REFRESH_KEY, _refreshToken);
        // Written with the default ToString format; Load reads the value back with DateTime.Parse.
        data.Add(TOKEN_EXPIRE_KEY, _accessTokenExpirationDate.ToString());
        data.Add(REFRESH_EXPIRE_KEY, _refreshTokenExpirationDate.ToString());
        data.Add(CONNECTED_KEY, _connected);

        // All fields go into one JSON string under DATA_KEY, so each Save replaces the whole
        // stored record.
        PlayerPrefs.SetString(DATA_KEY, Json.Serialize(data));
        PlayerPrefs.Save();
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Start the process of connecting with Walgreen's
    /// </summary>
    public void Connect()
    {

        // Registers ReceivedAuthCode before the page opens. ReceivedAuthCode unsubscribes itself
        // through RemoveOAuthEvent.
        OAuthManager.AddListener(ReceivedAuthCode);

        UriString uri = new UriString(AUTH_CODE_URI);
        uri.AddFirstField("client_id", CLIENT_ID);
        uri.AddField("response_type", "code");
        uri.AddField("scope", BALANCE_API_SCOPE);
        uri.AddField("redirect_uri", REDIRECT_URI);
        // Stored in a field because GetAccessToken later sends the same transaction id with the
        // code exchange.
        _transactionId = GenerateTransactionId();
        uri.AddField("transaction_id", _transactionId);
        // Stored so that ReceivedAuthCode can reject a redirect whose state differs from this
        // request's state.
        _state = GenerateState();
        uri.AddField("state", _state);

        OAuthManager.RequestAuthCode(uri.ToString());
    }

    /// <summary>
    /// Disconnects from walgreens.
    /// </summary>
    public void Disconnect()
    {

        Debug.Log("Disconnect");

        // The outcome is handled in DisconnectResponse. Local tokens are cleared only after the
        // server reports success.
        var newrequest = new HTTPRequest(new Uri(DELETE_URI), HTTPMethods.Post, DisconnectResponse);
        newrequest.AddField("client_id", CLIENT_ID);
        newrequest.AddField("client_secret", API_KEY);
        newrequest.AddField("token", _accessToken);
        newrequest.AddField("transaction_id", GenerateTransactionId());
        newrequest.AddField("channel", MOBILE_CHANNEL);
        newrequest.AddField("act", "deactivateToken");                
        newrequest.Send();
    }

    private void GetAccessToken()
    {
        Debug.Log("Getting Access Token " + DateTime.Now);

        var newrequest = new HTTPRequest(new Uri(TOKEN_URI), HTTPMethods.Post, AccessTokenResponse);
        newrequest.AddField("grant_type", "authorization_code");
        newrequest.AddField("client_id", CLIENT_ID);
        newrequest.AddField("client_secret", API_KEY);        
        // _authCode and _state are set by ReceivedAuthCode just before this call.
        newrequest.AddField("code", _authCode);
        newrequest.AddField("redirect_uri", REDIRECT_URI);
        newrequest.AddField("transaction_id", _transactionId);
        newrequest.AddField("channel", MOBILE_CHANNEL);
        newrequest.AddField("act", ACT_STRING);
        newrequest.AddField("state", _state);
        newrequest.Send();
    }

    private void RefreshToken()
    {
        Debug.Log("Refreshing Access Token");

        // Shares AccessTokenResponse with the code exchange, so a refresh also saves the new
        // tokens and replays any pending post.
        var newrequest = new HTTPRequest(new Uri(TOKEN_URI), HTTPMethods.Post, AccessTokenResponse);
        // REFRESH_KEY serves both as the grant_type value and as the parameter name for the
        // refresh token.
        newrequest.AddField("grant_type", REFRESH_KEY);
        newrequest.AddField("client_id", CLIENT_ID);
        newrequest.AddField("client_secret", API_KEY);
        newrequest.AddField(REFRESH_KEY, _refreshToken);
        newrequest.AddField("redirect_uri", REDIRECT_URI);
        _transactionId = GenerateTransactionId();
        newrequest.AddField("transaction_id", _transactionId);
        newrequest.AddField("channel", MOBILE_CHANNEL);
        newrequest.AddField("act", ACT_STRING);
        newrequest.Send();
    }

    /// <summary>
    /// Parese the Access Toke Response
    /// </summary>
    /// <param name="request">Request.</param>
    /// <param name="response">Response.</param>
    private void AccessTokenResponse(HTTPRequest request, HTTPResponse response)
    {

        // LoadAlert.Done runs whatever the result. When response is null, the method only resets
        // _attemptingConnection.
        HandleResponse(request, response);
        LoadAlert.Instance.Done();

        if (response != null)
        {

            string text = response.DataAsText;

            if (!string.IsNullOrEmpty(text))
            {

                Dictionary<string, object> json = Json.Deserialize(text) as Dictionary<string, object>;

                // Check for error code
                if (json.ContainsKey(ERROR_CODE_KEY))
                {

                    string description = string.Empty;

                    if (json.ContainsKey(ERROR_DESCRIPTION_KEY))
                    {

                        description = (string)json[ERROR_DESCRIPTION_KEY];
                    }

                    // Presents the server's error code as the title and its description, or an
                    // empty string, as the message. No token fields are changed.
                    AlertView.Present((string)json[ERROR_CODE_KEY] + " Error", description);
                }
                else
                {

                    if (json.ContainsKey(TOKEN_KEY))
                    {

                        _accessToken = (string)json[TOKEN_KEY];
                    }

                    if (json.ContainsKey(REFRESH_KEY))
                    {

                        _refreshToken = (string)json[REFRESH_KEY];
                    }

                    CultureInfo provider = CultureInfo.InvariantCulture;
                    DateTimeStyles styles = DateTimeStyles.AllowWhiteSpaces;

                    if (json.ContainsKey(TOKEN_EXPIRE_KEY))
                    {

                        // The string must match DATE_FORMAT_STRING exactly, with invariant
                        // culture. If parsing fails, TryParseExact sets the field to
                        // DateTime.MinValue, which makes the token count as expired.
                        DateTime.TryParseExact((string)json[TOKEN_EXPIRE_KEY], DATE_FORMAT_STRING, provider, styles, out _accessTokenExpirationDate);
                    }
                    if (json.ContainsKey(REFRESH_EXPIRE_KEY))
                    {

                        DateTime.TryParseExact((string)json[REFRESH_EXPIRE_KEY], DATE_FORMAT_STRING, provider, styles, out _refreshTokenExpirationDate);
                    }

                    
                    // Set even when the response lacked token keys, because any response without
                    // error_code is taken as success.
                    _connected = true;

                    if (connectedEvent != null)
                    {

                        connectedEvent(_connected);
                    }

                    // Saves before replaying, so the new tokens are persisted even if the replayed
                    // post fails.
                    Save();

                    // Only one pending post is replayed, with priority run, then step record, then
                    // general exercise. The others stay stored.
                    if (_activity != null)
                    {

                        PostRun(_activity);
                    }
                    else if (_stepItem != null)
                    {

                        PostStepRecord(_stepItem, _updates);
                    }
                    else if (_duration != INVALID)
                    {

                        PostGeneralExercise(_geType, _duration);
                    }
                }
            }
            else
            {

                AlertView.Present(ERROR_HEADER, EXCEPTION + response.StatusCode);
            }
        }

        // Reset on every path so that a later auth redirect can be processed.
        _attemptingConnection = false;
    }

    /// <summary>
    /// Disconnect response from SERVER
    /// </summary>
    /// <param name="request">Request.</param>
    /// <param name="response">Response.</param>
    private void DisconnectResponse(HTTPRequest request, HTTPResponse response)
    {

        HandleResponse(request, response);

        if (response != null)
        {

            string text = response.DataAsText;

            if (text != null)
            {

                Debug.Log(response.DataAsText);

                Dictionary<string, object> json = Json.Deserialize(text) as Dictionary<string, object>;

                // Check for error code
                if (json.ContainsKey(ERROR_CODE_KEY))
                {

                    AlertView.Present(ERROR_HEADER, (string)json[ERROR_KEY]);
                }
                else
                {

                    // Clears the session locally and sets the expiry dates to MinValue, so no
                    // refresh is tried afterwards and every post returns early while _connected is
                    // false.
                    _accessToken = string.Empty;
                    _refreshToken = string.Empty;
                    _accessTokenExpirationDate = DateTime.MinValue;
                    _refreshTokenExpirationDate = DateTime.MinValue;
                    _connected = false;

                    if (connectedEvent != null)
                    {

                        connectedEvent(_connected);
                    }

                    Save();
                }
            }
            else
            {

                AlertView.Present(ERROR_HEADER, EXCEPTION + response.StatusCode);
            }
        }
        else
        {

            AlertView.Present(ERROR_HEADER, NO_RESPONSE);
        }
    }
    
    /// <summary>
    /// Post a new run to Walgreen's server.
    /// </summary>
    /// <param name="activity">Activity.</param>
    public void PostRun(FitnessActivity activity)
    {

        Debug.Log("Posting a run");

        // When not connected, nothing is stored or sent and the run is dropped.
        if (!_connected)
        {

            return;
        }

        // Stored before the token check so that AccessTokenResponse can resend the run after a
        // refresh.
        _activity = activity;

        if (!ValidAccessToken())
        {

            // Sends no post now. The run goes out only when the refresh response arrives.
            RefreshToken();
            return;
        }

        HTTPRequest newrequest = CreateBasePostRequest();

        var valueDic = new Dictionary<string, object>();
        valueDic.Add("duration", activity.Duration);
        // Converts Total_distance through Helper.GenerateDisplayDistance with false and sends the
        // result as a float.
        valueDic.Add("distance", (float)Helper.GenerateDisplayDistance(activity.Total_distance, false));
        
        var req = new Dictionary<string, object>();
        var creates = new List<Dictionary<string, object>>();
        // Produces {"creates":[{request fields..., "data":[{"id", "type":"running",
        // "device_tracked":"true", "timestamp", "value":{"duration", "distance"}}]}]}.
        creates.Add(MergeDictionaries(CreateRequestDicitonary(), CreateFieldDictionary(activity.UID, "running", "true", DateTime.Now), valueDic));
        req.Add("creates", creates);

        byte[] data = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(req));

        newrequest.RawData = data;
        Debug.Log("url: " + ACTIVITY_URI);
        newrequest.Send();
    }
    
    /// <summary>
    /// Posts a new step record to Walgrens
    /// </summary>
    /// <param name="stepsRecord">Steps record.</param>
    public void PostStepRecord(HealthItem stepsRecord, bool update = false)
    {

        Debug.Log("Posting a new step record");

        if (!_connected)
        {

            return;
        }

        _stepItem = stepsRecord;
        // Stored together with the record, so a replay after a refresh keeps create versus update.
        _updates = update;

        if (!ValidAccessToken())
        {

            RefreshToken();
            return;
        }

        HTTPRequest newrequest = CreateBasePostRequest();

        var req = new Dictionary<string, object>();
        var updates = new List<Dictionary<string, object>>();
        // Passes the count as an int, which selects the object overload of MergeDictionaries.
        // "value" becomes a plain number instead of a nested object.
        updates.Add(MergeDictionaries(CreateRequestDicitonary(), CreateFieldDictionary(stepsRecord.UID, "total_steps", "true", DateTime.Now), (int)stepsRecord.Value));
        // Chooses the top-level key "updates" or "creates". The list holds one entry either way.
        req.Add(update ? "updates" : "creates", updates);

        byte[] data = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(req));

        newrequest.RawData = data;
        Debug.Log("url: " + ACTIVITY_URI);
        newrequest.Send();
    }

    public void PostGeneralExercise(string type, int duration)
    {

        Debug.Log("Posting a new general exercise");

        if (!_connected)
        {

            return;
        }

        _geType = type;
        // Stores the duration the caller passed, before any substitution. A caller duration of -1
        // equals INVALID, so it is never replayed after a refresh.
        _duration = duration;

        if (!ValidAccessToken())
        {

            RefreshToken();
            return;
        }

        if (duration <= 0)
        {

            // A zero or negative duration is sent as 60. The stored _duration keeps the original
            // value, and a replay applies the same substitution again.
            duration = 60;
        }

        HTTPRequest newrequest = CreateBasePostRequest();

        var valueDic = new Dictionary<string, object>();
        valueDic.Add("duration", duration);
        valueDic.Add("type", type);
        
        var req = new Dictionary<string, object>();
        var creates = new List<Dictionary<string, object>>();
        // Uses a new GUID for each post, so a replay after a refresh sends a different id.
        creates.Add(MergeDictionaries(CreateRequestDicitonary(), CreateFieldDictionary(Guid.NewGuid().ToString(), "general_exercise", "false", DateTime.Now), valueDic));
        req.Add("creates", creates);

        Debug.Log("url: " + ACTIVITY_URI);
        
        byte[] data = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(req));
        newrequest.RawData = data;        
        newrequest.Send();
    }

    #endregion    

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this <see cref="WalgreensAPI" /> is connected.
    /// </summary>
    /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
    public bool Connected { get { return _connected; } }

    #endregion

    #region Post Helpers
    /// <summary>
    /// Chosen when the value is a dictionary. It adds "value" to the field dictionary (mutating the
    /// caller's object), copies all request keys into a new dictionary, and adds "data" as a
    /// one-item list holding the field.
    /// </summary>
    private Dictionary<string, object> MergeDictionaries(Dictionary<string, object> request, Dictionary<string, object> field, Dictionary<string, object> value)
    {
        field.Add("value", value);

        Dictionary<string, object> dic = new Dictionary<string, object>();
        foreach (KeyValuePair<string, object> pair in request)
        {

            dic.Add(pair.Key, pair.Value);
        }
        var data = new List<Dictionary<string, object>>();
        data.Add(field);
        dic.Add("data", data);

        return dic;
    }

    /// <summary>
    /// The same merge for a value that is not a dictionary, such as the int step count. A duplicate
    /// "value" key in the field dictionary would make Add throw.
    /// </summary>
    private Dictionary<string, object> MergeDictionaries(Dictionary<string, object> request, Dictionary<string, object>field, object value)
    {
        field.Add("value", value);

        Dictionary<string, object> dic = new Dictionary<string, object>();
        foreach(KeyValuePair<string,object> pair in request)
        {

            dic.Add(pair.Key, pair.Value);
        }
        var data = new List<Dictionary<string, object>>();
        data.Add(field);
        dic.Add("data", data);

        return dic;
    }

    private Dictionary<string, object> CreateRequestDicitonary()
    {
        var reqDictionary = new Dictionary<string, object>();
        reqDictionary.Add(TOKEN_KEY, _accessToken);
        reqDictionary.Add("affiliate_id", CLIENT_ID);
        // Each call overwrites _transactionId, so every post carries the current time's id.
        _transactionId = GenerateTransactionId();
        reqDictionary.Add("transaction_id", _transactionId);
        
        reqDictionary.Add("date", DateTimeExtensions.YYYYMMDDString(DateTime.Now));
        // Reads LanlevexFitUser.CurrentUser, which therefore must be set before any post. The id
        // is sent with its hyphens removed.
        reqDictionary.Add("user_device_id", ParseUserId(LanlevexFitUser.CurrentUser.UserId));
        reqDictionary.Add("manufacturer_name", "Lanlevex");

        string device = string.Empty;
        if(Application.platform == RuntimePlatform.Android)
        {

            device = "LanlevexFit Android";
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {

            device = "LanlevexFit iOS";
        }

        // Stays an empty string on platforms other than Android and iOS, such as the editor.
        reqDictionary.Add("device_name", device);
        return reqDictionary;
    }

    private Dictionary<string, object> CreateFieldDictionary(string uid, string type, string deviceTracked, DateTime date)
    {
        Dictionary<string, object> fieldDictionary = new Dictionary<string, object>();
        fieldDictionary.Add("id", uid);
        fieldDictionary.Add("type", type);
        fieldDictionary.Add("device_tracked", deviceTracked);
        // Formatted with DATE_FORMAT_STRING, the same format used to parse token expiries.
        fieldDictionary.Add("timestamp", date.ToString(DATE_FORMAT_STRING));

        return fieldDictionary;
    }

    private HTTPRequest CreateBasePostRequest()
    {

        // The API key goes in the query string. The body is set afterwards through RawData by each
        // Post method.
        return new HTTPRequest(new Uri(ACTIVITY_URI + "?apiKey=" + API_KEY), HTTPMethods.Post, PostResponse);
    }

    private void PostResponse(HTTPRequest request, HTTPResponse response)
    {
        HandleResponse(request, response);

        if (response != null)
        {

            Debug.Log("Response: " + response.DataAsText);

            // Parsed without any check for an empty body. Success is inferred only from the
            // absence of error_description.
            JsonObject json = new JsonObject(response.DataAsText);

            if (json.HasField(ERROR_DESCRIPTION_KEY))
            {

                // On error all pending posts are kept, so the next successful token response can
                // replay them.
                AlertView.Present(ERROR_HEADER, (string)json.GetField(ERROR_DESCRIPTION_KEY));
            }
            else
            {

                // Clears every pending kind, not only the one just posted, so pending posts are
                // not replayed after a later refresh.
                if (_activity != null)
                {

                    _activity = null;
                }

                if (_duration != INVALID)
                {

                    _duration = INVALID;
                    // Resetting _duration to INVALID stops AccessTokenResponse from replaying this
                    // exercise.
                    _geType = string.Empty;
                }

                if (_stepItem != null)
                {

                    _stepItem = null;
                }
            }
        }
        else
        {

            AlertView.Present(ERROR_HEADER, NO_RESPONSE);
        }
    }
    #endregion

    #region OAuth Events
    /// <summary>
    /// Received the Athentication Code and handle it.
    /// </summary>
    /// <param name="response"></param>
    private void ReceivedAuthCode(string response)
    {

        // Ignores redirects that arrive while a code exchange is still in progress.
        if (_attemptingConnection)
        {

            return;
        }

        _attemptingConnection = true;
        Debug.Log("Auth Token Response " + DateTime.Now);

        RemoveOAuthEvent();

        UriRedirect redirect = new UriRedirect(response);

        if (redirect.ContainsField("code"))
        {

            // Rejects the redirect if the state is missing, no state was generated, or the two
            // differ, so only the redirect for this Connect call is accepted.
            if (!redirect.ContainsField("state") || string.IsNullOrEmpty(_state) || redirect["state"] != _state)
            {

                _attemptingConnection = false;
                AlertView.Present("Error", "The sign-in response did not match this connection request.", null, null, true);
            }
            else if (redirect["code"] != "access_denied")
            {

                LoadAlert.Instance.StartLoad("Finishing Connect");

                _authCode = redirect["code"];
                _state = redirect["state"];

                GetAccessToken();

                GoogleAnalyticsUtility.RegisterConnection("Walgreens");
            }
            else
            {

                _attemptingConnection = false;
                AlertView.Present("Denied", "You were denied access to the Walgreen's servers.", null, null, true);
            }
        }
        else
        {

            _attemptingConnection = false;
            // Redirects without a code are reported using their error field.
            AlertView.Present("Error", "Received the following error: " + redirect[ERROR_KEY], null, null, true);
        }
    }
    
    #endregion
}
