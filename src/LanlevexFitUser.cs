using UnityEngine;
using System.Collections;
using MiniJSON;
using System;
using System.Collections.Generic;
using Amazon.CognitoSync.SyncManager;
using DraneVel;
using dranevel.Localization;
using dranevel.iOS.HealthKit;

public class LanlevexFitUser : MonoBehaviour 
{
	// user status
	public enum UserStatus
	{
		GUEST,
		AUTHENTICATED,
		FIRST_TIME,
		NO_SERVICE_CONNECTION
	}

	// keys
	#if UNITY_EDITOR
	private const string USER_SYNC_KEY = "UserData";
	#else 
	private const string USER_SYNC_KEY = "UserData";
	#endif
	private const string DATA_KEY = "UserData";
	private const string PR_KEY = "personal_records";
	private const string USER_KEY = "UserID";
	private const string COINS_KEY = "Coins";
	private const string LEVEL_KEY = "Level";
	private const string EXPERIENCE_KEY = "Experience";
	private const string TEAM_CHECK_KEY = "HasTeam";
	private const string GUEST_KEY = "Guest";
	private const string USER_STATUS = "UserStatus";
	private const string USER_NAME_KEY = "UserName";
	private const string AGE_KEY = "age";
	private const string WEIGHT_KEY = "weight";
	private const string HEIGHT_KEY = "height";
	private const string LOGIN_KEY = "loginUsed";
	private const string FIRST_HOME = "FirstHome";
	private const string FIRST_ROUTINE = "FirstRoutine";
	private const string FIRST_CALENDAR = "FirstCalendar";
	private const string FIRST_WORKOUT = "FirstWorkout";
	private const string FIRST_TEAM = "FirstTeam";
	private const string FIRST_FRIEND = "FirstFriend";
	private const string FIRST_SINGLE = "FirstSingle";
	private const string FIRST_PLAN = "FirstPlan";
	private const string FIRST_MANAGE = "FirstManage";
	private const string FIRST_DAILY = "FirstDaily";
	private const string FIRST_GAMES = "FirstGames";
	private const string FIRST_INBOX = "FirstInbox";
	private const string FACEBOOK_KEY = "graph.facebook.com";
	private const string GOOGLE_KEY = "accounts.google.com";
	private const string SUBSCRIPTIONS_KEY = "subscriptions";

	// default user values
	private const int DEFAULT_COINS = 0;
	private const int DEFAULT_LEVEL = 1;
	private const int DEFAULT_XP = 0;
	private const int XP_TO_COINS = 5;
	private const float REFRESH_TIME = 4.5f;

	[LocalizationKey("DayNotificationAction")]
	public static string DAY_NOTIFICATION_ACTION = "Renew!";
	[LocalizationKey("DatNotificationBody")]
	public static string DAY_NOTIFICATION_BODY = "Your subscription expires today.";
	[LocalizationKey("WeekNotificationBody")]
	public static string WEEK_NOTIFICATION_BODY = "Your subscription expires in a week.";

	// update events
	public static event Action<int> gainedExperience;
	public static event Action<int> updatedCoins;
	public static event Action<int> updatedLevel;

	// user created event
	public static event Action<string> UserCreated;

	// guest user event
	public static event Action<bool> guestUser;

	// setup cognito event
	public static event Action<Login> cognitoSetup;

	// default background
	public static int CurrentBackground;

	// Base Experience Per Level
	public int BaseExpPerLevel;

	// experience mod for level curve
	public float ExpMod;

	// last scene
	public static int LastScene;

	// how often in seconds the data checks
	public float DataCacheInterval;

	// reference to myself
	public static LanlevexFitUser CurrentUser;

	public int Coins;
	public int Experience;
	public int Level;
	
	// first time user goals
	private bool _firstTimeHome = true;
	private bool _firstTimeRoutines = true;
	private bool _firstTimeCalendar = true;
	private bool _firstTimeWorkout = true;
	private bool _firstTimeTeam = true;
	private bool _firstTimeFriends = true;
	private bool _firstTimeSingleExercise = true;
	private bool _firstTimeWorkoutPlan = true;
	private bool _firstTimeManagePlans = true;
	private bool _firstTimeDaily = true;
	private bool _firstTimeGames = true;
	private bool _firstTimeInbox = true;

	// database setting
	private bool _useMeters;
	private bool _hasOwnerPrivelages;
	private bool _fromSettings;
	private bool _syncFromLogin;
	private bool _setupCognito;
	private bool _datasetDirty;
	private bool _skipSync;
	private bool _appHasLoaded;
	private bool _usesFacebook;
	private bool _usesGoogle;

	// user logged in status
	private UserStatus _userStatus = UserStatus.FIRST_TIME;
	private UserStatus _lastStatus = UserStatus.FIRST_TIME;

