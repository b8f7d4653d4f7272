/*
 * Shows the current team's message feed and the team actions. AWSBinding events drive it.
 * GetTeamData replaces the local TeamInfo and starts a feed load that walks MessagePrefixes in
 * order, one request at a time. GetFeedData advances the prefix cursor and requests again, while
 * MaxFeedLoaded records whether a prefix has more pages. A coroutine turns the received items into
 * TeamMessage objects in _info.Feed and, while the view is active, into list elements. Update
 * requests the next chunk when the list is scrolled near its bottom. TeamInfo, TeamInvite and
 * TeamMessage are the DynamoDB table models.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ScrollRectDirection = UnityEngine.UI.ScrollRect.MovementType;

using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon;
using dranevel.UI;
using dranevel.Localization;

public class Team : UIListView {
	/// <summary>
	/// Used in two ways: Activation trims the feed back to this many messages, and Update pages
	/// only once the feed holds at least this many.
	/// </summary>
	public const int ITEMS_PER_LOAD = 20;
	private const int ITEMS_PER_FEED_CHUNK = 18;
	private const int MAX_FEED_CHUNKS = 2;
	public static event Action<string> LoadComplete;

	[LocalizationKey("Header")]
	private string HEADER = "YOUR TEAM";
	[LocalizationKey("Create")]
	private string CREATE = "CREATE TEAM";
	[LocalizationKey("Invite")]
	private string INVITE = "INVITE MEMBER";
	[LocalizationKey("Leave")]
	private string LEAVE = "LEAVE TEAM";
	[LocalizationKey("Join")]
	private string JOIN = "JOIN TEAM";
	[LocalizationKey("NoTeamMessage")]
	private string NO_TEAM_MESSAGE = "( join a team or create a team and add members to get updates! )";
	[LocalizationKey("NoFeedMessage")]
	private string NO_FEED_MESSAGE = "( you have no updates )";
	[LocalizationKey("WelcomeHeader")]
	private string WELCOME_HEADER = "Welcome to Teams!";
	[LocalizationKey("WelcomeBody")]
	private string WELCOME_BODY = "Teams is where you can share you progress with others and see how they are doing. You're not on a team right now, but you can make one or join one.";
	[LocalizationKey("GuestHeader")]
	private string GUEST_HEADER = "Guest User";
	[LocalizationKey("GuestBody")]
	private string GUEST_BODY = "Please login, or create an account, to use this feature.";
	[LocalizationKey("NoInternetHeader")]
	private string NO_INTERNET_HEADER = "No Connection";
	[LocalizationKey("NoInternetBody")]
	private string NO_INTERNET_BODY = "Please make sure that you have an internet connection.";
	[LocalizationKey("CreateTeamHeader")]
	private string CREATE_TEAM_HEADER = "Create Team";
	[LocalizationKey("CreateTeamBody")]
	private string CREATE_TEAM_BODY = "Team Name";
	[LocalizationKey("Placeholder")]
	private string PLACEHOLDER = "Enter text...";
	[LocalizationKey("InviteHeader")]
	private string INVITE_HEADER = "Invite Teammate";
	[LocalizationKey("InviteBody")]
	private string INVITE_BODY = "Username";
	[LocalizationKey("LeaveHeader")]
	private string LEAVE_HEADER = "Leave Team";
	[LocalizationKey("LeaveBody")]
	private string LEAVE_BODY = "You can only be on one team at a time, so you'll have to leave this one to join a new one. Are you sure you want to leave?";
	[LocalizationKey("InviteErrorHeader")]
	private string INVITE_ERROR_HEADER = "Can't Send Invite";
	[LocalizationKey("InviteErrorNoTeam")]
	private string INVITE_ERROR_NO_TEAM = "You are a not part of a team. No invitation was sent.";
	[LocalizationKey("InviteErrorOnTeam")]
	private string INVITE_ERROR_ON_TEAM = "This user is already a team member.";
	[LocalizationKey("JoinHeader")]
	private string JOIN_HEADER = "Joining Teams";
	[LocalizationKey("JoinBody")]
	private string JOIN_BODY = "To join a team, you need an invitation. Ask one of your friends with LanlevexFit to invite you. Make sure they have your username.";
	[LocalizationKey("InvalidUsernameHeader")]
	private string INVALID_USERNAME_HEADER = "Invalid Username";
	[LocalizationKey("InvalidUsernameBody")]
	private string INVALID_USERNAME_BODY = "The username you entered doesn't exist.";
	
	public float PollFeedTime;
	/// <summary>
	/// True when the feed holds more than 36 messages and the item index is not on the last
	/// message.
	/// </summary>
	public bool ShouldFlip { get {return _info.Feed.Count > 36 && _feedItemIndex < _info.Feed.Count-1;} }
	/// <summary>
	/// Compares the index in 18-item chunks. For example, index 37 gives 37/18 ≈ 2.06 &gt; 2, so it
	/// is true, while index 36 gives exactly 2 and is false.
	/// </summary>
	public bool ShouldLoadPrev { get { return _feedItemIndex > 0 && (_feedItemIndex/(float)ITEMS_PER_FEED_CHUNK) > MAX_FEED_CHUNKS ; } }
	/// <summary>
	/// Normalized vertical scroll position, where 0 is the bottom and 1 the top. At or below this
	/// value, Update loads the next chunk.
	/// </summary>
	private const float BOTTOM_FLIP_POS = 0.06f;
	/// <summary>
	/// Attribute names read from each DynamoDB item in DocumentToTeamMessage.
	/// </summary>
	private const string OWNER_KEY = "Owner";
	private const string MESSAGE_KEY = "Content";
	private const string MESSAGE_PREFIX_KEY = "MessagePrefix";
	private const string MESSAGE_ID_KEY = "MessageID";
	private const string MESSAGE_INFO_KEY = "MessageInfo";
	private const string LIKED_MESSAGE_KEY = "UserLikes";
	private const string DATE_KEY = "Date";
	public Text _emptyMessageText;
	public Text Title;
	public UIButton _createButton;
	public UIButton _joinButton;
	public UIButton _inviteButton;
	public UIButton _leaveButton;
	public ScrollRect _scrollRect;
	public TeamFeedElement _feedPrefab;
	public List<TeamFeedChunk> _feedChunks;

	private TeamInfo _info;
	/// <summary>
	/// Set by JoinTeam and cleared by GetTeamData. While it is set, Activation requests the team
	/// again.
	/// </summary>
	private bool _teamChanged = false;
	/// <summary>
	/// True when the current prefix still has pages, so ContinueFeedGet calls LoadMoreMessages
	/// instead of querying the next prefix.
	/// </summary>
	private bool _prefixHasMore = false;
	/// <summary>
	/// Marks that the current load should end. Whichever finishes next, the conversion coroutine or
	/// an empty page in GetFeedData, clears it and calls LoadDone.
	/// </summary>
	private bool _doneLoading = false;
	/// <summary>
	/// Together with _initialMaxPrefix, this is a snapshot of the cursor taken at the first
	/// MaxFeedLoaded. Activation rewinds to it, and -1 in _initialMaxPrefix means no snapshot
	/// exists.
	/// </summary>
	private bool _previousPrefixStatus = false;
	/// <summary>
	/// Once set, Update stops paging until the next Activation clears it.
	/// </summary>
	private bool _allPrefixesLoaded = false;
	private int _chunkIndex = 0;
	private int _totalChunkIndex = 0;
	private int _feedItemIndex = 0;
	private int _prefixIndex = 0;
	private int _initialMaxPrefix = -1;
	/// <summary>
	/// Holds the invited name between CheckExistingUsername and its UsernameExists callback, and is
	/// emptied after each result.
	/// </summary>
	private string _currentInviteName;

	void Update() {
		if(_scrollRect.enabled && !_allPrefixesLoaded && _info.Feed.Count >= ITEMS_PER_LOAD){
			if(_scrollRect.normalizedPosition.y <= BOTTOM_FLIP_POS){
				// Disabling the ScrollRect stops repeat triggers while a chunk loads. LoadDone
				// enables it again.
				_scrollRect.enabled = false;
				this.LoadNextChunk();
			}
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////
	// Overide
	
	protected override void OnInit(bool inCurrentViewController) {
		// Every subscription made here is removed in CleanUp, so the two lists must change
		// together or handlers stay attached after CleanUp.
		base.OnInit (inCurrentViewController);
		_info = new TeamInfo ();
		AWSBinding.JoinTeam += this.JoinTeam;
		AWSBinding.GetTeamData += this.GetTeamData;
		AWSBinding.GetMessageData += this.GetFeedData;
		AWSBinding.MaxFeedLoaded += this.MaxFeedLoaded;
		GoalCompleteView.SendFeedMessage += this.PostMessage;
		MessageView.HasTeam += this.HasTeam;
		FriendUI.sendInvite += this.InviteConfirm;
		_feedItemIndex = 0;
		_totalChunkIndex = 0;
	}
	protected override void Activation () {
		base.Activation ();
		// The welcome alert is shown once, because the flag is cleared right after.
		if(LanlevexFitUser.CurrentUser.FirstTimeTeam){
		AlertView.Present(WELCOME_HEADER, WELCOME_BODY, null, null);
			LanlevexFitUser.CurrentUser.FirstTimeTeam = false;
		}
		_allPrefixesLoaded = false;
		// Refetch when a join happened, or when a signed-in user has no known team ID yet.
		if(_teamChanged || (LanlevexFitUser.CurrentUser.Authenticated && _info.TeamID == string.Empty))
			AWSBinding.Instance.GetTeam ();
		if(_initialMaxPrefix != -1){
			// Keeps only the first ITEMS_PER_LOAD messages (for example, 50 loaded keeps 20 and
			// removes 30). It then rewinds the prefix cursor to the snapshot so paging continues
			// from the end of the first page.
			_info.Feed.RemoveRange(ITEMS_PER_LOAD, _info.Feed.Count-ITEMS_PER_LOAD);
			_prefixIndex = _initialMaxPrefix;
			_prefixHasMore = _previousPrefixStatus;
			AWSBinding.Instance.ResetSearch();
		}
		// Rebuilds the elements from _info.Feed and scrolls to the top, where 1 is the top
		// position.
		ClearElements ();
		PopulateFeed ();
		_scrollRect.verticalNormalizedPosition = 1;
		enabled = true;
	}
	protected override void Deactivation () {
		base.Deactivation ();
		ClearElements ();
		// Stops Update from paging while the view is hidden.
		enabled = false;
	}
	protected override void CleanUp () {
		base.CleanUp ();
		AWSBinding.GetTeamData -= this.GetTeamData;
		AWSBinding.GetMessageData -= this.GetFeedData;
		AWSBinding.MaxFeedLoaded -= this.MaxFeedLoaded;
		AWSBinding.JoinTeam -= this.JoinTeam;
		GoalCompleteView.SendFeedMessage -= this.PostMessage;
		MessageView.HasTeam -= this.HasTeam;
		FriendUI.sendInvite -= this.InviteConfirm;
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////////
	// UI Actions

	public void OpenCreateTeam () {
		// Guests and offline users get an explanatory alert instead of the name prompt. An entered
		// name goes to TeamNameConfirm.
		if(LanlevexFitUser.CurrentUser.Guest)
			AlertView.Present(GUEST_HEADER, GUEST_BODY, null, null);
		else if(Application.internetReachability == NetworkReachability.NotReachable)
			AlertView.Present(NO_INTERNET_HEADER, NO_INTERNET_BODY, null, null);
		else
			SingleInputAlert.Instance.Present(CREATE_TEAM_HEADER, CREATE_TEAM_BODY, PLACEHOLDER, TeamNameConfirm);
	}
	public void OpenSendInvite () {
		// No guest or connection check is made here, because InviteConfirm performs those checks
		// on the entered name.
		SingleInputAlert.Instance.Present(INVITE_HEADER, INVITE_BODY, PLACEHOLDER, InviteConfirm);
	}
	public void LeaveTeam () {
		AlertView.Present(LEAVE_HEADER, LEAVE_BODY, LeaveConfirm, null, true);
	}
	/// <summary>
	/// Only explains that an invitation is needed. The private overload taking a TeamInfo handles
	/// the join event.
	/// </summary>
	public void JoinTeam () {
		AlertView.Present(JOIN_HEADER, JOIN_BODY, null, null);
	}
	/// <summary>
	/// Keeps an existing feed list but resets the ID, members and prefixes. A null _info is
	/// replaced by a new object with an empty feed.
	/// </summary>
	private void InitInfo () {
		if(_info == null){
			_info = new TeamInfo ();
			_info.Feed = new List<TeamMessage>();
		}
		_info.TeamID = string.Empty;
		_info.Members = new List<string>();
		_info.MessagePrefixes = new List<string>();
	}
	private void LoadDone () {
		LoadAlert.Instance.Done();
		if(!_scrollRect.enabled)
			_scrollRect.enabled = true;
	}
	/// <summary>
	/// Rebuilds the visible elements only while active. It always clears the snapshot, so the next
	/// Activation does not trim the feed.
	/// </summary>
	public void Reset () {
		if(_active){
			ClearElements ();
			PopulateFeed ();
		}
		_initialMaxPrefix = -1;
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////
	// Feed Message/Messages functions

	private System.Collections.IEnumerator DocumentToTeamMessage (List<Dictionary<string, AttributeValue>> data) {
		// Works on a copy, so later changes to the passed list do not affect a coroutine that is
		// still yielding.
		var localData = new List<Dictionary<string, AttributeValue>>(data);
		// Walks the items from last to first, appending them in that reversed order, one item per
		// frame. Attributes that are missing keep TeamMessage's defaults.
		for(int a = localData.Count-1; a >= 0; a--){
			Dictionary<string, AttributeValue> item = localData[a];
			TeamMessage message = new TeamMessage();
			if(item.ContainsKey (MESSAGE_PREFIX_KEY))
				message.MessagePrefix = item[MESSAGE_PREFIX_KEY].S;
			if(item.ContainsKey (MESSAGE_ID_KEY))
				message.MessageID = item[MESSAGE_ID_KEY].S;
			if(item.ContainsKey (DATE_KEY))
				message.Date = item[DATE_KEY].S;
			if(item.ContainsKey(MESSAGE_KEY))
				message.Content = item[MESSAGE_KEY].S;
			if(item.ContainsKey(LIKED_MESSAGE_KEY))
				message.UserLikes = item[LIKED_MESSAGE_KEY].SS;
			if(item.ContainsKey(OWNER_KEY))
				message.Owner = item[OWNER_KEY].S;
			_info.Feed.Add(message);
			// The feed always grows, but elements are created only while active. Activation later
			// rebuilds them from the feed.
			if(_active)
				AddFeedElement(message);
			yield return null;
		}
		
		// Runs after the last item, so the loading alert closes only once the conversion has
		// finished.
		if(_doneLoading){
			_doneLoading = false;
			LoadDone ();
		}
	}
	public void PostMessage (TeamMessage info) {
		if(LanlevexFitUser.CurrentUser != null && LanlevexFitUser.CurrentUser.CanManipulateData()){
			// Without a known team ID, the message is dropped and only a team fetch is requested.
			if(_info.TeamID == string.Empty){
				AWSBinding.Instance.GetTeam ();
				return;
			}
			// The stored prefix becomes the team ID, a dash, then the incoming prefix; for
			// example, "abc" and "P" give "abc-P".
			info.MessagePrefix = _info.TeamID+"-"+info.MessagePrefix;
			_info.Feed.Add (info);
			AWSBinding.Instance.UpdateMessage (info);
			// A new prefix is added to the team record so that later feed loads query it.
			if(!_info.MessagePrefixes.Contains(info.MessagePrefix)){
				_info.MessagePrefixes.Add (info.MessagePrefix);
				AWSBinding.Instance.UpdateTeam (_info);
			}
		}
	}
	public void GetFeed () {
		if(LanlevexFitUser.CurrentUser != null && LanlevexFitUser.CurrentUser.CanManipulateData()){
			if(_info.Feed != null)
				_info.Feed.Clear ();
			// Restarts at the first prefix with no page pending.
			_prefixIndex = 0;
			_prefixHasMore = false;
			ContinueFeedGet ();
		}
	}
	private void ContinueFeedGet () {
		// Past the last prefix, nothing is requested. _doneLoading lets the running coroutine, or
		// GetFeedData, close the loading alert.
		if(_prefixIndex >= _info.MessagePrefixes.Count){
			Debug.Log ("prefixes done");
			_doneLoading = true;
			_allPrefixesLoaded = true;
			return;
		}
		if(_prefixHasMore)
			AWSBinding.Instance.LoadMoreMessages ();
		else
			AWSBinding.Instance.GetMessages (_info.MessagePrefixes[_prefixIndex]);
	}
	private void PopulateFeed(){
		// Show information based on expected requests
		if(_info != null && _info.TeamID != null && _info.TeamID != string.Empty){
			if(_info.Feed != null && _info.Feed.Count > 0) {
				// Set feed data
				for(int a = 0; a < _info.Feed.Count; a++)
					AddFeedElement (_info.Feed[a]);
			}else{
				_emptyMessageText.text = NO_FEED_MESSAGE;
				ActivateEmptyItem ();
			}

			_inviteButton.Activate ();
			_leaveButton.Activate ();
			_createButton.Deactivate ();
			_joinButton.Deactivate ();
		}else{
			_emptyMessageText.text = NO_TEAM_MESSAGE;
			ActivateEmptyItem ();
			_createButton.Activate ();
			_joinButton.Activate ();
		}
	}
	private void AddFeedElement (TeamMessage message) {
		TeamFeedElement element = (TeamFeedElement)Instantiate (_feedPrefab, Vector3.zero, Quaternion.identity);
		element.Initialize (message);
		AddElement (element);
	}
	private void StepFeedIterBack () {
		// Moves back one 18-item chunk. LoadPrevChunk calls this twice, so for example an index of
		// 54 becomes 18 and the chunk count drops by 2.
		_feedItemIndex -= ITEMS_PER_FEED_CHUNK;
		_totalChunkIndex--;
	}


	public void LoadNextChunk(){
		// No prefixes remain, so the loading state ends at once instead of sending a request.
		if(_prefixIndex >= _info.MessagePrefixes.Count){
			_allPrefixesLoaded = true;
			LoadDone ();
			return;
		}
		LoadAlert.Instance.StartLoad("Loading", null, 1, 20, 0.15f);
		ContinueFeedGet ();
	}
	public void LoadPrevChunk(){
		StepFeedIterBack ();
		StepFeedIterBack ();
		ClearElements ();
		PopulateFeed ();
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////
	// Team functions
	
	private void JoinTeam (TeamInfo info) {
		// No team has the invite's ID any more (its last member left), so the stored ID is cleared.
		if(info == null){
			AWSBinding.Instance.LeaveCurrentTeam ();
			return;
		}
		_info = info;
		// Only a signed-in, non-guest, online user is added to Members and the team saved.
		if(LanlevexFitUser.CurrentUser != null && !LanlevexFitUser.CurrentUser.Guest && Application.internetReachability != NetworkReachability.NotReachable){
			_info.Members.Add (LanlevexFitUser.CurrentUser.Username);
			AWSBinding.Instance.UpdateTeam (_info);
		}
		// The next Activation fetches the joined team and its feed.
		_teamChanged = true;
	}
	private void GetTeamData (TeamInfo info) {
		_teamChanged = false;
		// InitInfo keeps the current feed list. GetFeed clears it only when prefixes arrive.
		InitInfo ();
		_info.TeamID = info.TeamID;
		if(info.Members != null){
			_info.Members = info.Members;
		}
		if(info.MessagePrefixes != null){
			_info.MessagePrefixes = info.MessagePrefixes;
			// The feed load starts only when the fetched team has a prefix list.
			GetFeed ();
		}
		_info.OwnerID = info.OwnerID;
		_info.TeamName = info.TeamName;
		// Rebuilds the elements and clears the snapshot, so the first MaxFeedLoaded of the new
		// load takes a fresh one.
		Reset ();
	}
	private void GetFeedData (List<Dictionary<string, AttributeValue>> messages) {
		if(_info.Feed == null)
			_info.Feed = new List<TeamMessage>();
		if(messages.Count < 1){
			// An empty page moves straight on to the next prefix.
			_prefixIndex++;
			ContinueFeedGet ();
			// No coroutine runs for an empty page, so a load that it ends is closed here.
			if(_doneLoading){
				_doneLoading = false;
				LoadDone ();
			}
		}else{
			// The cursor advances and the next request is sent while the coroutine is still
			// converting this page.
			StartCoroutine (DocumentToTeamMessage (messages));
			_prefixHasMore = false;
			_prefixIndex++;
			ContinueFeedGet ();
		}
	}
	private void MaxFeedLoaded (List<Dictionary<string, AttributeValue>> messages, bool prefixDone) {
		if(_info.Feed == null)
			_info.Feed = new List<TeamMessage>();
		// Marks this page as the end of the load, so the coroutine closes the loading alert when
		// it finishes.
		_doneLoading = true;
		StartCoroutine (DocumentToTeamMessage (messages));
		// When the prefix is done, the cursor moves on. Otherwise it stays and _prefixHasMore
		// routes the next request to LoadMoreMessages.
		if(prefixDone){
			_prefixIndex++;
			_prefixHasMore = false;
		}else
			_prefixHasMore = true;
		if(_prefixIndex >= _info.MessagePrefixes.Count){
			_allPrefixesLoaded = true;
		}
		// Only the first call after a Reset records the snapshot that Activation rewinds to.
		if(_initialMaxPrefix == -1){
			_initialMaxPrefix = _prefixIndex;
			_previousPrefixStatus = _prefixHasMore;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	// Confirm functions
	
	private bool HasTeam () {
		return _info != null && _info.TeamID != string.Empty;
	}
	private void TeamNameConfirm (string name){
		// An empty name cancels creation. Otherwise the team gets a new GUID as its ID, and _info
		// is passed by ref to InitializeTeam.
		if(name == string.Empty) return;
		_info.TeamID = Guid.NewGuid().ToString();
		_info.TeamName = name;
		AWSBinding.Instance.InitializeTeam (ref _info);
		Reset ();
	}
	private void InviteConfirm (string name){
		// no team info, update it
		if(_info.TeamID == string.Empty && LanlevexFitUser.CurrentUser.CanManipulateData()){
			AWSBinding.Instance.GetTeam ();
			return;
		}
		
		// can't send invitation, no team.
		if(LanlevexFitUser.CurrentUser == null || LanlevexFitUser.CurrentUser.Guest || _info.TeamID == string.Empty || Application.internetReachability == NetworkReachability.NotReachable){
			AlertView.Present(INVITE_ERROR_HEADER, INVITE_ERROR_NO_TEAM, null, null);
			return;
		}
		
		// can't send invitation because user already in team
		if(_info.Members.Contains(name)){
			AlertView.Present(INVITE_ERROR_HEADER, INVITE_ERROR_ON_TEAM, null, null);
			return;
		}
		
		// send invite
		AWSBinding.Instance.CheckExistingUsername(name, UsernameExists);
		_currentInviteName = name;
	}
	
	// only get this back if we've already checked existing username
	private void UsernameExists (bool exists)
	{
		Debug.Log ("User Exists: " + exists);
		if(exists)
			AWSBinding.Instance.InviteTeammate(_currentInviteName, _info.TeamID, _info.TeamName);
		else
			AlertView.Present(INVALID_USERNAME_HEADER, INVALID_USERNAME_BODY, null, null);
		_currentInviteName = string.Empty;
	}

	private void LeaveConfirm () {
		if(_info != null && _info.Members != null && LanlevexFitUser.CurrentUser != null){
			string username = LanlevexFitUser.CurrentUser.Username;
			Debug.Log ("UserID: "+username);
			_info.Members.Remove (username);
			Debug.Log ("Member Count: "+_info.Members.Count);
			// With no members left, the owner is cleared. If the owner leaves, the first remaining
			// member takes over; for example, members [a, b] with owner a leaving gives owner b.
			if(_info.Members.Count < 1)
				_info.OwnerID = string.Empty;
			else if(_info.OwnerID == username)
				_info.OwnerID = _info.Members[0];
			AWSBinding.Instance.UpdateTeam (_info);
			// Delete local store of the team
			AWSBinding.Instance.LeaveCurrentTeam(); 

			// Dropping _info makes InitInfo build a fresh TeamInfo with an empty feed, so Reset
			// shows the no-team state.
			_info = null;
			_inviteButton.Deactivate ();
			_leaveButton.Deactivate ();
			_createButton.Activate ();
			_joinButton.Activate ();
			InitInfo ();
			Reset ();
		}
	}
	
	private void LanguageChanged () {
		// The title is set to the header text only when there is no team.
		if(!HasTeam())
			Title.text = HEADER;
		_createButton.Text = CREATE;
		_inviteButton.Text = INVITE;
		_leaveButton.Text = LEAVE;
		_joinButton.Text = JOIN;
	}
}

// Table for app user groups
[DynamoDBTable("TeamData")]
public class TeamInfo {
	/// <summary>
	/// TeamID is the table's hash key. Feed is excluded from storage.
	/// </summary>
	[DynamoDBHashKey]
    public string TeamID {get; set;}
    [DynamoDBProperty]
    public List<string> Members {get; set;}
    [DynamoDBProperty]
    public List<string> MessagePrefixes {get; set;}
    [DynamoDBProperty]
    public string OwnerID {get; set;}
    [DynamoDBProperty]
    public string TeamName {get; set;}
    // Usable but ignored.
    [DynamoDBIgnore]
    public List<TeamMessage> Feed;
    
    /// <summary>
    /// Every field starts non-null, which is why this code compares TeamID against string.Empty.
    /// </summary>
    public TeamInfo(){
    	TeamID = string.Empty;
    	Members = new List<string> ();
    	MessagePrefixes = new List<string> ();
    	OwnerID = string.Empty;
        TeamName = string.Empty;
        Feed = new List<TeamMessage>();
    }
}
[DynamoDBTable("TeamInvites")]
public class TeamInvite {
	/// <summary>
	/// Keyed by the invited user name. GUID is excluded from the table.
	/// </summary>
	[DynamoDBHashKey]
	public string UserName {get; set;}
	[DynamoDBProperty]
	public List<string> TeamID {get; set;}
	[DynamoDBProperty]
	public List<string> TeamName {get; set;}
	[DynamoDBIgnore]
	public List<string> GUID;
	public TeamInvite() {
		UserName = string.Empty;
		TeamID = new List<string>();
		TeamName = new List<string>();
		GUID = new List<string>();
	}
}
// Table for messages created in a group
[DynamoDBTable("MessageData")]
public class TeamMessage {
	/// <summary>
	/// MessagePrefix is the hash key and MessageID the range key, so a prefix groups messages and
	/// each ID tells them apart.
	/// </summary>
	[DynamoDBHashKey]
	public string MessagePrefix {get; set;}
	[DynamoDBRangeKey]
	public string MessageID {get; set;}
	[DynamoDBProperty]
	public string Date {get; set;}
    [DynamoDBProperty]
    public string Content {get; set;}
    [DynamoDBProperty]
    public List<string> UserLikes {get; set;}
    [DynamoDBProperty]
    public string Owner {get; set;}
    public TeamMessage () {
    	MessagePrefix = string.Empty;
    	// Every new message gets its own GUID as its range key.
    	MessageID = Guid.NewGuid().ToString();
    	Date = string.Empty;
        Content = string.Empty;
        UserLikes = new List<string>();
        Owner = string.Empty;
    }
}
