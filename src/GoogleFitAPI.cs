using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using dranevel.Localization;

/// <summary>
/// Helps create a WebView to authenticate the app with Google Fit, then post data.
/// 
/// You must make sure that the added script is set to execute before any other code in the Unity scripting hierarchy.
/// We suggest executing this script first so you don't have lose any important data. (Edit > Project Settings > Script Execution Order)
/// 
/// The gameobject that this script is attached to needs a UniWebView component. This can be done automatically,
/// by selecting "UniWebView" in the editor when the gameobject is selected.
/// (Component > UniWebView or the menu item "UniWebView > Add to Current Selected GameObject"). 
/// </summary>
public class GoogleFitAPI : MonoBehaviour {
	#region Constants

	private const string CLIENT_ID = "YOUR_CLIENT_ID";

	private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";

	private const string PROJECT_NUMBER = "YOUR_PROJECT_NUMBER";

	// API URLs and paths
	private const string AUTH_CODE_URI = "https://accounts.google.com/o/oauth2/auth";
	private const string TOKEN_URI = "https://accounts.google.com/o/oauth2/token";
	private const string DEAUTHORIZE_URI = "https://accounts.google.com/o/oauth2/revoke?token=";
	private const string BASE_URI = "https://www.googleapis.com/fitness/v1/";
	private const string DATA_RESOURCE = "https://www.googleapis.com/fitness/v1/users/me/dataSources";
	private const string SESSION_RESOURCE = "https://www.googleapis.com/fitness/v1/users/me/sessions/";

	// Other URLs
	private const string REDIRECT_URI = "urn:ietf:wg:oauth:2.0:oob";

	// API scopes
	private const string ACTIVITY_READ = "https://www.googleapis.com/auth/fitness.activity.read";
	private const string ACTIVITY_WRITE = "https://www.googleapis.com/auth/fitness.activity.write";
	private const string BODY_READ = "https://www.googleapis.com/auth/fitness.body.read";
	private const string BODY_WRITE = "https://www.googleapis.com/auth/fitness.body.write";
	private const string LOCATION_READ = "https://www.googleapis.com/auth/fitness.location.read";
	private const string LOCATION_WRITE = "https://www.googleapis.com/auth/fitness.location.write";

	// Datastream IDs
	private const string WEIGHT_DATASTREAM_ID = "derived:com.google.weight:com.google.android.gms:merge_weight";
	private const string HEIGHT_DATASTREAM_ID = "derived:com.google.height:com.google.android.gms:merge_height";

	// Header fields
	private const string CONTENT_TYPE = "application/json";
	private const string CONTENT_LENGTH = "Content-Length";

	// URL key-values
	private const string MIN_START = "minStartTimeNs";
	private const string MAX_END = "maxEndTimeNs";

	// Data types
	private const string TYPE_DISTANCE_DELTA = "com.google.distance.delta";
	private const string TYPE_STEP_COUNT = "com.google.step_count.delta";
	private const string TYPE_EXERCISE = "com.atarifit.exercise";
	private const string TYPE_WEIGHT = "com.google.weight";
	private const string TYPE_HEIGHT = "com.google.height";

	// Javascript to obtain data after page finishes loading
	private const string JAVASCRIPT_TITLE = "document.title";

	// PlayerPref keys
	private const string DATA_KEY = "GoogleFitData";
	private const string EXPIRES_KEY = "expires_in";
	private const string EXPIRE_DATE = "expire_date";
	private const string ERROR_KEY = "error";
	private const string REFRESH_KEY = "refresh_token";
	private const string TOKEN_KEY = "access_token";
	private const string CONNECTED_KEY = "connected";
	private const string NAME_KEY = "name";
	private const string DATA_STREAM_ID = "dataStreamId";
	private const string DATA_STREAM_NAME = "dataStreamName";
	private const string DATA_SOURCE_KEY = "dataSourceId";
	private const string FIELD_KEY = "field";
	private const string FORMAT_KEY = "format";
	private const string DATA_TYPE_KEY = "dataType";
	private const string APP_KEY = "application";
	private const string TYPE_KEY = "type";
	private const string INT_VAL = "intVal";
	private const string FLOAT_VAL = "fpVal";

	// Token refreshing
	private const string REFRESH_METHOD = "CheckForRefreshToken";
	private const float REFRESH_CHECK = 3000f;

	// Time constants
	private const int NANOSECOND = 1000000000;
	private const int MILLISECOND = 1000;

	public enum ActivityType {
		UNKNOWN = 4,
		WALKING = 7,
		RUNNING = 8,
		ELLIPTICAL = 25,
		STRENGTH_TRAINING = 80,
		TREADMILL = 88
	}

	#endregion

	#region Test Variables

	public string _bundleId;
	public string _version;
	public string _appName;

	#endregion

	#region Localized Content

	[LocalizationKey("ErrorHeader")]
	private string ERROR_HEADER = "Oops!";

	[LocalizationKey("ErrorBody")]
	private string ERROR_BODY = "An error occurred while posting your activity.";

	[LocalizationKey("CodeHeader")]
	private string CODE_HEADER = "Authentication Code";

	[LocalizationKey("CodeBody")]
	private string CODE_BODY = "Please enter your authentication code.";

	[LocalizationKey("Placeholder")]
	private string CODE_PLACEHOLDER = "Enter text...";

	#endregion

	#region Instances

	// Singleton instances
	public static GoogleFitAPI Instance = null;

