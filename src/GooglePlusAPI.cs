/*
 * Handles Google OAuth sign-in as a persistent singleton. Connect reuses a saved access token
 * while it is still valid, refreshes an expired one, or opens an embedded web view at the
 * authorization page with a random state value. Web view load events catch the redirect that
 * carries code= or error=, check its state, and exchange the code at the token endpoint, first
 * fetching the OpenID discovery document so the endpoint URLs are current. AccessTokenResponse
 * stores the tokens and their expiry, saves them as JSON in PlayerPrefs and raises connectedEvent
 * and loggedIn. Disconnect revokes the token and clears the stored state.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using MiniJSON;
using BestHTTP;

public class GooglePlusAPI : APIConnection
{

	#region Constants

	private const string DISCOVERY_URI = "https://accounts.google.com/.well-known/openid-configuration";
	private const string CLIENT_ID = "YOUR_CLIENT_ID";
	private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";
	private const string PROJECT_NUMBER = "YOUR_PROJECT_NUMBER";
	private const string BASE_URI = "https://www.googleapis.com/fitness/v1/";
	private const string REDIRECT_URI = "http://localhost";
	private const string PERMISSION = "https://www.googleapis.com/auth/userinfo.email";
	
	private const string CONTENT_TYPE = "application/json";
	private const string CONTENT_LENGTH = "Content-Length";
	private const string JAVASCRIPT_TITLE = "document.title";
	private const string DATA_KEY = "GooglePlusData";
	private const string EXPIRES_KEY = "expires_in";
	private const string EXPIRE_DATE = "expire_date";
	private const string ERROR_KEY = "error";
	private const string REFRESH_KEY = "refresh_token";
	private const string TOKEN_KEY = "access_token";
	private const string CONNECTED_KEY = "connected";
	private const string ID_KEY = "id_token";
	private const string STATE_KEY = "state";
	/// <summary>
	/// Seconds between the repeating CheckForRefreshToken calls, which is 50 minutes.
	/// </summary>
	private const float REFRESH_CHECK = 3000f;
	
	private const int NANOSECOND = 1000000000;
	private const int MILLISECOND = 1000;
	public enum ActivityType
	{
		UNKNOWN = 4,
		WALKING = 7,
		RUNNING = 8,
		ELLIPTICAL = 25,
		STRENGTH_TRAINING = 80,
		TREADMILL = 88
	}

	#endregion

	/// <summary>
	/// Set by the first Awake; any later instance destroys itself.
	/// </summary>
	public static GooglePlusAPI Instance = null;
	[dranevel.Localization.LocalizationKey("ErrorHeader")]
	private string ERROR_HEADER = "Oops!";
	[dranevel.Localization.LocalizationKey("ErrorBody")]
	private string ERROR_BODY = "An error occurred while posting your activity.";	
	
	public UniWebView WebView;
	/// <summary>
	/// Loaded from PlayerPrefs, then set by token and revoke responses; Connect branches on it.
	/// </summary>
	private bool _connected = false;
	private bool _hasURLs = false;
	/// <summary>
	/// True while the sign-in page is on screen; pause and resume hide or reshow the view only
	/// while it is set.
	/// </summary>
	private bool _open = false;
	/// <summary>
	/// Set by Connect so that only the first finished page load closes the loading alert.
	/// </summary>
	private bool _firstLoad = false;
	/// <summary>
	/// Set once a loading URL contains code= or error=, so that load hides the view instead of
	/// showing it.
	/// </summary>
	private bool _close = false;
	private string _authCode;
	private string _refreshToken;
	private string _accessToken;
	private string _idToken;
	/// <summary>
	/// State value sent with the authorization request; the redirect is accepted only if its state
	/// matches.
	/// </summary>
	private string _antiForgeStr;
	private string _customUrl;
	private DateTime _expireDate;
	/// <summary>
	/// One-shot action run after discovery succeeds, then cleared.
	/// </summary>
	private Action _discoveryCallback;

	/// <summary>
	/// Defaults that the discovery document's endpoints replace once it has been fetched.
	/// </summary>
	private string AUTH_CODE_URI = "https://accounts.google.com/o/oauth2/auth";
	private string TOKEN_URI = "https://accounts.google.com/o/oauth2/token";
	private string DEAUTHORIZE_URI = "https://accounts.google.com/o/oauth2/revoke";

	public bool Connected { get { return _connected; } }
	public string IdToken { get { return _idToken; } }

	public static event Action<bool> connectedEvent;
	public static event Action loggedIn;
	public static event Action loggedOut;

	void Awake()
	{
		
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			// Load runs before the events are wired, so connectedEvent fires with the saved state
			// during Awake.
			Load();
			// WebView is expected to be assigned at this point, since its events are subscribed
			// here.
			AddWebEvents();
		}
		else
		{
			Destroy(gameObject);
		}
		
	}

	private void OnApplicationPause(bool pause)
	{
		if (_open)
		{
			if (pause)
			{
				WebView.Hide();
			}
			else
			{
				WebView.Show();
			}
		}

		// On resume the token may have expired while the app was paused.
		if (!pause)
		{
			CheckForRefreshToken();
		}
	}

	private void OnDestroy()
	{
		WebView.OnLoadBegin -= WebpageLoadBegin;
		WebView.OnLoadComplete -= WebpageLoadComplete;
		WebView.OnWebViewShouldClose -= WebViewShouldClose;
	}
	
	#region Authorization

	private void Load()
	{
		string data = PlayerPrefs.GetString(DATA_KEY, string.Empty);
		
		if (data != string.Empty)
		{
			Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
			if (dict.ContainsKey(TOKEN_KEY)) { _accessToken = (string)dict[TOKEN_KEY]; }
			if (dict.ContainsKey(REFRESH_KEY)) { _refreshToken = (string)dict[REFRESH_KEY]; }
			// Parses the text that Save wrote with _expireDate.ToString().
			if (dict.ContainsKey(EXPIRE_DATE)) {  _expireDate = System.DateTime.Parse((string)dict[EXPIRE_DATE]);}
			if (dict.ContainsKey(ID_KEY)) { _idToken = (string)dict[ID_KEY]; }
			if (dict.ContainsKey(CONNECTED_KEY)) { _connected = (bool)dict[CONNECTED_KEY]; }
			if (connectedEvent != null) connectedEvent(_connected);
			// The first check runs immediately, then every REFRESH_CHECK seconds, and only if the
			// saved state was connected.
			if (_connected) InvokeRepeating("CheckForRefreshToken", 0f, REFRESH_CHECK);
		}
	}

	private void Save()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(TOKEN_KEY, _accessToken);
		dict.Add(REFRESH_KEY, _refreshToken);
		dict.Add(EXPIRE_DATE, _expireDate.ToString());
		dict.Add(CONNECTED_KEY, _connected);
		dict.Add(ID_KEY, _idToken);
		
		PlayerPrefs.SetString(DATA_KEY, Json.Serialize(dict));
		PlayerPrefs.Save();
	}
	
	private void CheckForRefreshToken()
	{
		if (_connected)
		{
			System.DateTime currentDate = System.DateTime.Now;
			// At or past expiry a refresh is sent, and its result arrives in AccessTokenResponse.
			if (currentDate >= _expireDate) RefreshToken();
		}
	}

	private bool ValidAccessToken()
	{
		System.DateTime currentDate = System.DateTime.Now;
		// An expiry exactly equal to now still counts as valid here.
		return currentDate <= _expireDate;
	}

	private string GenerateAntiForgeryString()
	{
		// Gives 32 hex characters; Connect builds its state from a Guid directly with the dashes
		// kept.
		return System.Guid.NewGuid().ToString().Replace("-", string.Empty);	
	}
	#endregion


    private void CodeEntered(string code)
	{
		// An empty code is ignored, so no token request is sent.
		if (code != string.Empty)
		{
			_authCode = code;
			GetAccessToken();
			// Recorded as soon as the exchange starts, before any token response arrives.
			GoogleAnalyticsUtility.RegisterConnection("GooglePlus");
		}
	}

	private void AppendAuthenticationHeaders(ref HTTPRequest request)
	{ 
		request.AddHeader("Authorization", "Bearer " + _accessToken);
		request.AddHeader("Content-Type", CONTENT_TYPE);
	} 

	private void AppendBody(ref HTTPRequest request, string body)
	{
		byte[] buffer = Encoding.UTF8.GetBytes(body);
		request.AddHeader(CONTENT_LENGTH, buffer.Length.ToString());
		request.RawData = buffer;
	}

	#region API Methods
	
	public void Connect()
	{
		_close = false;
		_customUrl = string.Empty;
		_authCode = string.Empty;
		// With a saved connection, a valid token logs in at once with no network call; otherwise a
		// refresh is sent and AccessTokenResponse finishes the login.
		if (_connected) 
		{
			if (ValidAccessToken())
			{
				LanlevexFitUser.CurrentUser.SetLogin (Login.GOOGLE_PLUS);
				SendLogin();
			}
			else
			{
				RefreshToken();
			}
		}
		else 
		{
			UriString uri = new UriString(AUTH_CODE_URI);
			uri.AddFirstField("redirect_uri", REDIRECT_URI);
			uri.AddField("response_type", "code");
			uri.AddField("client_id", CLIENT_ID);
			// The space between the two scopes is already percent-encoded as %20.
			uri.AddField("scope", "openid%20email");
			
			// A new state is made for each attempt and compared in WebpageLoadComplete.
			_antiForgeStr = System.Guid.NewGuid().ToString(); 
			uri.AddField(STATE_KEY, _antiForgeStr);

			// A view created here gets its events now, because Awake only wired a view that
			// already existed.
			if (WebView == null)
			{
				WebView = gameObject.AddComponent<UniWebView>();
				AddWebEvents();
			}
			// Clearing cache and cookies keeps an earlier browser session from carrying over into
			// this sign-in.
			WebView.CleanCache();
			WebView.CleanCookie();
			WebView.url = uri.ToString();
			_firstLoad = true;
			LoadAlert.Instance.StartLoad("Loading Webpage", null, 1f, 10f, 0.15f);
			WebView.Load();
		}
	}

	public void Disconnect()
	{
		LoadAlert.Instance.StartLoad("Disconnecting...", DisconnectFailed, 1f, 10f, 0.15f);
		// Revokes with a GET that carries the token as a query parameter; DisconnectFailed goes to
		// the load alert and is also called on an error reply.
		HTTPRequest request = new HTTPRequest(new Uri(DEAUTHORIZE_URI + "?token=" + _accessToken), HTTPMethods.Get, DisconnectResponse);
		request.Send();
	}

	private void DisconnectFailed()
	{
		AlertView.Present(ERROR_HEADER, "Could not disconnect. Please visit: https://plus.google.com/apps to do so manually.", null);
	}

	private void SendLogin()
	{
		if (loggedIn != null) loggedIn();
	}

	private void GetDiscoveryDocument (Action callback = null)
	{
		// Only one pending callback is kept, so a second call before the reply replaces the first.
		_discoveryCallback = callback;
		HTTPRequest request = new HTTPRequest(new Uri(DISCOVERY_URI), HTTPMethods.Get, DiscoveryDocumentResponse);
		request.Send();
	}
	
	private void GetAccessToken()
	{
		// Without discovered endpoints, discovery runs first and calls this method again; if
		// discovery gets no response, no exchange is sent.
		if (!_hasURLs) { GetDiscoveryDocument(GetAccessToken); return; }
		HTTPRequest request = new HTTPRequest(new Uri(TOKEN_URI), HTTPMethods.Post, AccessTokenResponse);
		request.AddField("code", _authCode);
		request.AddField("redirect_uri", REDIRECT_URI);
		request.AddField("client_id", CLIENT_ID);
		request.AddField("client_secret", CLIENT_SECRET);
		request.AddField("grant_type", "authorization_code");
		request.Send();
	}

	private void RefreshToken()
	{
		HTTPRequest request = new HTTPRequest(new Uri(TOKEN_URI), HTTPMethods.Post, AccessTokenResponse);
		request.AddField("client_secret", CLIENT_SECRET);
		// REFRESH_KEY is used both as the grant_type value and as the field name.
		request.AddField("grant_type", REFRESH_KEY);
		request.AddField(REFRESH_KEY, _refreshToken);
		request.AddField("client_id", CLIENT_ID);
		request.AddField("redirect_uri", REDIRECT_URI);
		request.Send();
	}

	#endregion

	#region Response Handlers

	private void DiscoveryDocumentResponse(HTTPRequest request, HTTPResponse response)
	{
		HandleResponse(request, response);
		
		// After a null response _hasURLs stays false, so the next GetAccessToken tries discovery
		// again.
		if (response != null)
		{
			JsonObject json = new JsonObject(response.DataAsText);
			
			// Only the fields that are present replace the defaults.
			if (json.HasField("authorization_endpoint")) AUTH_CODE_URI = json.GetField<string>("authorization_endpoint");
			if (json.HasField("token_endpoint")) TOKEN_URI = json.GetField<string>("token_endpoint");
			if (json.HasField("revocation_endpoint")) DEAUTHORIZE_URI = json.GetField<string>("revocation_endpoint");

			_hasURLs = true;
			
			if (_discoveryCallback != null) _discoveryCallback();
			// Cleared after the call so a later discovery does not run it again.
			_discoveryCallback = null;
		}
		else
		{ 
			Debug.Log("Discovery had no response");
		}
	}

	private void AccessTokenResponse(HTTPRequest request, HTTPResponse response)
	{
		// The loading alert is dismissed here only before a connection exists and for a user who
		// is not first-time; refreshes and first-time sign-ins don't dismiss it here.
		if (!_connected && !LanlevexFitUser.CurrentUser.FirstTime) 
		{
			LoadAlert.Instance.Done();
		}
		
		HandleResponse(request, response);
		
		if (response != null)
		{ 
			JsonObject json = new JsonObject(response.DataAsText);
			
			if (json.HasField(ERROR_KEY))
			{
				AlertView.Present(ERROR_HEADER, (string)json.GetField(ERROR_KEY), null, null, true, string.Empty);
			}
			else
			{
				bool sendLogin = false;
				string newToken = string.Empty;

				if (json.HasField(TOKEN_KEY)) newToken = (string)json.GetField(TOKEN_KEY); 

				// loggedIn fires only when the token changed, as on the first exchange or a
				// refresh that returns a new token; an identical token updates the state silently.
				if (_accessToken != newToken) 
				{
					sendLogin = true;
					_accessToken = newToken;
				}

				// If the reply has no refresh_token, the earlier one is kept.
				if (json.HasField(REFRESH_KEY)) _refreshToken = (string)json.GetField(REFRESH_KEY); 
				// expires_in counts seconds from now, so 3600 sets the expiry one hour ahead.
				if (json.HasField(EXPIRES_KEY)) _expireDate = System.DateTime.Now.AddSeconds(Convert.ToInt32(json.GetField(EXPIRES_KEY))); 
				if (json.HasField(ID_KEY)) _idToken = json.GetField<string>(ID_KEY);
				
				_connected = true;
				LanlevexFitUser.CurrentUser.SetLogin (Login.GOOGLE_PLUS);
				if (connectedEvent != null) connectedEvent(_connected);
				// The state is saved before listeners hear of the login.
				Save();
				if (sendLogin) SendLogin();
			}
		}
	}

	private void DisconnectResponse(HTTPRequest request, HTTPResponse response)
	{
		// The alert closes whatever the reply is.
		LoadAlert.Instance.Done();
		
		HandleResponse(request, response);
		
		if (response != null)
		{
			JsonObject json = new JsonObject(response.DataAsText);
			
			if (json.HasField(ERROR_KEY))
			{
				DisconnectFailed();
			}
			else
			{
				_connected = false;
				_accessToken = string.Empty;
				_refreshToken = string.Empty;
				// Setting the expiry to now makes the token count as expired right after.
				_expireDate = System.DateTime.Now;
				
				if (connectedEvent != null) connectedEvent(_connected);
				if (loggedOut != null) loggedOut();
				Save();
			}
		}
	}

	#endregion

	#region UniWebView Methods

	private void AddWebEvents()
	{
		WebView.OnLoadBegin += WebpageLoadBegin;
		WebView.OnLoadComplete += WebpageLoadComplete;
		WebView.OnWebViewShouldClose += WebViewShouldClose;
	}

	private void WebpageLoadBegin(UniWebView webView, string url)
	{
		// Any URL that contains code= or error= is treated as the redirect, and it is kept for
		// parsing once the load completes.
		if (url.Contains("code=") || url.Contains("error="))
		{
			_close = true;
			_customUrl = url;
		}
	}

	private void WebpageLoadComplete(UniWebView webView, bool success, string errorMessage)
	{
		if (_firstLoad)
		{
			LoadAlert.Instance.Done();
			_firstLoad = false;
			_open = true;
		}

		
		if (_close)
		{
			webView.Hide();
			_open = false;
			
			// The redirect is parsed only while no code has been taken since Connect reset it, so
			// a repeated completion can't exchange twice.
			if (string.IsNullOrEmpty(_authCode))
			{
				UriRedirect uri = new UriRedirect(_customUrl);
				
				string err = string.Empty;
				
				if (uri.ContainsField(ERROR_KEY)) err = uri[ERROR_KEY];
				
				// A missing or different state drops the redirect with no message and leaves the
				// view hidden.
				if (uri.ContainsField(STATE_KEY) && _antiForgeStr == uri[STATE_KEY])
				{
					if (string.IsNullOrEmpty(err))
					{
						// Only the alert text differs between first-time and returning users; both
						// use ConnectionTimeout.
						if (!LanlevexFitUser.CurrentUser.FirstTime)
						{
							LoadAlert.Instance.StartLoad("Finishing Connection", ConnectionTimeout, 1f, 10f, 0.15f);
						}
						else
						{
							LoadAlert.Instance.StartLoad("Logging In", ConnectionTimeout, 1f, 10f, 0.15f);
						}
						CodeEntered(uri["code"]);
					}
					else
					{
						AlertView.Present("Sorry!", "We could not not connect for the following reason: " + err, null);
					}
				}
			}
		}
		else
		{
			// Ordinary pages become visible only after they finish loading.
			webView.Show();
		}
	}

	private bool WebViewShouldClose(UniWebView view) 
	{
		// Clearing _open stops pause and resume from showing the closed view again.
		_open = false;
		return true;
	}

	private void ConnectionTimeout()
	{
		// Passed to the load alert during the token exchange step.
		AlertView.Present("Sorry!", "The Google servers timed out. Please try again.", null);
	}
	#endregion
}