	// loading strings
	[LocalizationKey("Connecting")]
	private string CONNECTING = "Connecting to Database";
	private bool _creatingUsername = false;

	// playerprefs data
	private float _cacheTimer;
	private double _weight;
	private int _temporaryExp;
	private string _name;
	private BiologicalSex _biologicalSex;
	private AccountInfo _userInfo;
	private Dataset _userDataset;
	private CognitoSyncManager _syncManager;
	private Height _height;
	private PersonalRecords _personalRecords;
	private DateTime? _lastRefresh;
	private GameInfo _currentGame;
	private Login _loginUsed;
	private Dictionary<string, Subscription> _subscriptions;

	protected void Awake()
	{
		if (CurrentUser == null)
		{
			LastScene = Application.loadedLevel;

			FacebookLogin.loggedIn += FacebookLoggedIn;
			FacebookLogin.loggedOut += FacebookLoggedOut;
			LoginView.GuestLoggedIn += GuestLoggedIn;
			GooglePlusAPI.loggedIn += GooglePlusLoggedIn;
			GooglePlusAPI.loggedOut += GooglePlusLoggedOut;
			GoogleFitAPI.heightReceived += ReceivedGFHeight;
			GoogleFitAPI.weightReceived += ReceivedWeight;
			DeveloperAPI.loggedIn += DeveloperLogin;
			DeveloperAPI.loggedOut += DeveloperLogout;
			MessageView.AddFriend += SaveUserData;
			FriendUI.delete += SaveUserData;
			AWSBinding.loadedUserData += UserDataLoaded;
			HealthKitManager.receivedAge += ReceivedAge;
			HealthKitManager.receivedHeight += ReceivedHeight;
			HealthKitManager.receivedWeight += ReceivedWeight;
			HealthKitManager.receivedBioSex += ReceivedBiologicalSex;
			HealthKitManager.initialized += HealthKitInitialized;
			MainViewController.initialLoadFinished += SplashScreenLoaded;

			_height = new Height();
			_lastRefresh = null;

			CurrentUser = this;
			_subscriptions = new Dictionary<string, Subscription>();
			Load();
			DontDestroyOnLoad(gameObject);
		}
		else 
			Destroy(gameObject);
	}

	protected void Update()
	{
		if (DataCacheInterval <= 0)
			return;

		if (_cacheTimer < DataCacheInterval)
		{
			_cacheTimer += Time.deltaTime;
			return;
		}

		_cacheTimer = 0;
		Save();
	}

	protected void OnApplicationPause(bool pause)
	{
		// save the data
		if (pause)
			Save();

		if (!_skipSync && _userDataset != null)
		{	
			if (!pause)
			{
				if (MainViewController.HasHitHome()
				    && _lastRefresh != null)
				{
					var passed = DateTime.Now - _lastRefresh;

					if (passed.Value.TotalMinutes >= REFRESH_TIME)
					{
						SetLastRefreshTime();
						StartCoroutine(SynchronizeCoroutine());
					}
				}
			}
			else if (_datasetDirty)
			{
				_userDataset.Synchronize();	
			}
		}
	}

	protected void OnDestroy()
	{
		AWSBinding.loadedUserData -= UserDataLoaded;
		MessageView.AddFriend -= SaveUserData;
		FriendUI.delete -= SaveUserData;
		DeveloperAPI.loggedIn -= DeveloperLogin;
		DeveloperAPI.loggedOut -= DeveloperLogout;
		HealthKitManager.receivedAge -= ReceivedAge;
		HealthKitManager.receivedHeight -= ReceivedHeight;
		HealthKitManager.receivedWeight -= ReceivedWeight;
		HealthKitManager.receivedBioSex -= ReceivedBiologicalSex;
		HealthKitManager.initialized -= HealthKitInitialized;
		GooglePlusAPI.loggedIn -= GooglePlusLoggedIn;
		GooglePlusAPI.loggedOut -= GooglePlusLoggedOut;
		GoogleFitAPI.heightReceived -= ReceivedGFHeight;
		GoogleFitAPI.weightReceived -= ReceivedWeight;
		FacebookLogin.loggedIn -= FacebookLoggedIn;
		FacebookLogin.loggedOut -= FacebookLoggedOut;
		LoginView.GuestLoggedIn -= GuestLoggedIn;
		MainViewController.initialLoadFinished -= SplashScreenLoaded;
	}

	#region Properties

	public bool FirstTimeHome
	{
		get { return _firstTimeHome; }
		set { _firstTimeHome = value; }
	}

	public bool FirstTimeRoutine
	{
		get { return _firstTimeRoutines; }
		set { _firstTimeRoutines = value; }
	}

	public bool FirstTimeCalendar
	{
		get { return _firstTimeCalendar; }
		set { _firstTimeCalendar = value; }
	}

	public bool FirstTimePlanScheduled
	{
		get { return _firstTimeWorkout; }
		set { _firstTimeWorkout = value; }
	}