	// Delegates
	public static event Action<bool> connectedEvent;
	public static event Action<string> weightReceived;
	public static event Action<string> heightReceived;


	/// <summary>
	/// Initializes the singleton, preventing it from being destroyed.
	/// Checks for an existing singleton.
	/// 
	/// Add required listener methods in here. Since GoogleFitAPI manages a single WebView that is reused to
	/// login for various projects, listeners must be added when the project is picked and other WebView events are needed.
	/// </summary>
	private void Awake() {
		// Singleton verifications
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);

			// Load login data
			Load();
		
			// WebView event listeners
			WebView.OnLoadComplete 				+= WebpageLoadComplete;
			WebView.OnEvalJavaScriptFinished	+= JavascriptEvaulated;
			WebView.OnWebViewShouldClose		+= WebViewShouldClose;

		} else {
			Destroy(gameObject);
		}
	}

	#endregion

	#region Lifecycle & Refresh Token

	public UniWebView WebView;		// WebView control

	private bool _connected = false;
	private bool _openCodeInput = false;
	private bool _open = false;
	private bool _firstLoad = false;

	private string _authCode;
	private string _refreshToken;
	private string _accessToken;		// type: Bearer

	private string _currentDataStreamId;
	private string _stepItemDatastreamId;
	private int _workoutIndex = 0;

	// Tokens expire after 3600 seconds (1 hour), we check after 3600 minus determined offset
	private DateTime _expireDate;

	// Garbage collection and async callback coordination
	private FitnessActivity _activity;
	private ScheduledExercise _exercise;
	private WorkoutRecord _workout;
	private HealthItem _stepItem;
	private bool _stepUpdate;
	private System.Action _asyncSuccessCallback;
	private System.Action _asyncFailureCallback;

	/// <summary>
	/// Pauses or resumes the webview. Prevents users from copy/pasting from the background view.
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	private void OnApplicationPause(bool pause) {
		if (_open) {
			if (pause) {
				WebView.Hide();
			} else {
				WebView.Show();
			}
		}
		// Checks run immediately on resume and every REFRESH_CHECK seconds (3000, which is 50
		// minutes). This keeps a one-hour token refreshed ahead of its expiry.
		if (!pause) {
			// Begin checking for expired tokens
			InvokeRefreshCheck(0);
		} else {
			// Stop checking for expired tokens
			CancelInvoke(REFRESH_METHOD);
		}
	}

	/// <summary>
	/// Deallocates memory associated with WebView event listeners.
	/// </summary>
	private void OnDestroy() {
		if (WebView != null) {
			WebView.OnLoadComplete 				-= WebpageLoadComplete;
			WebView.OnEvalJavaScriptFinished 	-= JavascriptEvaulated;
			WebView.OnWebViewShouldClose 		-= WebViewShouldClose;
		}
	}
	
	/// <summary>
	/// Loads tokens from PlayerPrefs.
	/// </summary>
	private void Load() {
		string data = PlayerPrefs.GetString(DATA_KEY, string.Empty);
		if (data != string.Empty) {
			// JSON data exists, read it
			var dict = Json.Deserialize(data) as Dictionary<string,object>;
			if (dict.ContainsKey(TOKEN_KEY)) {
				_accessToken = (string)dict[TOKEN_KEY];
			}
			if (dict.ContainsKey(REFRESH_KEY)) {
				_refreshToken = (string)dict[REFRESH_KEY];
			}
			if (dict.ContainsKey(EXPIRE_DATE)) {
				// DateTime.Parse reads the culture-dependent ToString from Save. Changing the
				// device culture between saves can make this throw.
				_expireDate = DateTime.Parse((string)dict[EXPIRE_DATE]);
			}
			if (dict.ContainsKey(CONNECTED_KEY)) {
				_connected = (bool)dict[CONNECTED_KEY];
			}
			// Subscribers added after Awake miss this event and must read Connected instead.
			if (connectedEvent != null) {
				connectedEvent(_connected);
			}
		
			if (_connected) {
				// Refreshing on resume calls InvokeRepeating again while an earlier schedule may
				// still be running, so checks can be scheduled more than once.
				InvokeRefreshCheck(REFRESH_CHECK);
			}
		}
	}

	/// <summary>
	/// Saves tokens to PlayerPrefs.
	/// </summary>
	private void Save() {
		var data = new Dictionary<string, object> {
			{ TOKEN_KEY, _accessToken },
			{ REFRESH_KEY, _refreshToken },
			{ EXPIRE_DATE, _expireDate.ToString() },
			{ CONNECTED_KEY, _connected }
		};
		PlayerPrefs.SetString(DATA_KEY, Json.Serialize(data));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Determines whether current date is past the token's expiration date.
	/// Refreshes token if enough time has passed.
	/// </summary>
	private void CheckForRefreshToken() {
		if (_connected) {
			DateTime now = DateTime.Now;
			// An expiry that was never set is DateTime.MinValue, so a connected state with no
			// expiry refreshes on the first check.
			if (now >= _expireDate) {
				RefreshToken();
			}
		}
	}

	/// <summary>
	/// Starts the repeating check for an expired token.
	/// </summary>
	/// <param name="timeUntilFirst">Time until first refresh token check.</param>
	private void InvokeRefreshCheck(float timeUntilFirst) {
		InvokeRepeating(REFRESH_METHOD, timeUntilFirst, REFRESH_CHECK);
	}

	/// <summary>
	/// Determines whether this instance has a valid access token.
	/// </summary>
	/// <returns><c>true</c> if this instance has a valid access token; otherwise, <c>false</c>.</returns>
	private bool ValidAccessToken() {
		// Equal to the expiry still counts as valid. CheckForRefreshToken counts the same moment
		// as expired.
		return DateTime.Now <= _expireDate;
	}

	#endregion

	#region Conversion

	private long NanosecondTimestamp(DateTime dateTime) {
		// For example, 1,500,000,000 seconds becomes 1.5e18 nanoseconds, which still fits in a
		// long. The multiplication is long because the left operand is long.
		return SecondsSinceEpoch(dateTime) * NANOSECOND;
	}

	private long MillisecondTimestamp(DateTime dateTime) {
		return SecondsSinceEpoch(dateTime) * MILLISECOND;
	}

	private long SecondsSinceEpoch(DateTime dateTime) {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Timestamps are rounded to whole seconds. Local DateTime values are converted to UTC first.
		return Convert.ToInt64((dateTime.ToUniversalTime() - epoch).TotalSeconds);
	}

	#endregion

	#region More data structures

	private string CreateDatasetMinMax(string start, string end) {
		return "/datasets/" + start + "-" + end;
	}
	
	private string CreateDatasetMinMax(long start, long end) {
		return "/datasets/" + start + "-" + end;
	}

	private void CreateDataStreamID(string type, string uid) {
		// The ID has the form "raw:type:project:android:model:deviceId:uid". Device model and
		// device ID come from the running device, so the same uid on another device gives a
		// different stream.
		_currentDataStreamId = "raw:" + type + ":" + PROJECT_NUMBER;
		_currentDataStreamId += ":" + "android";
		_currentDataStreamId += ":" + SystemInfo.deviceModel + ":" + SystemInfo.deviceUniqueIdentifier + ":" + uid;
	}

	private void ReadDatastreamId(JsonObject response) {
		if (response.HasField(DATA_STREAM_ID)) {
			// If the server returns its own dataStreamId, it replaces the locally built one. Later
			// dataset paths use that server value.
			_currentDataStreamId = response.GetField<string>(DATA_STREAM_ID);
		}
	}

	#endregion

	#region Request Helpers

	private void AppendAuthenticationHeaders(ref BestHTTP.HTTPRequest request) {
		request.AddHeader("Authorization", "Bearer " + _accessToken);
		request.AddHeader("Content-Type", CONTENT_TYPE);
	}

	private void AppendBody(ref BestHTTP.HTTPRequest request, string body) {
		// BestHTTP requires you calculate Content-Length, which amounts to the size of bytes being sent... not the length of the string :(
		byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
		request.AddHeader(CONTENT_LENGTH, bodyBytes.Length.ToString());
		request.RawData = bodyBytes;
	}

	private Dictionary<string, object> CreateApplicationComponent() {
		return new Dictionary<string, object> {
			{ NAME_KEY, _appName },
			{ "version", _version }
		};
	}

	private Dictionary<string, object> PointValue(string start, string end, string type, bool floatType, params string[] values) {
		var point = new Dictionary<string, object>();
		point.Add("startTimeNanos", start);
		point.Add("endTimeNanos", end);
		point.Add("dataTypeName", type);

		var data = new Dictionary<string,object>();
		// With one value, floatType picks fpVal or intVal. With two or more, the first becomes
		// intVal and the second fpVal, and any further values are ignored. An empty array throws
		// IndexOutOfRangeException.
		if (values.Length < 2) {
			if (floatType) {
				data.Add(FLOAT_VAL, values[0]);
			} else {
				data.Add(INT_VAL, values[0]);
			}
		} else {
			// For some reason cannot post ints and floats in the same range...
			data.Add(INT_VAL, values[0]);
			data.Add(FLOAT_VAL, values[1]);
		}
		point.Add("value", new List<Dictionary<string,object>> { data });
		return point;
	}

	private Dictionary<string, object> PointValue(string start, string end, string type, params int[] values) {
		var point = new Dictionary<string, object>();
		point.Add("startTimeNanos", start);
		point.Add("endTimeNanos", end);
		point.Add("dataTypeName", type);
		
		// One value per field, in the order of the data type's fields.
		var data = new List<Dictionary<string,object>>();
		for (int i = 0; i < values.Length; i++) {
			data.Add(new Dictionary<string,object> { { INT_VAL, values[i] } });
		}
		point.Add("value", data);
		return point;
	}

	private Dictionary<string, object> CreateSession(string name, string description, string start, string end, ActivityType type) {
		var session = new Dictionary<string, object>();
		session.Add("id", Guid.NewGuid().ToString());
		session.Add(NAME_KEY, name);
		session.Add("description", description);
		session.Add("startTimeMillis", start);
		session.Add("endTimeMillis", end);
		session.Add("modifiedTimeMillis", MillisecondTimestamp(DateTime.Now));
		session.Add(APP_KEY, CreateApplicationComponent());
		session.Add("activityType", ((int)type).ToString());
		return session;
	}

	/// <summary>
	/// Creates the fields that map to the groups in our custom datatype.
	/// Each field holds a key, "name", which we will use to supply the data for our point.
	/// </summary>
	/// <returns>The exercise fields.</returns>
	private List<Dictionary<string,object>> CreateExerciseFields() {
		var fields = new List<Dictionary<string, object>>();
		var sets = new Dictionary<string, object>();
		sets.Add(NAME_KEY, "sets");
		sets.Add(FORMAT_KEY, "integer");
		fields.Add(sets);
		var reps = new Dictionary<string, object>();
		reps.Add(NAME_KEY, "reps");
		reps.Add(FORMAT_KEY, "integer");
		fields.Add(reps);
		var weight = new Dictionary<string, object>();
		weight.Add(NAME_KEY, "weight");
		weight.Add(FORMAT_KEY, "integer");
		fields.Add(weight);
		var time = new Dictionary<string, object>();
		time.Add(NAME_KEY, "time");
		time.Add(FORMAT_KEY, "integer");
		fields.Add(time);
		return fields;
	}

	/// <summary>
	/// Creates the exercise point value.
	/// Number of values given must be in same order as fields created above (from the "DataType" object).
	/// </summary>
	/// <returns>The point value.</returns>
	private Dictionary<string,object> ExercisePointValue(string start, string end, string type, params string[] values) {
		var point = new Dictionary<string, object>();
		point.Add("startTimeNanos", start);
		point.Add("endTimeNanos", end);
		point.Add("dataTypeName", type);
		// Each pass adds the key "value" again. With more than one value, Dictionary.Add throws
		// ArgumentException.
		for (int i = 0; i < values.Length; i++) {
			var data = new Dictionary<string,object>();
			data.Add(INT_VAL, values[i]);
			point.Add("value", Json.Serialize(data));
		}
		return point;
	}

	private Dictionary<string, object> DeviceObject() {
		var device = new Dictionary<string, object>();
		device.Add("manufacturer", "android");
		device.Add("model", SystemInfo.deviceModel);
		if (SystemInfo.deviceType == DeviceType.Handheld) {
			device.Add(TYPE_KEY, "phone");
		} else {
			device.Add(TYPE_KEY, "unknown");
		}
		device.Add("uid", SystemInfo.deviceUniqueIdentifier);
		device.Add("version", "1.0");
		return device;
	}

	#endregion

	#region WebView Calls

	/// <summary>
	/// Create URL to load the login webpage. Starts WebView.
	/// </summary>
	public void Connect() {
		UriString uri = new UriString(AUTH_CODE_URI);
		uri.AddFirstField("redirect_uri", REDIRECT_URI);
		uri.AddField("response_type", "code");
		uri.AddField("client_id", CLIENT_ID);
		uri.AddField("scope", ACTIVITY_READ + "+" + ACTIVITY_WRITE + "+" + BODY_READ + "+" + BODY_WRITE + "+" + LOCATION_READ + "+" + LOCATION_WRITE);

		// A view added at runtime gets the same listeners as one assigned in the scene.
		if (WebView == null) {
			WebView = gameObject.AddComponent<UniWebView>();
			WebView.OnLoadComplete 				+= WebpageLoadComplete;
			WebView.OnEvalJavaScriptFinished	+= JavascriptEvaulated;
			WebView.OnWebViewShouldClose		+= WebViewShouldClose;
		}
		WebView.CleanCache();
		WebView.CleanCookie();
		WebView.url = uri.ToString();
		// Marks the first page load so WebpageLoadComplete can close the loading alert once.
		_firstLoad = true;
		LoadAlert.Instance.StartLoad("Loading Webpage", null, 1, 10, 0.15f);
		WebView.Load();
	}

	/// <summary>
	/// Disconnect Fitness App.
	/// </summary>
	public void Disconnect() {
		// Only local state is cleared. No revoke request is sent here.
		_connected = false;
		_accessToken = string.Empty;
		_refreshToken = string.Empty;
		_expireDate = DateTime.Now;
		if (connectedEvent != null) {
			connectedEvent(_connected);
		}
		Save();
	}

	/// <summary>
	/// Disconnects failed.
	/// </summary>
	private void DisconnectFailed() {
		AlertView.Present(ERROR_HEADER, "Could not disconnect. Please visit: https://plus.google.com/apps to do so manually.");
	}

	/// <summary>
	/// Posts the authentication code used to begin obtaining new access tokens.
	/// <see cref="AccessTokenResponse"/>
	/// </summary>
	private void GetAccessToken() {
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(TOKEN_URI), BestHTTP.HTTPMethods.Post, AccessTokenResponse);
		request.AddField("code", _authCode);
		request.AddField("redirect_uri", REDIRECT_URI);
		request.AddField("client_id", CLIENT_ID);
		request.AddField("client_secret", CLIENT_SECRET);
		request.AddField("grant_type", "authorization_code");
		request.Send();
	}

	/// <summary>
	/// Posts the authentication code used to refresh access tokens.
	/// <see cref="AccessTokenResponse"/>
	/// </summary>
	private void RefreshToken() {
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(TOKEN_URI), BestHTTP.HTTPMethods.Post, AccessTokenResponse);
		request.AddField("client_secret", CLIENT_SECRET);
		request.AddField("grant_type", REFRESH_KEY);
		request.AddField(REFRESH_KEY, _refreshToken);
		request.AddField("client_id", CLIENT_ID);
		request.AddField("redirect_uri", REDIRECT_URI);
		request.Send();
	}

	#endregion

	#region Request Callbacks

	/// <summary>
	/// Processes the received token.
	/// Calculates expiration date for the given token.
	/// Saves to PlayerPrefs.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void AccessTokenResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		// A null response produces no alert and no state change. The caller only learns of the
		// failure when nothing happens.
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, (string)json.GetField(ERROR_KEY), null, null, true);
			} else {
				if (json.HasField(TOKEN_KEY)) {
					_accessToken = (string)json.GetField(TOKEN_KEY);
				}
				if (json.HasField(REFRESH_KEY)) {
					_refreshToken = (string)json.GetField(REFRESH_KEY);
				}
				if (json.HasField(EXPIRES_KEY)) {
					// The expiry is local time plus the lifetime in seconds. For example, an
					// expires_in of 3600 received at 10:00 gives an expiry of 11:00.
					// CheckForRefreshToken and ValidAccessToken compare against this value.
					_expireDate = DateTime.Now.AddSeconds(Convert.ToInt32(json.GetField(EXPIRES_KEY)));
				}
				_connected = true;
				if (connectedEvent != null) {
					connectedEvent(_connected);
				}
				Save();

				// Verify original request is left
				if (_activity != null) {
					PostRun(_activity);
				} else if (_exercise != null) {
					PostExercise(_exercise);
				} else if (_workout != null) {
					PostWorkout(_workout);
				} else if (_stepItem != null) {
					PostStepCount(_stepItem, _stepUpdate);
				}
			}
		}
	}

	private void DisconnectResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				DisconnectFailed();
			} else {
				// Same reset as Disconnect, but only after the server reply has no error field.
				_connected = false;
				_accessToken = string.Empty;
				_refreshToken = string.Empty;
				_expireDate = DateTime.Now;
				if (connectedEvent != null) {
					connectedEvent(_connected);
				}
				Save();
			}
		}
	}

	/// <summary>
	/// Response callback to handle data source datastream ID reading.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void RunSourceResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				ReadDatastreamId(json);
				PostRunDataPoints();
			}
		}
	}

	/// <summary>
	/// Response callback to handle data point overlap.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void RunDataResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				PostRunSession();
			}
		}
	}

	/// <summary>
	/// Response callback to terminate session upload.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void RunSessionResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				_activity = null;
			}
		}
	}

	/// <summary>
	/// Callback to handle early data source creation failures.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void ExerciseSourceResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				ReadDatastreamId(json);
				PostExerciseData();
				return;
			}
		}
		if (_asyncFailureCallback != null) {
			_asyncFailureCallback();
		}
	}

	/// <summary>
	/// Callback to handle data point overlap.
	/// </summary>
	/// <param name="response">Response.</param>
	private void ExerciseDataResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				PostExerciseSession();
				return;
			}
		}
		if (_asyncFailureCallback != null) {
			_asyncFailureCallback();
		}
	}

	/// <summary>
	/// Callback to handle early session upload failures.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void ExerciseSessionResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				// Cleared before the callback: AdvanceWorkoutUpload calls PostExercise, which sets
				// _exercise to the next exercise.
				_exercise = null;
				if (_asyncSuccessCallback != null) {
					_asyncSuccessCallback();
				}
				return;
			}
		}
		if (_asyncFailureCallback != null) {
			_asyncFailureCallback();
		}
	}

	/// <summary>
	/// Response callback to handle data source datastream ID reading.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void StepSourceResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				ReadDatastreamId(json);
				PostStepDataPoints();
			}
		}
	}

	/// <summary>
	/// Response callback to handle data point overlap.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void StepDataResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				PostStepSession();
			}
		}
	}
	
	/// <summary>
	/// Response callback to terminate session upload.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void StepSessionResponse(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			var json = new JsonObject(response.DataAsText);
			if (json.HasField(ERROR_KEY)) {
				AlertView.Present(ERROR_HEADER, ERROR_BODY);
			} else {
				_stepItem = null;
			}
		}
	}


	/// <summary>
	/// Callback to handle weight response.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void WeightSourceCallback(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			string weight = "N/A";
			var dataset = new GoogleFit.Dataset(response.DataAsText);
			if (dataset.HasPoints() && dataset.Points[0].HasValues()) {
				weight = dataset.Points[0].Values[0].FpVal.ToString();
			}
			// With no reading on Google Fit nothing is announced, so the profile keeps its own value.
			if (weightReceived != null && weight != "N/A") {
				weightReceived(weight);
			}
		}
	}

	/// <summary>
	/// Callback to handle height response.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="response">Response.</param>
	private void HeightSourceCallback(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
		if (response != null) {
			string height = "N/A";
			var dataset = new GoogleFit.Dataset(response.DataAsText);
			if (dataset.HasPoints() && dataset.Points[0].HasValues()) {
				height = dataset.Points[0].Values[0].FpVal.ToString();
			}
			// With no reading on Google Fit nothing is announced, so the profile keeps its own value.
			if (heightReceived != null && height != "N/A") {
				heightReceived(height);
			}
		}
	}

	#endregion

	#region Run Upload

	public void PostRun(FitnessActivity activity) {
		if (!_connected) { return; }

		// A copy is kept so that the upload can resume after a token refresh. It is cleared only
		// when the session succeeds.
		_activity = new FitnessActivity(activity);

		// Start token refresh, tokens expire after 3600 seconds (1 hour) so we must refresh before that
		if (!ValidAccessToken()) {
			RefreshToken();
			return;
		}

		var dataSource = new Dictionary<string, object>();
		dataSource.Add(NAME_KEY, "Run on " + activity.GetStartTimeDayAndMonth());
		CreateDataStreamID(TYPE_DISTANCE_DELTA, _activity.UID);
		dataSource.Add(DATA_STREAM_NAME, _activity.UID);

		var dataType = new Dictionary<string, object>();
		var field = new Dictionary<string, object>();
		field.Add(NAME_KEY, "distance");
		field.Add(FORMAT_KEY, "floatPoint");
		var fields = new List<Dictionary<string, object>>();
		fields.Add(field);
		dataType.Add(FIELD_KEY, fields);
		dataType.Add(NAME_KEY, TYPE_DISTANCE_DELTA);
		dataSource.Add(DATA_TYPE_KEY, dataType);

		dataSource.Add(APP_KEY, CreateApplicationComponent());

		dataSource.Add("device", DeviceObject());

		dataSource.Add(TYPE_KEY, "raw");
		
		var request = new BestHTTP.HTTPRequest(new Uri(DATA_RESOURCE), BestHTTP.HTTPMethods.Post, RunSourceResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(dataSource));
		request.Send();
	}

	private void PostRunDataPoints() {
		string start = NanosecondTimestamp(_activity.GetDateTimeForPathPoint(0)).ToString();
		// Index -1 is passed to mean the end of the run's path. The start and end of the run bound
		// both the dataset ID and the body range.
		string end = NanosecondTimestamp(_activity.GetDateTimeForPathPoint(-1)).ToString();

		string path = DATA_RESOURCE + "/" + _currentDataStreamId + CreateDatasetMinMax(start, end);
		
		var body = new Dictionary<string, object>();
		body.Add(MIN_START, start);
		body.Add(MAX_END, end);
		body.Add(DATA_SOURCE_KEY, _currentDataStreamId);

		var points = new List<Dictionary<string, object>>();
		DateTime pointTime = new DateTime();
		for (int i = 0; i < _activity.Path.Count; i++) {
			pointTime = _activity.GetDateTimeForPathPoint(i);
			// Each path point becomes a zero-length point, with the same start and end nanosecond.
			points.Add(PointValue(NanosecondTimestamp(pointTime).ToString(), NanosecondTimestamp(pointTime).ToString(), TYPE_DISTANCE_DELTA, true, _activity.Path[i].DistanceDelta.ToString()));
		}
		body.Add("point", points);
		
		var request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Patch, RunDataResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(body));
		request.Send();
	}

	private void PostRunSession() {
		var session = CreateSession(
			_activity.GetName(),
			_activity.GetDescription(),
			MillisecondTimestamp(_activity.GetDateTimeForPathPoint(0)).ToString(),
			MillisecondTimestamp(_activity.GetDateTimeForPathPoint(-1)).ToString(),
			ActivityType.RUNNING
		);
		
		// The session ID is a fresh GUID per call, so re-posting the same run creates a separate
		// session.
		var request = new BestHTTP.HTTPRequest(new Uri(SESSION_RESOURCE + session["id"]), BestHTTP.HTTPMethods.Put, RunSessionResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(session));
		request.Send();
	}

	#endregion

	#region Step Upload

	/// <summary>
	/// Posts the step start data source.
	/// This sends over the data source point and then sends the data point
	/// before posting the session (<see cref="StepSourceResponse"/> -> <see cref="PostStepDataPoints"/> -> <see cref="PostStepSession"/> -> <see cref="StepSessionResponse"/>).
	/// We combine both since stepcounts are an aggregate from the day's steps.
	/// <para>
	/// We must make sure to send an update request if we reupload for the day, otherwise it will be completely overwritten.
	/// </para>
	/// </summary>
	/// <param name="steps">Steps.</param>
	public void PostStepCount(HealthItem stepItem, bool update = false) {
		if (!_connected) { return; }

		// A field copy is kept for the same reason as in PostRun.
		_stepUpdate = update;
		_stepItem = new HealthItem() {
			UID = stepItem.UID,
			Value = stepItem.Value, 
			UnitType = stepItem.UnitType,
			Date = stepItem.Date
		};

		// Start token refresh, tokens expire after 3600 seconds (1 hour) so we must refresh before that
		if (!ValidAccessToken()) {
			RefreshToken();
			return;
		}

		var dataSource = new Dictionary<string, object>();
		dataSource.Add(NAME_KEY, "Steps for " + _stepItem.Date.ToShortDateString());
				
		// The day's stream ID is built from the item, so an update finds the source made for it.
		CreateDataStreamID(TYPE_STEP_COUNT, _stepItem.UID);
		_stepItemDatastreamId = _currentDataStreamId;
		dataSource.Add(DATA_STREAM_NAME, _stepItem.UID);
		
		var dataType = new Dictionary<string, object>();
		var field = new Dictionary<string, object>();
		field.Add(NAME_KEY, "steps");
		field.Add(FORMAT_KEY, "integer");
		var fields = new List<Dictionary<string, object>>();
		fields.Add(field);
		dataType.Add(FIELD_KEY, fields);
		dataType.Add(NAME_KEY, TYPE_STEP_COUNT);
		dataSource.Add(DATA_TYPE_KEY, dataType);
		
		dataSource.Add(APP_KEY, CreateApplicationComponent());
		
		dataSource.Add("device", DeviceObject());
		
		dataSource.Add(TYPE_KEY, "raw");
		
		string path = DATA_RESOURCE;
		// An update PUTs to the existing data source path. A new upload POSTs to the collection.
		if (update) { path += "/" + _stepItemDatastreamId; }
		var request = new BestHTTP.HTTPRequest(new Uri(path), update ? BestHTTP.HTTPMethods.Put : BestHTTP.HTTPMethods.Post, StepSourceResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(dataSource));
		request.Send();
	}

	private void PostStepDataPoints() {
		string start = NanosecondTimestamp(_stepItem.Date).ToString();
		string end = start;
		
		string path = DATA_RESOURCE + "/" + _stepItemDatastreamId + CreateDatasetMinMax(start, end);
		
		var body = new Dictionary<string, object>();
		body.Add(MIN_START, start);
		body.Add(MAX_END, end);
		body.Add(DATA_SOURCE_KEY, _stepItemDatastreamId);
		
		var points = new List<Dictionary<string, object>>();
		points.Add(PointValue(NanosecondTimestamp(_stepItem.Date).ToString(), NanosecondTimestamp(_stepItem.Date).ToString(), TYPE_STEP_COUNT, false, _stepItem.Value.ToString()));
		body.Add("point", points);
		
		var request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Patch, StepDataResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(body));
		request.Send();
	}

	private void PostStepSession() {
		var session = CreateSession("Steps for " + _stepItem.Date.ToShortDateString(),
		                            "Total step count for the day.",
		                            MillisecondTimestamp(_stepItem.Date.Date).ToString(),
		                            MillisecondTimestamp(_stepItem.Date.Date.AddMinutes(1439)).ToString(),
		                            ActivityType.WALKING);

		var request = new BestHTTP.HTTPRequest(new Uri(SESSION_RESOURCE + session["id"]), BestHTTP.HTTPMethods.Put, StepSessionResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, MiniJSON.Json.Serialize(session));
		request.Send();
	}

	#endregion

	#region Workout Upload

	/// <summary>
	/// Posts the workout. Uses exercises looping to not violate Google Fit datapoint rules.
	/// Cancels if any exercise fails to post.
	/// <see cref="AdvanceWorkoutUpload"/> <see cref="CancelWorkoutUpload"/>
	/// </summary>
	/// <param name="workout">Workout.</param>
	public void PostWorkout(WorkoutRecord workout) {
		if (!_connected) { return; }

		_workout = workout;
		// Starts at -1 so that the first AdvanceWorkoutUpload lands on index 0.
		_workoutIndex = -1;

		// Start token refresh, tokens expire after 3600 seconds (1 hour) so we must refresh before that
		if (!ValidAccessToken()) {
			RefreshToken();
			return;
		}

		// Post first
		_asyncSuccessCallback = AdvanceWorkoutUpload;
		_asyncFailureCallback = CancelWorkoutUpload;
		AdvanceWorkoutUpload();
	}

	/// <summary>
	/// Advances the workout to the next exercise with a data source request.
	/// If no more exercises remain, garbage collects in <see cref="CancelWorkoutUpload"/>.
	/// </summary>
	private void AdvanceWorkoutUpload() {
		// When the index passes the last exercise, CancelWorkoutUpload clears the state. This
		// happens on normal completion as well as on failure.
		_workoutIndex++;
		if (_workoutIndex < _workout.Exercises.Count) {
			PostExercise(_workout.Exercises[_workoutIndex]);
		} else {
			CancelWorkoutUpload();
		}
	}

	/// <summary>
	/// Cancels the workout upload by removing the current index and garbage collecting.
	/// </summary>
	private void CancelWorkoutUpload() {
		_workoutIndex = -1;
		_workout = null;
		_asyncSuccessCallback = null;
		_asyncFailureCallback = null;
	}

	/// <summary>
	/// Post our custom-defined exercise type: "com.atarifit.exercise".
	/// This sends over the data source for the exercise, then sends the points/values (<see cref="ExerciseSourceResponse"/> -> <see cref="PostExerciseData"/> -> <see cref="PostExerciseSession"/> -> <see cref="ExerciseSessionResponse"/>).
	/// We combine both in case user wants to use exercises in other aspects of their project and don't want to worry about management.
	/// </summary>
	/// <param name="exercise">Exercise.</param>
	public void PostExercise(ScheduledExercise exercise) {
		if (!_connected) { return; }

		_exercise = exercise;

		// Start token refresh, tokens expire after 3600 seconds (1 hour) so we must refresh before that
		if (!ValidAccessToken()) {
			RefreshToken();
			return;
		}
		
		var dataSource = new Dictionary<string, object>();
		Exercise exType = FitnessDatabase.Instance.GetExercise(exercise.ExerciseID);
		// If the exercise is not in the database, this returns without calling the failure
		// callback. A workout upload in progress then stalls and keeps its state.
		if (exType == null) { return; }
		dataSource.Add(NAME_KEY, exType.Name);
		
		dataSource.Add(DATA_STREAM_NAME, exercise.UID);
		
		var dataType = new Dictionary<string, object>();
		dataType.Add(FIELD_KEY, CreateExerciseFields());
		dataType.Add(NAME_KEY, TYPE_EXERCISE);
		dataSource.Add(DATA_TYPE_KEY, dataType);
		
		dataSource.Add(APP_KEY, CreateApplicationComponent());
		
		dataSource.Add("device", DeviceObject());
		
		dataSource.Add(TYPE_KEY, "raw");
		
		var request = new BestHTTP.HTTPRequest(new Uri(DATA_RESOURCE), BestHTTP.HTTPMethods.Post, ExerciseSourceResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(dataSource));
		request.Send();
	}

	private void PostExerciseData() {
		string start = NanosecondTimestamp(_exercise.ScheduledDay).ToString();
		string end = start;
		
		string path = DATA_RESOURCE + "/" + _currentDataStreamId + CreateDatasetMinMax(start, end);
		
		var body = new Dictionary<string, object>();
		body.Add(MIN_START, start);
		body.Add(MAX_END, end);
		body.Add(DATA_SOURCE_KEY, _currentDataStreamId);
		
		var points = new List<Dictionary<string, object>>();
		// Four ints go to the params int[] overload, which writes one intVal value per field.
		points.Add(PointValue(NanosecondTimestamp(_exercise.ScheduledDay).ToString(), NanosecondTimestamp(_exercise.ScheduledDay).ToString(), TYPE_EXERCISE, _exercise.Sets, _exercise.Reps, _exercise.Weight, _exercise.Length));
		body.Add("point", points);

		var request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Patch, ExerciseDataResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, Json.Serialize(body));
		request.Send();
	}

	private void PostExerciseSession() {
		Exercise exType = FitnessDatabase.Instance.GetExercise(_exercise.ExerciseID);
		// Same early return as in PostExercise. The chain stops here with no callback.
		if (exType == null) { return; }
		var session = CreateSession(exType.Name,
		                            _exercise.Notes,
		                            MillisecondTimestamp(_exercise.ScheduledDay).ToString(),
		                            MillisecondTimestamp(_exercise.ScheduledDay).ToString(),
		                            ActivityType.STRENGTH_TRAINING);
		var request = new BestHTTP.HTTPRequest(new Uri(SESSION_RESOURCE + session["id"]), BestHTTP.HTTPMethods.Put, ExerciseSessionResponse);
		AppendAuthenticationHeaders(ref request);
		AppendBody(ref request, MiniJSON.Json.Serialize(session));
		request.Send();
	}

	#endregion

	#region Stats Read

	public void GetStats() {
		if (!_connected) { return; }

		ListSource(WEIGHT_DATASTREAM_ID, WeightSourceCallback);
		ListSource(HEIGHT_DATASTREAM_ID, HeightSourceCallback);
	}

	/// <summary>
	/// Lists the sources given a datastream ID and callback.
	/// Google Fit has user-specific body stats that are recorded; height & weight.
	/// </summary>
	/// <param name="datastreamID">Datastream I.</param>
	/// <param name="callback">Callback.</param>
	private void ListSource(string datastreamID, BestHTTP.OnRequestFinishedDelegate callback) {
		// Reads one point from data between local midnight a year ago and now. The nanosecond
		// range also forms the dataset ID as "start-end".
		string path = DATA_RESOURCE + "/" + datastreamID + CreateDatasetMinMax(NanosecondTimestamp(DateTime.Now.Date.AddYears(-1)), NanosecondTimestamp(DateTime.Now)) + "?limit=1";
		var request = new BestHTTP.HTTPRequest(new Uri(path), BestHTTP.HTTPMethods.Get, callback);
		AppendAuthenticationHeaders(ref request);
		request.Send();
	}

	#endregion

	#region WebView Events

	/// <summary>
	/// Verify that loading is successful.
	/// </summary>
	/// <param name="webView">Web view.</param>
	/// <param name="success">If set to <c>true</c> success.</param>
	/// <param name="errorMessage">Error message.</param>
	private void WebpageLoadComplete(UniWebView webView, bool success, string errorMessage) {
		if (_firstLoad) {
			LoadAlert.Instance.Done();
			_firstLoad = false;
			// The view counts as open after the first load, so pausing hides it and resuming shows
			// it again.
			_open = true;
		}
		if (success) {
			webView.EvaluatingJavaScript(JAVASCRIPT_TITLE);
		} else {
			Debug.LogError("Something wrong in webview loading: " + errorMessage);
		}
	}
	
	/// <summary>
	/// Responds to the javascript loaded.
	/// Evaluates the code from the URL title. This is given by the website. 
	/// </summary>
	/// <param name="webView">Web view.</param>
	/// <param name="result">Result.</param>
	private void JavascriptEvaulated(UniWebView webView, string result) {
		// The sign-in flow is finished only when the page title holds "code=". Any other title
		// keeps the view shown, except the approval page, which is treated as the user denying
		// access.
		if (!result.Contains("code=")) {
			if (webView.currentUrl.Contains("approval?")) {
				webView.Hide();
				_open = false;
				AlertView.Present("Denied Access", "You denied access to you account, so we did not connect with GoogleFit.");
			} else {
				webView.Show();
			}
		} else {
			// Only the text after the first '=' is used. If the code itself contained '=', the
			// rest would be dropped, because Split returns more than two parts.
			string[] parts = result.Split('=');
			if (parts.Length > 1) {
				CodeEntered(parts[1]);
			}
			webView.Hide();
			_open = false;
		}
	}
	
	/// <summary>
	/// Dismisses the web view when it is closed by any means.
	/// </summary>
	/// <returns><c>true</c>, if web view should close was websited, <c>false</c> otherwise.</returns>
	/// <param name="view">View.</param>
	private bool WebViewShouldClose(UniWebView view) {
		// Clears _open so that resuming the app does not show a view the user closed.
		_open = false;
		return true;
	}
	
	#endregion
	
	#region Configuration
	
	/// <summary>
	/// Code to handle code-entered delegate. Gets access token.
	/// </summary>
	/// <param name="code">Code.</param>
	private void CodeEntered(string code) {
		// An empty code is ignored, and no token request or analytics event follows.
		if (code != string.Empty) {
			_authCode = code;
			GetAccessToken();
			// Track connectivity
			GoogleAnalyticsUtility.RegisterConnection("GoogleFit");
		}
	}
	
	#endregion

	public bool Connected {
		get { return _connected; }
	}
}
