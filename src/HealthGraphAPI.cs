/*
 * Links the app to the Health Graph service with an OAuth authorization-code flow, keeps the
 * access token and a connected flag in a SaveData store, and posts finished fitness activities.
 * Connect registers ReceiveAuthCode with OAuthManager and opens the authorize page. The returned
 * code goes to GetAuthToken, and AuthTokenResponse stores the token, saves it and calls GetUser.
 * UserResponse fills HGUser with resource paths and then posts any run that was waiting for them.
 * HealthGraphUser parses the user JSON, and HealthItem is a plain value holder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using BestHTTP;
using System.Text;
using dranevel.Localization;

/// <summary>
/// One instance survives scene loads. PostActivity reads HGUser, which Start creates, so it relies
/// on Start having run first.
/// </summary>
public class HealthGraphAPI : APIConnection
{
	/// <summary>
	/// These keys live in the "8Bit_Health_Data" store. When no account is linked, the token entry
	/// holds an empty string rather than being absent.
	/// </summary>
	private const string TOKEN_KEY = "8Bit_TOKEN";
	private const string AUTH_CODE_KEY = "8Bit_AUTH_CODE";
	private const string ACCOUNT_CONNECTED_KEY = "Account";
	private const string BASE_URI = "https://api.runkeeper.com";
	private const string CLIENT_ID = "YOUR_RUNKEEPER_CLIENT_ID";
	private const string CLIENT_SECRET = "YOUR_RUNKEEPER_CLIENT_SECRET";
	private const string AUTHORIZE_URI = "https://runkeeper.com/apps/authorize";
	private const string TOKEN_URI = "https://runkeeper.com/apps/token";
	/// <summary>
	/// The authorize URL and the token exchange both send this same redirect value.
	/// </summary>
	private const string REDIRECT_URI =  "atft://fitapp.example/";
	private const string DEAUTHORIZE_URI = "https://runkeeper.com/apps/de-authorize";

	private const string USER_CONTENT = "application/vnd.com.runkeeper.User+json";
	private const string FITNESS_ACTIVITY_FEED_CONTENT = "application/vnd.com.runkeeper.FitnessActivityFeed+json";
	private const string NEW_FITNESS_ACTIVITY_CONTENT = "application/vnd.com.runkeeper.NewFitnessActivity+json";
	private const string CONTENT_LENGTH = "Content-Length";

	public static HealthGraphAPI Instance = null;

	/// <summary>
	/// Subscribers get the persisted account-connected flag. It is raised from Load,
	/// FinishDisconnect and AuthTokenResponse.
	/// </summary>
	public static event Action<bool> connectedEvent;

	/// <summary>
	/// Becomes true only after a user resource arrives in this session, unlike _accountConnected,
	/// which is persisted across launches.
	/// </summary>
	private bool connectedToHG = false;
	
	/// <summary>
	/// Stays true until a saved token is loaded or a user response arrives, so OnApplicationPause
	/// does not start a fetch before the first one has run.
	/// </summary>
	private bool _initialConnection = true;
	private bool _accountConnected = false;
	private bool _eventAdded = false;

    /// <summary>
    /// Instance fields carrying LocalizationKey attributes; each literal is the default text used
    /// in alerts.
    /// </summary>
    [LocalizationKey("HealthGraphError")]
    private string HEALTH_GRAPH_ERROR = "HealthGraph Error";
    [LocalizationKey("Disconnect Error")]
    private string DISCONNECT_ERROR = "Could not disconnect";
    [LocalizationKey("AuthenticationError")]
    private string AUTHENTICATION_ERROR = "Could not authenticate";
    [LocalizationKey("UserDataError")]
    private string USER_DATA_ERROR = "Could not get your user account";
    [LocalizationKey("ActivitiyError")]
    private string ACTIVITY_ERROR = "Could not post your most recent activity";
	
	private HealthGraphUser HGUser;
	
	// A run finished before the user resource gave the activities path; posted when it arrives.
	private FitnessActivity _activity;
	
	private SaveData saveData;
	
	private string authCode = string.Empty;
	private string token = string.Empty;
	
	/// <summary>
	/// The first instance becomes Instance and persists across scenes; any later copy destroys its
	/// own GameObject.
	/// </summary>
	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;

			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Start()
	{
		HGUser = new HealthGraphUser();

		// Load must run before the token check, because it fills token from storage.
		Load();

		if(token != string.Empty)
		{
			GetUser();
		}
	}
	
	/// <summary>
	/// On resume, retries the user fetch only when a saved token exists but no user resource has
	/// been received yet.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause && !connectedToHG && !_initialConnection && token != string.Empty)
		{
			GetUser();
		}
	}
	
	/// <summary>
	/// Keys that are missing are created with default values, so Save's indexer writes find them
	/// later. Listeners already subscribed receive the stored flag at once.
	/// </summary>
	private void Load()
	{
		saveData = new SaveData("8Bit_Health_Data");
		
		if(saveData.Contains(TOKEN_KEY))
		{
			token = (string)saveData[TOKEN_KEY];
			_initialConnection = false;
		}
		else
		{
			token = string.Empty;
			saveData.AddData(TOKEN_KEY, token);
		}
		
		if(saveData.Contains(ACCOUNT_CONNECTED_KEY))
		{
			_accountConnected = (bool)saveData[ACCOUNT_CONNECTED_KEY];
		}
		else
		{
			_accountConnected = false;
			saveData.AddData(ACCOUNT_CONNECTED_KEY, _accountConnected);
		}
		
		if(connectedEvent != null)
		{
			connectedEvent(_accountConnected);
		}
	}
	
	private void Save()
	{
		saveData[TOKEN_KEY] = token;
		saveData[ACCOUNT_CONNECTED_KEY] = _accountConnected;
		saveData.Save();
	}
	
	/// <summary>
	/// The listener is added before the authorize request so that the redirect callback is caught.
	/// </summary>
	public void Connect()
	{
		OAuthManager.AddListener(ReceiveAuthCode);
		
		UriString url = new UriString(AUTHORIZE_URI);
		url.AddFirstField("client_id", CLIENT_ID);
		url.AddField("redirect_uri", REDIRECT_URI);
		url.AddField("response_type", "code");
		
		OAuthManager.RequestAuthCode(url.ToString());
	}
	
	/// <summary>
	/// Local state is cleared only when DisconnectResponse sees a 204; on any other status the
	/// token is kept.
	/// </summary>
	public void Disconnect()
	{
		HTTPRequest r = new HTTPRequest(new Uri(DEAUTHORIZE_URI), HTTPMethods.Post, DisconnectResponse);
		r.AddField("access_token", token);
		r.Send();
	}
	
	/// <summary>
	/// Clears both flags and the token, persists them, and then notifies listeners with false.
	/// </summary>
	public void FinishDisconnect()
	{
		authCode = string.Empty;
		token = string.Empty;
		
		saveData[TOKEN_KEY] = token;
		
		_accountConnected = false;
		connectedToHG = false;
		
		Save();
		
		if(connectedEvent != null)
		{
			connectedEvent(_accountConnected);
		}
	}
	
	/// <summary>
	/// Exchanges the one-time code from ReceiveAuthCode for an access token, sent as form fields in
	/// a POST.
	/// </summary>
	private void GetAuthToken()
	{
		HTTPRequest r = new HTTPRequest(new Uri(TOKEN_URI), HTTPMethods.Post, AuthTokenResponse);
		r.AddField("grant_type", "authorization_code");
		r.AddField("code", authCode);
		r.AddField("client_id", CLIENT_ID);
		r.AddField("client_secret", CLIENT_SECRET);
		r.AddField("redirect_uri", REDIRECT_URI);
		r.Send();
	}
	
	private void GetUser()
	{
		HTTPRequest r = new HTTPRequest(new Uri("https://api.runkeeper.com/user"), UserResponse);
		AppendAuthenticationHeaders(ref r, USER_CONTENT);
		r.Send();
	}
	
	/// <summary>
	/// Sends the current token as a Bearer credential, together with the vendor media type given by
	/// the caller.
	/// </summary>
	private void AppendAuthenticationHeaders(ref HTTPRequest request, string contentType)
	{
		request.AddHeader("Authorization", "Bearer " + token);
		request.AddHeader("Content-Type", contentType);
	}
	
	private void DisconnectResponse(HTTPRequest request, HTTPResponse response)
	{
		HandleResponse(request, response);
		
		if(response != null)
		{
			// 204 No Content is the only status treated as a successful de-authorization.
			if(response.StatusCode == 204)
			{
				LoadAlert.Instance.Done();
				
				FinishDisconnect();
			}
			else
			{
				AlertView.Present(HEALTH_GRAPH_ERROR, DISCONNECT_ERROR + ": " + response.StatusCode);
			}
		}
		else
		{
			AlertView.Present(HEALTH_GRAPH_ERROR, DISCONNECT_ERROR + ".");
		}
	}
	
	private void AuthTokenResponse(HTTPRequest request, HTTPResponse response)
	{
		LoadAlert.Instance.Done();
		
		HandleResponse(request, response);
		
		if(response != null)
		{
			if(response.Data != null)
			{
				JsonObject jsonObject = new JsonObject(response.DataAsText);

				// The token is replaced only if the field is present. Otherwise it keeps its
				// previous value, and the branch below runs whenever that value is non-empty.
				if(jsonObject.HasField("access_token"))
				{ token = jsonObject.GetField<string>("access_token"); }

				if(token != string.Empty)
				{
					if(saveData[TOKEN_KEY] != null)
					{
						saveData[TOKEN_KEY] = token;
					}
					else
					{
						saveData.AddData(TOKEN_KEY, token);
					}

					if(connectedEvent != null)
					{
						connectedEvent(_accountConnected);
					}
					
					_accountConnected = true;

					Save();

					// Chains the user fetch so that HGUser gets the activities path needed by
					// PostActivity.
					GetUser();

					if(connectedEvent != null)
					{
						connectedEvent(_accountConnected);
					}
				}
			}
			else
			{
				AlertView.Present(HEALTH_GRAPH_ERROR, AUTHENTICATION_ERROR + ": " + response.StatusCode);
			}
		}
		else
		{
			AlertView.Present(HEALTH_GRAPH_ERROR, AUTHENTICATION_ERROR + ".");
		}
	}
	
	private void UserResponse(HTTPRequest request, HTTPResponse response)
	{
		HandleResponse(request, response);
		
		// Cleared even on failure, so a later resume can retry the fetch.
		_initialConnection = false;
		
		if(response != null)
		{
			if(response.Data != null)
			{
				HGUser.SetData(response.DataAsText);
				
				connectedToHG = true;
				
				// A run queued by PostActivity is sent once the path is known, then dropped so it
				// is posted only once.
				if(_activity != null && HGUser.FitnessActivities_URI != string.Empty)
				{
					PostActivity(_activity);
					_activity = null;
				}
			}
			else
			{
				AlertView.Present(HEALTH_GRAPH_ERROR, USER_DATA_ERROR + ": " + response.StatusCode);
			}
		}
		else
		{
			AlertView.Present(HEALTH_GRAPH_ERROR, USER_DATA_ERROR + ".");
		}
	}
	
	private void FitnessActivityPostResponse(HTTPRequest request, HTTPResponse response)
	{
		HandleResponse(request, response);
		
		if(response != null)
		{
			if(response.Data != null)
			{
			}
			else
			{
				AlertView.Present(HEALTH_GRAPH_ERROR, ACTIVITY_ERROR + ": " + response.StatusCode);
			}
		}
		else
		{
			// With no response at all, the alert shows the request's exception.
			AlertView.Present(HEALTH_GRAPH_ERROR, ACTIVITY_ERROR + ": " + request.Exception);
		}
	}
	
	private void RemoveOAuthEvent()
	{
		OAuthManager.receivedAuthCode -= ReceiveAuthCode;
		
		_eventAdded = false;
	}
	
	/// <summary>
	/// Unsubscribes first, so each Connect call handles only one redirect. An "error" field ends
	/// the flow silently, and a missing code shows an alert instead.
	/// </summary>
	private void ReceiveAuthCode(string response)
	{
		RemoveOAuthEvent();
		
		Debug.Log("auth code url received.");
		
		UriRedirect url = new UriRedirect(response);
		
		if(url.ContainsField("error"))
		{
			return;
		}
		else
		{
			authCode  = url["code"];
			
			if(string.IsNullOrEmpty(authCode))
			{
                AlertView.Present("Sorry!", "The app did not receive an authorization code from RunKeeper.");
				
				return;
			}
			else
			{
				LoadAlert.Instance.StartLoad("Finishing Connection", null, 1, 10f, 0.15f);
				
				GetAuthToken();
				
				GoogleAnalyticsUtility.RegisterConnection("RunKeeper");
			}
		}
	}
	
	/// <summary>
	/// Does nothing when no account is connected.
	/// </summary>
	public void PostActivity(FitnessActivity activity)
	{
		if(_accountConnected)
		{
			// Without the activities path the run would go to the API root; it waits for the user resource.
			if(HGUser.FitnessActivities_URI == string.Empty)
			{
				// Only one pending run is kept; a newer call replaces the older copy.
				_activity = new FitnessActivity(activity);
				GetUser();
				return;
			}
			
			HTTPRequest r = new HTTPRequest(new Uri(BASE_URI + HGUser.FitnessActivities_URI), HTTPMethods.Post, FitnessActivityPostResponse);
			AppendAuthenticationHeaders(ref r, NEW_FITNESS_ACTIVITY_CONTENT);

			Debug.Log (activity.GenerateJSONForPost());
			// The body is encoded once, so Content-Length counts bytes, not characters. For
			// example, "é" is one character but two UTF-8 bytes.
			byte[] raw = Encoding.UTF8.GetBytes(activity.GenerateJSONForPost());
			r.AddHeader(CONTENT_LENGTH, raw.Length.ToString());
			r.RawData = raw;
			
			r.Send();
		}
	}
	
	public bool Connected
	{
		get
		{
			return _accountConnected;
		}
	}
}

/// <summary>
/// Holds the user id and the resource paths read from the user JSON.
/// </summary>
public class HealthGraphUser
{
	public const string Accept = "application/vnd.com.runkeeper.User+json";
	
	private const string USER_ID = "userID";
	private const string PROFILE = "profile";
	private const string SETTINGS = "settings";
	private const string FITNESS_ACTIVITIES = "fitness_activities";
	
	private string id;
	private string profile_uri;
	private string settings_uri;
	private string fitness_activities_uri;
	
	public HealthGraphUser()
	{
		id = string.Empty;
		profile_uri = string.Empty;
		settings_uri = string.Empty;
		fitness_activities_uri = string.Empty;
	}
	
	/// <summary>
	/// Fields whose keys are absent stay null here, whereas the parameterless constructor sets
	/// empty strings. PostActivity compares the path with string.Empty.
	/// </summary>
	public HealthGraphUser(string data)
	{
		SetData(data);
	}
	
	/// <summary>
	/// An empty string resets every field. Text that does not parse to an object leaves all fields
	/// unchanged, and only keys that are present overwrite values.
	/// </summary>
	public void SetData(string json)
	{
		if(json != string.Empty)
		{
			Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
			
			if(dict != null)
			{
				if(dict.ContainsKey(USER_ID))
				{
					// Uses ToString because MiniJSON yields numbers as long or double, not string.
					id = dict[USER_ID].ToString();
				}
				
				if(dict.ContainsKey(PROFILE))
				{
					profile_uri = (string)dict[PROFILE];
				}
				
				if(dict.ContainsKey(SETTINGS))
				{
					settings_uri = (string)dict[SETTINGS];
				}
				
				if(dict.ContainsKey(FITNESS_ACTIVITIES))
				{
					fitness_activities_uri = (string)dict[FITNESS_ACTIVITIES];
				}
			}
		}
		else
		{
			id = string.Empty;
			profile_uri = string.Empty;
			settings_uri = string.Empty;
			fitness_activities_uri = string.Empty;
		}
	}
	
	public string ID
	{
		get
		{
			return id;
		}
	}
	
	public string Profile_URI
	{
		get
		{
			return profile_uri;
		}
	}
	
	public string Settings_URI
	{
		get
		{
			return settings_uri;
		}
	}
	
	public string FitnessActivities_URI
	{
		get
		{
			return fitness_activities_uri;
		}
	}
}

/// <summary>
/// A plain holder for one measured value with its unit, date and identifier.
/// </summary>
public class HealthItem
{
	public HealthItem()
	{
		
	}
	
	public string UID { get; set; }
	public double Value { get; set; }
	public HealthUnit UnitType { get; set; }
	public DateTime Date { get; set; }
}