	public bool FirstTimeTeam
	{
		get { return _firstTimeTeam; }
		set { _firstTimeTeam = value; }
	}

	public bool FirstTimeFriend
	{
		get { return _firstTimeFriends; }
		set { _firstTimeFriends = value; }
	}

	public bool FirstTimeSingleExercise
	{
		get { return _firstTimeSingleExercise; }
		set { _firstTimeSingleExercise = value; }
	}

	public bool FirstTimeWorkoutPlan
	{
		get { return _firstTimeWorkoutPlan; }
		set { _firstTimeWorkoutPlan = value; }
	}

	public bool FirstTimeManagePlans
	{
		get { return _firstTimeManagePlans; }
		set { _firstTimeManagePlans = value; }
	}

	public bool FirstTimeDaily
	{
		get { return _firstTimeDaily; }
		set { _firstTimeDaily = value; }
	}

	public bool FirstTimeGames
	{
		get { return _firstTimeGames; }
		set { _firstTimeGames = value; }
	}

	public bool FirstTimeInbox
	{
		get { return _firstTimeInbox; }
		set { _firstTimeInbox = value; }
	}

	public bool UseMeters
	{
		get { return _useMeters; }
	}

	public bool FirstTime
	{
		get { return _userStatus == UserStatus.FIRST_TIME; }
	}

	public bool Guest
	{
		get { return _userStatus == UserStatus.GUEST; }
	}

	public bool Authenticated
	{
		get { return _userStatus == UserStatus.AUTHENTICATED; }
	}

	public bool NoConnection
	{
		get { return _userStatus == UserStatus.NO_SERVICE_CONNECTION; }
	}

	public bool WasGuest
	{
		get { return _lastStatus == UserStatus.GUEST; }
	}

	public bool AppHasLoaded
	{
		get { return _appHasLoaded; }
		set { _appHasLoaded = value; }
	}

	public bool CreatingUsername
	{
		get { return _creatingUsername; }
	}

	public string UserId
	{
		get { return _userInfo.UserID; }
	}

	public string Username
	{
		get { return _userInfo.UserName; }
	}

	public int TemporaryExperience
	{
		get { return _temporaryExp; }
		set { _temporaryExp = value; }
	}

	public double Weight
	{
		get { return _weight; }
	}

	public BiologicalSex Sex
	{
		get { return _biologicalSex; }
	}

	public bool HasOwnerPrivelages
	{
		get { return _hasOwnerPrivelages; }
	}

	public List<string> FriendsList
	{
		get { return _userInfo.FriendsList; }
	}

	public Login LoginUsed
	{
		get { return _loginUsed; }
	}

	public PersonalRecords PersonalRecord
	{
		get { return _personalRecords; }
		set { _personalRecords = value; }
	}

	public AccountInfo UserInfo
	{
		get { return _userInfo; }
	}

	public GameInfo CurrentGame
	{
		get { return _currentGame; }
		set { _currentGame = value; }
	}

	public CognitoSyncManager SyncManager
	{
		get { return _syncManager; }
	}

	#endregion

	public bool CanPurchase(int price)
	{
		if (Coins - price < 0)
			return false;

		return true;
	}

	public void MakePurchase(int coins)
	{
		SpendCoins(coins, true);
		UpdateCoinsEvent();
	}

	public void UpdateSubscription(string productId, int months)
	{
		var date = DateTime.MinValue;
		var oldDate = DateTime.MinValue;

		if (_subscriptions.ContainsKey(productId))
		{
			oldDate = _subscriptions[productId].ExpirationDate;
			date = _subscriptions[productId].UpdateSubscription(months);
		}
		else
		{
			date = DateTime.Now.Date.AddMonths(months);
			_subscriptions.Add(productId, new Subscription(productId, date));
		}
		
		// create notifications
		var dateEnd = new ELANNotification();
		dateEnd.message = DAY_NOTIFICATION_BODY;
		dateEnd.title = DAY_NOTIFICATION_ACTION;
		dateEnd.repetition = 0;
		dateEnd.delay = 0;
		dateEnd.useSound = false;
		dateEnd.useVibration = true;
		dateEnd.setFireDate(date);
	
		var weekEnd = new ELANNotification();
		weekEnd.message = WEEK_NOTIFICATION_BODY;
		weekEnd.title = DAY_NOTIFICATION_ACTION;
		weekEnd.repetition = 0;
		weekEnd.delay = 0;
		weekEnd.useSound = false;
		weekEnd.useVibration = true;
		weekEnd.setFireDate(date.AddDays(-7));

		SaveSubscriptions();
	}

	public void ClearSubscriptions()
	{
		_subscriptions.Clear();
		SaveSubscriptions();
	}

	public void CancelSubscription(string productId)
	{
		if (_subscriptions.ContainsKey(productId))
			_subscriptions.Remove(productId);

		SaveSubscriptions();
	}

	public void RestoreSubscriptions()
	{
		var restoredSubscriptions = _userDataset.Get(SUBSCRIPTIONS_KEY);
		if (string.IsNullOrEmpty(restoredSubscriptions))
			return;

		var dict = Json.Deserialize(restoredSubscriptions) as Dictionary<string, object>;
		foreach (var item in dict)
		{
			var sub = new Subscription(item.Value as string);
			if (_subscriptions.ContainsKey(sub.ProductId))
				_subscriptions[sub.ProductId].ExpirationDate = sub.ExpirationDate;
			else 
				_subscriptions.Add(sub.ProductId, sub);
		}
	}

	public void SaveSubscriptions()
	{
		SetDataInDataSet(SUBSCRIPTIONS_KEY, Json.Serialize(_subscriptions));
	}

	public DateTime? GetSubsscriptionExpiration(string id)
	{
		if (_subscriptions.ContainsKey(id))
			return _subscriptions[id].ExpirationDate;

		return null;
	}

	public bool ValidSubscription(string subscriptionId, bool partial = true)
	{
		foreach (var sub in _subscriptions)
		{
			if (partial)
			{
				if (sub.Key.Contains("." + subscriptionId + "."))
				{
					if (sub.Value.ExpirationDate >= DateTime.Now.Date)
						return true;
				}
			}
			else
			{
				if (sub.Key == subscriptionId)
				{
					if (sub.Value.ExpirationDate >= DateTime.Now.Date)
						return true;
				}
			}
		}

		return false;
	}

	public List<string> ValidSubscriptions()
	{
		var ret = new List<string>();
		foreach (var item in _subscriptions)
		{
			if (item.Value.ExpirationDate <= DateTime.Now.Date)
				ret.Add(item.Key);
		}
		
		return ret;
	}

	public DateTime? ClosestSubscriptionExpiration()
	{
		DateTime? ret = null;

		foreach (var item in _subscriptions)
		{
			if (ret == null)
				ret = item.Value.ExpirationDate;
			else
			{
				if (item.Value.ExpirationDate > ret.Value)
					ret = item.Value.ExpirationDate;
			}
		}

		return ret;
	}

	public void GainExp(int expGained)
	{
		_temporaryExp += expGained;
		SetDatasetMultiple(LEVEL_KEY, CalculateRealLevel().ToString());
		SetDatasetMultiple(EXPERIENCE_KEY, CalculateRealExp().ToString());
		Save();
		UpdateExperienceEvent();
	}

	public int CalculateExpForNextLevel(int level)
	{
		return Mathf.RoundToInt(level * level / ExpMod);
	}

	public int CalculateExpForNextLevel()
	{
		return CalculateExpForNextLevel(Level + 1);
	}

	public bool HasNewExperience()
	{
		return !(_temporaryExp == 0);
	}
	
	public void LevelUp()
	{
		if (_temporaryExp == 0)
			return;

		Experience += _temporaryExp;

		var expForNextLevel = CalculateExpForNextLevel(Level + 1);
		while (Experience >= expForNextLevel)
		{
			expForNextLevel = CalculateExpForNextLevel(Level + 1);

			if (Experience >= expForNextLevel)
			{
				Experience -= expForNextLevel;
				Level++;
			}
		}

		SetDatasetMultiple(LEVEL_KEY, CalculateRealLevel().ToString());
		SetDatasetMultiple(EXPERIENCE_KEY, CalculateRealExp().ToString());

		Save();
		UpdateExperienceEvent();

		_temporaryExp = 0;
	}

	private int CalculateRealLevel()
	{
		var currentExperience = Experience + _temporaryExp;
		var currentLevel = Level;
		
		var expForNextLevel = CalculateExpForNextLevel(currentLevel + 1);
		while (currentExperience > expForNextLevel)
		{
			expForNextLevel = CalculateExpForNextLevel(currentLevel + 1);

			if (currentExperience >= expForNextLevel)
			{
				currentExperience -= expForNextLevel;
				++currentLevel;
			}
			else
				return currentLevel;
		}

		return currentLevel;
	}

	public int CalculateRealExp()
	{
		var currentExperience = Experience + _temporaryExp;
		var currentLevel = Level;
		
		var expForNextLevel = CalculateExpForNextLevel(currentLevel + 1);
		while (currentExperience > expForNextLevel)
		{
			expForNextLevel = CalculateExpForNextLevel(currentLevel + 1);

			if (currentExperience >= expForNextLevel)
			{
				currentExperience -= expForNextLevel;
				++currentLevel;
			}
			else
				return currentExperience;
		}

		return currentExperience;
	}

	public void AddCoins(int coins, bool sync = false)
	{
		Coins += coins;
            
        if (sync)
			SetDataInDataSet(COINS_KEY, Coins.ToString());
		else
			SetDatasetMultiple(COINS_KEY, Coins.ToString());
        
		UpdateCoinsEvent();
	}

	public void SpendCoins(int coins, bool sync = false)
	{
		Coins -= coins;
		SetDataInDataSet(COINS_KEY, Coins.ToString());

		if (sync)
			SetDataInDataSet(COINS_KEY, Coins.ToString());
		else
			SetDatasetMultiple(COINS_KEY, Coins.ToString());
		
		UpdateCoinsEvent();
	}

	private void Load()
	{
		var data = PlayerPrefs.GetString(DATA_KEY, string.Empty);
		_userInfo = new AccountInfo();

		if (data == string.Empty)
		{
			Coins = DEFAULT_COINS;
			Level = DEFAULT_LEVEL;
			Experience = DEFAULT_XP;
		}
		else
		{
			var dict = Json.Deserialize(data) as Dictionary<string, object>;

			if (dict.ContainsKey(USER_STATUS))
				_userStatus = EnumUtility.ParseEnum<UserStatus>((string)dict[USER_STATUS]);
			if (dict.ContainsKey(USER_KEY))
				_userInfo.UserID = (string)dict[USER_KEY];
			if (dict.ContainsKey(COINS_KEY))
				Coins = Convert.ToInt32(dict[COINS_KEY]);
			else
				Coins = DEFAULT_COINS;
			if (dict.ContainsKey(LEVEL_KEY))
				Level = Convert.ToInt32(dict[LEVEL_KEY]);
			else
				Level = DEFAULT_LEVEL;
			if (dict.ContainsKey(EXPERIENCE_KEY))
				Experience = Convert.ToInt32(dict[EXPERIENCE_KEY]);
			else
				Experience = DEFAULT_XP;
			if (dict.ContainsKey(USER_NAME_KEY))
				_userInfo.UserName = (string)dict[USER_NAME_KEY];
			
			if (dict.ContainsKey(FIRST_HOME))
				_firstTimeHome = (bool)dict[FIRST_HOME];
			if (dict.ContainsKey(FIRST_ROUTINE))
				_firstTimeRoutines = (bool)dict[FIRST_ROUTINE];
			if (dict.ContainsKey(FIRST_CALENDAR))
				_firstTimeCalendar = (bool)dict[FIRST_CALENDAR];
			if (dict.ContainsKey(FIRST_WORKOUT))
				_firstTimeWorkout = (bool)dict[FIRST_WORKOUT];
			if (dict.ContainsKey(FIRST_TEAM))
				_firstTimeTeam = (bool)dict[FIRST_TEAM];
			if (dict.ContainsKey(FIRST_FRIEND))
				_firstTimeFriends = (bool)dict[FIRST_FRIEND];
			if (dict.ContainsKey(FIRST_SINGLE))
				_firstTimeSingleExercise = (bool)dict[FIRST_SINGLE];
			if (dict.ContainsKey(FIRST_PLAN))
				_firstTimeWorkoutPlan = (bool)dict[FIRST_PLAN];
			if (dict.ContainsKey(FIRST_MANAGE))
				_firstTimeManagePlans = (bool)dict[FIRST_MANAGE];
			if (dict.ContainsKey(FIRST_DAILY))
				_firstTimeDaily = (bool)dict[FIRST_DAILY];
			if (dict.ContainsKey(FIRST_GAMES))
				_firstTimeGames = (bool)dict[FIRST_GAMES];
			if (dict.ContainsKey(FIRST_INBOX))
				_firstTimeInbox = (bool)dict[FIRST_INBOX];
		}

		UpdateCoinsEvent();
		UpdateExperienceEvent();

		_personalRecords = new PersonalRecords(PlayerPrefs.GetString(PR_KEY, string.Empty));
		_loginUsed = (Login)PlayerPrefs.GetInt(LOGIN_KEY, 0);
	}
		
	public void Save()
	{
		var val = new Dictionary<string, object>();
		val.Add(USER_KEY, _userInfo.UserID);
		val.Add(COINS_KEY, Coins);
		val.Add(LEVEL_KEY, CalculateRealLevel());
		val.Add(EXPERIENCE_KEY, CalculateRealExp());
		val.Add(USER_STATUS, _userStatus.ToString());
		val.Add(USER_NAME_KEY, _userInfo.UserName);

		val.Add(FIRST_HOME, _firstTimeHome);
		val.Add(FIRST_ROUTINE, _firstTimeRoutines);
		val.Add(FIRST_CALENDAR, _firstTimeCalendar);
		val.Add(FIRST_WORKOUT, _firstTimeWorkout);
		val.Add(FIRST_TEAM, _firstTimeTeam);
		val.Add(FIRST_FRIEND, _firstTimeFriends);
		val.Add(FIRST_SINGLE, _firstTimeSingleExercise);
		val.Add(FIRST_PLAN, _firstTimeWorkoutPlan);
		val.Add(FIRST_MANAGE, _firstTimeManagePlans);
		val.Add(FIRST_DAILY, _firstTimeDaily);
		val.Add(FIRST_GAMES, _firstTimeGames);
		val.Add(FIRST_INBOX, _firstTimeInbox);
		
		PlayerPrefs.SetString(DATA_KEY, Json.Serialize(val));
	}

	public void SavePRs()
	{
		PlayerPrefs.SetString(PR_KEY, _personalRecords.ToString());
		PlayerPrefs.Save();
	}
		
	public bool CanManipulateData()
	{
		return (!CurrentUser.Guest && Application.internetReachability != NetworkReachability.NotReachable);
	}

	public void MakeOwner()
	{
		_hasOwnerPrivelages = true;
	}

	public int GoalComplete(int exp)
	{
		var earnedCoins = CalculateCoins(exp);
		AddCoins(earnedCoins);

		UpdateCoinsEvent();

		GainExp(exp);
		if (_userDataset != null)
			_userDataset.Synchronize();

		Save();
		return earnedCoins;
	}
	public int CalculateCoins(int exp)
	{
		return Mathf.RoundToInt(exp / (float)XP_TO_COINS);
	}

	public void SetUsername(string username)
	{
		_userInfo.UserName = username;
		_creatingUsername = false;
		SetDataInDataSet(USER_NAME_KEY, username, false);
	}

	public void SetStatusNoConnection()
	{
		_lastStatus = _userStatus;
		_userStatus = UserStatus.NO_SERVICE_CONNECTION;
	}

	#region Setup

	public void SetLogin(Login login)
	{
		_loginUsed = login;
		PlayerPrefs.SetInt(LOGIN_KEY, (int)_loginUsed);
		PlayerPrefs.Save();
	}

	public void NoLogin()
	{
		if (_userStatus == UserStatus.GUEST)
		{
			_syncFromLogin = true;
			SetUpSyncDataset();
			if (guestUser != null)
				guestUser(true);
		}
		else
		{
			if (guestUser != null)
				guestUser(false);
		}
	}

	private void UpdateCoinsEvent()
	{
		if (updatedCoins != null)
			updatedCoins(Coins);
	}

	private void UpdateExperienceEvent()
	{
		if (gainedExperience != null)
			gainedExperience(CalculateRealExp());
	}

	private void UpdateLevelEvent()
	{
		if (updatedLevel != null)
			updatedLevel(Level);
	}

	#endregion

	#region Setters

	private void StopLoader()
	{
		if (_setupCognito)
			_setupCognito = false;

		if (_syncFromLogin)
		{
			LoadAlert.Instance.Done();
			_syncFromLogin = false;
		}
	}

	public void UpdateAge(string age)
	{
		SetDataInDataSet(AGE_KEY, age, true);
	}

	public void UpdateWeight(string weight)
	{
		double.TryParse(weight, out _weight);
		SetDataInDataSet(WEIGHT_KEY, weight, true);
	}
	
	public void UpdateFeet(string feet)
	{
		_height.UpdateFeet(int.Parse(feet));
		SetDataInDataSet(HEIGHT_KEY, _height.TotalHeight.ToString(), true);
	}

	public void UpdateInches(string inches)
	{
		_height.UpdateInches(int.Parse(inches));
		SetDataInDataSet(HEIGHT_KEY, _height.TotalHeight.ToString(), true);
	}

	public void UpdateHeight(string height)
	{
		SetDataInDataSet(HEIGHT_KEY, height, true);
	}

	private void ProcessAge(string age, bool setData = false)
	{
		StatisticsView.Instance.UpdateAge(age);
		if (setData)
			UpdateAge(age);
	}

	private void ProcessWeight(string weight, bool setData = false)
	{
		double.TryParse(weight, out _weight);
		StatisticsView.Instance.UpdateWeight(weight);
		if (setData)
			UpdateWeight(weight);
	}

	private void ProcessHeight(string height, bool setData = false)
	{
		var centimeters = 0.0;
		if (double.TryParse(height, out centimeters))
			_height = new Height(centimeters);
		else
			_height = new Height();
		StatisticsView.Instance.UpdateHeight(_height);
		if (setData)
			UpdateHeight(height);
	}

	#endregion
	#region Dataset Methods

	public void PauseSync()
	{
		_skipSync = true;
	}

	public void ResumeSync()
	{
		_skipSync = false;
	}

	public void SetDirty()
	{
		if (!_datasetDirty)
			_datasetDirty = true;
	}

	public void SetDatasetMultiple(string key, string value)
	{
		if (_userDataset != null)
			_userDataset.Put(key, value);
		
		SetDirty();
	}
	
	public void SetDataInDataSet(string key, string value, bool flagDirty = false)
	{
		if (_userDataset == null)
			return;

		_userDataset.Put(key, value);

		if (flagDirty)
			SetDirty();
		else
			_userDataset.Synchronize();
	}

	public string GetDataFromDataSet(string key)
	{
		return _userDataset.Get(key);
	}

	public bool DataSetHasData(string key)
	{
		return (_userDataset.GetSizeInBytes(key) > 0);
	}

	#endregion

	#region Login Stubs

	public void ContinueLoading()
	{
		if (_setupCognito)
			LoadAlert.Instance.StartLoad(CONNECTING, null);
	}

	private void SetupDynamoDB()
	{
		SetLastRefreshTime();
		SetUpSyncDataset();
		AWSBinding.Instance.Init();
	}

	public void SetupCognito()
	{
		CognitoSyncClientManager.init();
		
		_syncManager = CognitoSyncClientManager.CognitoSyncManagerInstance;
		if (cognitoSetup != null)
			cognitoSetup(_loginUsed);
	}

	#endregion

	#region Callbacks

	// everything to do once the dataset is established
	private void SetUpSyncDataset()
	{
		_userDataset = _syncManager.OpenOrCreateDataset(DATA_KEY);
		_userDataset.ClearAllDelegates();
		_userDataset.OnSyncSuccess += SyncSuccess;
		_userDataset.OnSyncFailure += SyncFailure;
		_userDataset.OnDatasetMerged += DataSetMerged;
		
		if (_userStatus != UserStatus.FIRST_TIME)
			_userDataset.Synchronize();
		else
			PopulateDataset();
	}

	private void SetLastRefreshTime()
	{
		_lastRefresh = DateTime.Now;
	}

	private void ExceptionLoad()
	{
		MainViewController.LoadMain();
	}

	// putting data into the database is important
	private void PopulateDataset()
	{
		var currentId = _userDataset.Get(USER_KEY);
		if (currentId == null || currentId == string.Empty)
			_userDataset.Put(USER_KEY, Guid.NewGuid().ToString());
		if (_userDataset.GetSizeInBytes(COINS_KEY) < 1)
			_userDataset.Put(COINS_KEY, Coins.ToString());
		if (_userDataset.GetSizeInBytes(EXPERIENCE_KEY) < 1)
			_userDataset.Put(EXPERIENCE_KEY, Experience.ToString());
		if (_userDataset.GetSizeInBytes(LEVEL_KEY) < 1)
			_userDataset.Put(LEVEL_KEY, Level.ToString());
		if (_userStatus == UserStatus.AUTHENTICATED)
			_userDataset.Put(GUEST_KEY, "0");
		
		_userDataset.Synchronize();
	}

	private void SyncSuccess(object sender, SyncSuccessEvent e)
	{
		// store when we sync
		SetLastRefreshTime();

		if (_datasetDirty)
			_datasetDirty = false;

		//retrieving data from the database
		var username = _userDataset.Get(USER_NAME_KEY);
		var id = _userDataset.Get(USER_KEY);
		if (id != null && id != string.Empty)
			_userInfo.UserID = id;
		else
		{
			_userInfo.UserID = Guid.NewGuid().ToString();
			_userDataset.Put(USER_KEY, _userInfo.UserID);
		}
		if (username != null)
			_userInfo.UserName = username;
		var coinStr = _userDataset.Get(COINS_KEY);
		if (coinStr != null)
		{
			Coins = int.Parse(coinStr);
			UpdateCoinsEvent();
		}
		var expStr = _userDataset.Get(EXPERIENCE_KEY);
		if (expStr != null)
		{
			Experience = int.Parse(expStr);
			_temporaryExp = 0;
			UpdateExperienceEvent();
		}
		var levelStr = _userDataset.Get(LEVEL_KEY);
		if (levelStr != null)
		{
			Level = int.Parse(levelStr);
			UpdateLevelEvent();
		}
		
		// statistics
		var newData = _userDataset.Get(HEIGHT_KEY);
		if (newData != null)
			ProcessHeight(newData);
		newData = _userDataset.Get(WEIGHT_KEY);
		if (newData != null)
			ProcessWeight(newData);
		newData = _userDataset.Get(AGE_KEY);
		if (newData != null)
			ProcessAge(newData);

		RestoreSubscriptions();

		if (_userStatus != UserStatus.GUEST)
		{
			if (username == null || username == string.Empty)
            {
				StopLoader();
				_creatingUsername = true;
				
				if (UserCreated != null)
					UserCreated("True");
				return;
            }
		}

		if (_lastStatus == UserStatus.FIRST_TIME)
			MainViewController.LoadMain();

		if (_userStatus == UserStatus.AUTHENTICATED && _userInfo.FriendsList.Count == 0)
			AWSBinding.Instance.LoadUserData(_userInfo);

		if (_syncFromLogin) 
		{
			GoogleAnalytics.Client.SetApplicationInstallerID(_userInfo.UserID);
			Fiksu.SetClientID(_userInfo.UserID);
		}

		Save();
		StopLoader();
	}

	private void SyncFailure(object sender, SyncFailureEvent e)
	{
		StopLoader();
		AlertView.Present("Error", "An error occurred trying to synchronize your data.", null, null, false, string.Empty);
		if (_lastStatus == UserStatus.FIRST_TIME)
			MainViewController.LoadMain();
	}

	private bool DataSetMerged(Dataset dataset, List<string> datasetNames)
	{
		for (int i = 0; i < datasetNames.Count; i++)
			Debug.Log("merged dataset" + datasetNames[i]);
		
		return true;
	}
	
	private IEnumerator SynchronizeCoroutine()
	{
		yield return new WaitForSeconds(60f);
		_userDataset.Synchronize();
	}

	private void HealthKitInitialized()
	{
		HealthKitBinding.GetAge();
		HealthKitBinding.GetHeight();
		HealthKitBinding.GetWeight();
		HealthKitBinding.GetBiologicalSex();		
	}

	private void ReceivedAge(string age)
	{
		ProcessAge(age, true);
	}

	private void ReceivedWeight(string weight)
	{
		if (!double.TryParse(weight, out _weight))
			_weight = 0;
		else
			_weight *= 1000;
		_weight *= 0.00220462;
		ProcessWeight(_weight.ToString(), true);
	}

	private void ReceivedHeight(string height)
	{
		ProcessHeight(height, true);
	}

	private void ReceivedBiologicalSex(string sex)
	{
		_biologicalSex = EnumUtility.ParseEnum<BiologicalSex>(sex);
	}

	private void ReceivedGFHeight(string height)
	{
		var fHeight = 0.0;
		if (double.TryParse(height, out fHeight))
		{
			fHeight *= 100;
			ProcessHeight(fHeight.ToString(), true);
		}
		else
			ProcessHeight(height, true);
	}

	private void FacebookLoggedIn()
	{
		CognitoSyncClientManager.CognitoAWSCredentialsInstance.AddLogin(FACEBOOK_KEY, FB.AccessToken);
		_userStatus = UserStatus.AUTHENTICATED;
		_syncFromLogin = true;
		_setupCognito = true;
		SetupDynamoDB();
	}

	private void GuestLoggedIn()
	{
		_lastStatus = _userStatus;
		SetLogin(Login.NONE);
		_userStatus = UserStatus.GUEST;
		_syncFromLogin = true;
		SetUpSyncDataset();
	}

	private void FacebookLoggedOut()
	{
		_fromSettings = true;	
		_lastStatus = _userStatus;
		_userStatus = UserStatus.GUEST;
		SetLogin(Login.NONE);
		CognitoSyncClientManager.CognitoAWSCredentialsInstance.RemoveLogin(FACEBOOK_KEY);
	}

	private void GooglePlusLoggedIn()
	{
		CognitoSyncClientManager.CognitoAWSCredentialsInstance.AddLogin(GOOGLE_KEY, GooglePlusAPI.Instance.IdToken);
		_userStatus = UserStatus.AUTHENTICATED;
		_syncFromLogin = true;
		_setupCognito = true;
		SetupDynamoDB();
	}

	private void GooglePlusLoggedOut()
	{
		_fromSettings = true;
		_lastStatus = _userStatus;
		SetLogin(Login.NONE);
		_userStatus = UserStatus.GUEST;
		CognitoSyncClientManager.CognitoAWSCredentialsInstance.RemoveLogin(GOOGLE_KEY);
	}

	private void DeveloperLogin(string identity)
	{
		_syncFromLogin = true;
		_setupCognito = true;
		LanlevexFitCredentials.DeveloperId = true;
		CognitoSyncClientManager.CognitoAWSCredentialsInstance.AddLogin("login.lanlevex.atarifit", identity);
		_userStatus = UserStatus.AUTHENTICATED;
		SetupDynamoDB();
	}

	private void DeveloperLogout()
	{
		_fromSettings = true;
		_lastStatus = _userStatus;
		SetLogin(Login.NONE);
		_userStatus = UserStatus.GUEST;
		LanlevexFitCredentials.DeveloperId = false;
		CognitoSyncClientManager.CognitoAWSCredentialsInstance.RemoveLogin("login.lanlevex.atarifit");
	}

	private void UserDataLoaded(AccountInfo info)
	{
		if (info != null)
			_userInfo.FriendsList = info.FriendsList;
		AWSBinding.Instance.GetTeam();
	}

	private void SaveUserData()
	{
		AWSBinding.Instance.UpdateUserData(_userInfo);
	}

	private void SplashScreenLoaded()
	{
		SetupCognito();
		_lastRefresh = DateTime.Now;
	}

	#endregion
}
