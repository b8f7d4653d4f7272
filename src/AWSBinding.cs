using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Util;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;


public class AWSBinding : MonoBehaviour {

	#region local_properties
	private const string USER_SYNC_KEY = "UserData";
	private const string USER_KEY = "UserID";
	private const string COINS_KEY = "Coins";
	private const string LEVEL_KEY = "Level";
	private const string EXPERIENCE_KEY = "Experience";
	private const string TEAM_CHECK_KEY = "HasTeam";
	private const string GUEST_KEY = "Guest";
	private const string USER_STATUS = "UserStatus";
	private const string USER_NAME_KEY = "UserName";
	private const string TEAM_KEY = "TeamID";
	private const string TEAM_NAME_KEY = "TeamName";
	private const string OWNER_KEY = "OwnerID";
	private const string MEMBERS_KEY = "Members";
	private const string FEED_KEY = "Feed";
	private const string MESSAGE_KEY = "Message";
	private const string MESSAGE_PREFIX_KEY = "MessagePrefix";
	private const string MESSAGE_ID_KEY = "MessageID";
	private const string MESSAGE_INFO_KEY = "MessageInfo";
	private const string LIKED_MESSAGE_KEY = "likedBy";
	private const string DATE_KEY = "Date";
	private const string DELETE_KEY = "ShouldDelete";
	private string _currentTeamName;
	private string _currentTeamID;
	private string _currentInvitee;
	private string _currentSender;
	private string _currentReceiver;
	private string _currentAccepter;
	private string _currentAcceptee;
	private FriendsInvite _currentInvite;

	private Thread _getMessageThread;
	
	private AmazonDynamoDBClient _dynamoClient;
	private DynamoDBContext _context;
	private Table _userData;
	private Table _teamMessages;

	private FeedSearchInfo _currentSearch;
	private FeedSearchInfo _initialMaxSearch;

	private List<Dictionary<string, AttributeValue>> _teamMessageData;

	#endregion

	#region singleton
	static public AWSBinding Instance = null;
	#endregion

	#region auth_data

	[dranevel.Localization.LocalizationKey("ErrorHeader")]
	private string ERROR_HEADER = "Oops!";
	[dranevel.Localization.LocalizationKey("ErrorBody")]
	private string ERROR_BODY = "We experienced an error when connecting to the database.";

	#endregion

	#region events

	public static event Action<AccountInfo> loadedUserData;
	public static event Action<string> GetUserData;
	public static event Action<TeamInfo> GetTeamData;
	public static event Action<List<Dictionary<string, AttributeValue>>> GetMessageData;
	public static event Action<List<Dictionary<string, AttributeValue>>, bool> MaxFeedLoaded;
	public static event Action<string> GetFriendsData;
	public static event Action<TeamInvite> GetInviteData;
	public static event Action<FriendsInvite> GetFriendInviteData;
	public static event Action UsernameCreated;
	public static event Action<bool> UserExists;
	public static event Action<TeamInfo> JoinTeam;

	#endregion
	
	#region unity_methods

	/// <summary>
	/// Keeps one instance across scene loads. Destroy takes effect at the end of the frame, so the
	/// lines below still run on a duplicate.
	/// </summary>
	void Awake(){
		if(Instance == null) {
			Instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy (gameObject);
		}
		_teamMessageData = new List<Dictionary<string, AttributeValue>>();
		_currentSearch = new FeedSearchInfo();
	}

	#endregion

	// GENERIC
	#region init_methods

	public void Init() {
		//instantiate new DynamoDB client
		_dynamoClient = new AmazonDynamoDBClient(CognitoSyncClientManager.CognitoAWSCredentialsInstance, Amazon.RegionEndpoint.USEast1);
		//instantiate a context
		_context = new DynamoDBContext(_dynamoClient);
	}

	/// <summary>
	/// Only checks the client and context. The user and message tables are loaded lazily by the
	/// methods that use them.
	/// </summary>
	public bool DynamoisReady() {
		//if the client and context have been instantiated
		return _dynamoClient != null && _context != null;
	}

	private void PresentError(string message) {
		AlertView.Present(ERROR_HEADER, ERROR_BODY, null, null, false, string.Empty);
	}
	#endregion

	#region user_methods
	/// <summary>
	/// The username is set first so that the record created next already carries it.
	/// </summary>
	public void SetName(string name){
		//Set name
		LanlevexFitUser.CurrentUser.SetUsername(name);
		//Create initial data now that they have chosen a username
		CreateUserData(LanlevexFitUser.CurrentUser.UserInfo);
	}

	public void CheckExistingUsername(string name, Action<bool> callback) {

		//if there is a callback keep it for NameScanCallback
		if(callback != null) {
			// Assigning the event replaces every earlier subscriber, so only one name check can be
			// pending at a time. A second call before the scan returns takes over the first
			// caller's callback.
			UserExists = callback;
		} else {
			return;
		}
		//if the DynamoDB Table hasn't been loaded already then load it ansynchronously
		if(_userData == null) {
			
			Table.LoadTableAsync(_dynamoClient, USER_SYNC_KEY, delegate(AmazonDynamoDBResult<Table> result) {
				if(result.Exception != null) {
					PresentError(result.Exception.Message);
				}
				//save the user data table
				_userData = result.Result;
				ScanForName(name);
			});
		} else {
            ScanForName(name); //use the old table
		}
	}
	
	private void ScanForName(string name) {
        try{
		//the request to submit to the database 
		ScanRequest request = new ScanRequest{
				TableName = USER_SYNC_KEY,
				//the values needed for the search expression
				ExpressionAttributeValues = new Dictionary<string, AttributeValue>{{":val", new AttributeValue {S = name}}},
				//the expression to search for in the database
				FilterExpression = "UserName = :val",
				//only need to return the user name
				ProjectionExpression = USER_NAME_KEY
			};
			//submit the request
			_dynamoClient.ScanAsync(request, NameScanCallback);
		}catch(System.Exception e) {
			//if any errors then something wrong happened, return false
			if(UserExists != null) {
				UserExists(false);
				UserExists = null;
			}
			Debug.LogException(e);
		}
	}

	private void NameScanCallback(AmazonServiceResult<ScanRequest, ScanResponse> responseObj) {
		//a failed scan has no response: show the error and drop the callback
		if(responseObj.Exception != null) {
			UserExists = null;
			PresentError(responseObj.Exception.Message);
			return;
		}
		//send a response if there is one
		if(UserExists != null) {
			UserExists(responseObj.Response.Count > 0);
			// Cleared after invoking so each callback fires at most once.
			UserExists = null;
		}
	}

	public void LoadUserData(AccountInfo info) {
		//not yet ready, return
		if(info == null || !DynamoisReady()) {return;}
		//load the  info
		_context.LoadAsync<AccountInfo>(info.UserID, info.UserName, LoadUserDataCallback);
	}

	public void CreateUserData(AccountInfo info) {
		//not yet ready, return
		if(info == null || !DynamoisReady()) {return;}
		//save to database
		_context.SaveAsync(info, UserCreatedCallback);
	}

	public void UpdateUserData(AccountInfo info) {
		//not yet ready, return
		if(info == null || !DynamoisReady()) {return;}
		//save to database
		_context.SaveAsync(info,UpdateUserDataCallback);
	}

	private void LoadUserDataCallback(AmazonDynamoDBResult<AccountInfo> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.ToString());
			return;
		}
		//return result
		if(loadedUserData != null) { loadedUserData(result.Result); }
	}

	private void UserCreatedCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null)	{
			 return;
		}
		if(result.Exception != null) {
			PresentError(result.Exception.ToString());
			return;
		}
        // Registration is reported only after the account record is saved successfully, and before
        // listeners are notified.
        Fiksu.UploadRegistration(Fiksu.FiksuRegistrationEvent.EVENT1);
        //return result
		if(UsernameCreated != null) { UsernameCreated(); }
	}

	private void UpdateUserDataCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.ToString());
			return;
		}
	}
	#endregion

	#region friend_requests

	public void InviteFriend(string senderName, string receiverName) {
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		//for the callback
		_currentSender = senderName;
		_currentReceiver = receiverName;
		//send a request to add the sender to the receiver's friend request list
		_context.LoadAsync<FriendsInvite>(receiverName, FriendInviteCallback);
	}

	public void GetFriendInvite(string userName) {
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		//send a request to get THIS user's friend requests list
		_context.LoadAsync<FriendsInvite>(userName, GetFriendInviteCallback);
	}

	public void AcceptFriend(string senderName, string receiverName) {
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		//for the callback
		_currentAccepter = senderName;
		_currentAcceptee = receiverName;
		//send a request to accept the sender into the receiver's friend list
		_context.LoadAsync<FriendsInvite>(receiverName, FriendRequestActionCallback);
	}

	/// <summary>
	/// If either list is empty, the stored record is deleted first. If one list still has entries,
	/// DeleteFriendInviteCallback saves it again after the delete succeeds. If both lists are
	/// empty, the record is only deleted. _currentInvite holds a single pending invite, so
	/// overlapping pushes overwrite each other.
	/// </summary>
	public void PushFriendInvite(FriendsInvite inviteData) {
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		if(inviteData.Sender.Count < 1 || inviteData.AcceptedList.Count < 1) {
			_currentInvite = inviteData;
			if(_currentInvite.Sender.Count < 1 && _currentInvite.AcceptedList.Count < 1) {
				_currentInvite = null;
			}
			_context.DeleteAsync(inviteData, DeleteFriendInviteCallback);
			return;
		}
		//save to database
		_context.SaveAsync(inviteData, PushFriendInviteCallback);
	}

	private void FriendRequestActionCallback(AmazonDynamoDBResult<FriendsInvite> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		// When no record exists for the receiver, LoadAsync yields null, and a new record keyed by
		// that username is built and saved.
		if(result.Result == null) {
			result.Result = new FriendsInvite();
			result.Result.UserName = _currentAcceptee;
		}
		result.Result.AcceptedList.Add(_currentAccepter); //add the accepter to the list
		// Removes the accepter from the pending senders so that the same request is not left
		// outstanding after acceptance.
		if(result.Result.Sender.Contains(_currentAccepter)) { //remove accepter from pending user struct so they cannot 
		                                 //send a double request
			result.Result.Sender.Remove(_currentAccepter);
		}
		//save the newly updated friend invite list
		PushFriendInvite(result.Result);
	}
	
	private void GetFriendInviteCallback(AmazonDynamoDBResult<FriendsInvite> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		//return result
		if(GetFriendInviteData != null) { GetFriendInviteData(result.Result); }
	}

	private void DeleteFriendInviteCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null)	{
			 return;
		}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		// Runs only after a successful delete, which keeps the save ordered after the removal.
		if(_currentInvite != null)
			_context.SaveAsync(_currentInvite, PushFriendInviteCallback);
	}
	
	private void FriendInviteCallback(AmazonDynamoDBResult<FriendsInvite> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		if(result.Result == null) {
			result.Result = new FriendsInvite();
			result.Result.UserName = _currentReceiver;
		}
		result.Result.Sender.Add(_currentSender);
		//save the newly updated friend invite list
		PushFriendInvite(result.Result);
	}

	private void PushFriendInviteCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null)	{
			 return;
		}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
	}

	#endregion

	#region team_invites
	public void InviteTeammate(string userName, string teamID, string teamName){
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		_currentInvitee = userName;
		_currentTeamID = teamID;
		_currentTeamName = teamName;
		_context.LoadAsync<TeamInvite>(userName, SendTeamInviteCallback);
	}

	public void GetTeamInvite(string userName) {
        if (userName == null || !DynamoisReady()) {
            return;
        }
		_context.LoadAsync<TeamInvite>(userName, GetTeamInviteCallback);
	}

	public void PushTeamInvite(TeamInvite inviteData) {
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		// An invite record with no team IDs is deleted rather than saved.
		if(inviteData.TeamID.Count < 1){
			_context.DeleteAsync(inviteData, DeleteTeamInviteCallback);
			return;
		}
		//save to database
		_context.SaveAsync(inviteData, PushTeamInviteCallback);
	}

	private void GetTeamInviteCallback(AmazonDynamoDBResult<TeamInvite> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		//return result
		if(GetInviteData != null) { GetInviteData(result.Result); }
	}

	private void DeleteTeamInviteCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null)	{
			 return;
		}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
	}

	private void SendTeamInviteCallback(AmazonDynamoDBResult<TeamInvite> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null) {return;}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		if(result.Result == null) {
			result.Result = new TeamInvite();
			result.Result.UserName = _currentInvitee;
		}
		// Invites are de-duplicated by team name. TeamName and TeamID are appended together so
		// that equal indexes describe the same team. If the name is already present, nothing is
		// saved.
		if(!result.Result.TeamName.Contains(_currentTeamName)){
			result.Result.TeamName.Add(_currentTeamName);
			result.Result.TeamID.Add(_currentTeamID);
			_context.SaveAsync(result.Result, PushTeamInviteCallback);
		}
	}

	private void PushTeamInviteCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null)	{
			 return;
		}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
	}
	#endregion

	#region team_methods
	public void SetTeamID(string uuid) {
		//not yet ready, return
		if(!DynamoisReady()) {return;}

		// The team ID is stored locally before the team is loaded. JoinTeam may receive null if no
		// team has this ID.
		LanlevexFitUser.CurrentUser.SetDataInDataSet(TEAM_KEY, uuid);
		_context.LoadAsync<TeamInfo>(uuid, JoinTeamCallback);
	}

	private void JoinTeamCallback(AmazonDynamoDBResult<TeamInfo> result) {
		//throw exception of error back from database. might pass this through to user
		if(result == null)	{
			 return;
		}
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		if(JoinTeam != null) {JoinTeam(result.Result);}
	}

	/// <summary>
	/// Proceeds only when no team ID is stored for this user; any non-empty stored ID returns
	/// without saving. The caller's info gets this user as OwnerID and as the first added member.
	/// </summary>
	public void InitializeTeam(ref TeamInfo info) {
		string savedTeamId = string.Empty;
		//check to see if this user has any team information saved
		if(LanlevexFitUser.CurrentUser.DataSetHasData(TEAM_KEY)) {
			savedTeamId = LanlevexFitUser.CurrentUser.GetDataFromDataSet(TEAM_KEY);
		}
		//if they do, dont do anything
		if(savedTeamId == string.Empty) {
			//save the team uuid to data
			LanlevexFitUser.CurrentUser.SetDataInDataSet(TEAM_KEY, info.TeamID);
		} else {
			return;
		}
		//not yet ready, return
		if(!DynamoisReady()) {return;}
		info.OwnerID = LanlevexFitUser.CurrentUser.Username;
		info.Members.Add(info.OwnerID);
		//save to table
		_context.SaveAsync(info, CreateTeamCallback);
	}

	public void GetTeam() {
		//if there is no team, the saved team id is empty
		string teamId = LanlevexFitUser.CurrentUser.GetDataFromDataSet(TEAM_KEY);
		// LeaveCurrentTeam stores an empty string, and that is treated here the same as no team.
		if(teamId == null || teamId == string.Empty || !DynamoisReady()) { return; }
		//load the corresponding team
		_context.LoadAsync<TeamInfo>(teamId, TeamDataCallback);
	}

	public void UpdateTeam(TeamInfo info) {
		//not yet ready, return
		if(!DynamoisReady()) {return;}
		//no members remain, delete the team
		if(info.Members.Count < 1) {
			_context.DeleteAsync(info, DeleteTeamCallback);
		} else { //otherwise update it
			_context.SaveAsync(info, UpdateTeamCallback);
		}
	}

	public void LeaveCurrentTeam() {
		//unset saved team id
		LanlevexFitUser.CurrentUser.SetDataInDataSet(TEAM_KEY, string.Empty);
	}

	private void CreateTeamCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
	}

	private void DeleteTeamCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
	}

	private void TeamDataCallback(AmazonDynamoDBResult<TeamInfo> result) {
		//throw exception of error back from database. might pass this through to user
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
		//return result
		if(GetTeamData != null) { GetTeamData(result.Result); }
	}

	private void UpdateTeamCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result.Exception != null) {
			PresentError(result.Exception.Message);
			return;
		}
	}
	#endregion

	#region messages_methods

	#region newer_searching_methods

	public void LoadMessageTable() {
		//not yet ready, return
		if(!DynamoisReady()) {return;}
		// Loads the table once. Later calls do nothing while _teamMessages is set.
		if(_teamMessages == null) {
			Table.LoadTableAsync(_dynamoClient, "MessageData", delegate(AmazonDynamoDBResult<Table> result) {
				if(result.Exception != null) {
					PresentError(result.Exception.Message);
					return;
				}
				//save the message table
				_teamMessages = result.Result;
			});
		}
	}

	/// <summary>
	/// Restores the first full-page search state and empties the buffer. This does nothing until a
	/// page of 20 has been filled once. A copy is restored, so later paging leaves the saved state
	/// as it was.
	/// </summary>
	public void ResetSearch() {
		if(_initialMaxSearch != null) {
			_currentSearch = new FeedSearchInfo(_initialMaxSearch);
			_teamMessageData.Clear();
		}
	}

	public void GetMessages(string prefix) {
		//not yet ready, return
		if(!DynamoisReady()) {return;}
		//reset prefix done, and a new query is read from its start
		_currentSearch.PrefixDone = false;
		_currentSearch.SearchIndex = 0;
		
		//otherwise, load the table
		if(_teamMessages == null) {	
			Table.LoadTableAsync(_dynamoClient, "MessageData", delegate(AmazonDynamoDBResult<Table> result) {
				if(result.Exception != null) {
					PresentError(result.Exception.Message);
					return;
				}
				//save the message table
				_teamMessages = result.Result;
				QueryTable(prefix); //query the table
			});
		} else { //already loaded
			QueryTable(prefix); //query the table
		}
	}
	//send request to dynamo
	private void QueryTable(string prefix) {
		try{
			GetMessage(prefix);
		}catch(Exception e) {
			PresentError(e.Message);
		}
	}

	/// <summary>
	/// Limit 20 matches the page size that ProcessMessages and SendTeamMessages test against. All
	/// three values must change together.
	/// </summary>
	private void GetMessage(string prefix) {
		//form a query request
		QueryRequest request = new QueryRequest {
			TableName = "MessageData",
			ReturnConsumedCapacity = "TOTAL",
			//the keyconditions is the criteria, the limit to the amount of returned messages
			KeyConditions = new Dictionary<string, Condition> {
				{
					MESSAGE_PREFIX_KEY, new Condition {
						ComparisonOperator = "EQ",
						AttributeValueList = new List<AttributeValue>{new AttributeValue {S=prefix}}
					}
				}
			},Limit = 20
		};
		//send request to the database
		_dynamoClient.QueryAsync(request, MessageQueryCallback);
	}
	//callback from the query request
	private void MessageQueryCallback(AmazonServiceResult<QueryRequest, QueryResponse> responseObj) {
		//a failed query has no response
		if(responseObj.Exception != null) {
			PresentError(responseObj.Exception.Message);
			return;
		}
		//save the response
		_currentSearch.Set = responseObj.Response.Items;
		//and process it
		ProcessMessages();
	}

	/// <summary>
	/// Fills a 20-message page from the last query result. StartIndex is the buffer size before
	/// appending, so SendTeamMessages passes on only the newly added messages. For example, with 15
	/// held and 3 received, StartIndex is 15, the buffer grows to 18, and GetMessageData receives
	/// items 15 to 17.
	/// </summary>
	private void ProcessMessages() {
		//if the response is valid
		if(_currentSearch.Set.Count != 0) {
			//get the start index if there is already elements
			if(_teamMessageData.Count > 0) {
				_currentSearch.StartIndex = _teamMessageData.Count;
			} else { //no elements
				_currentSearch.StartIndex = 0;
			}
			//the messages of this result not yet handed on
			int remaining = _currentSearch.Set.Count - _currentSearch.SearchIndex;
			//if there are less than 20 elements don't worry
			if(_teamMessageData.Count + remaining < 20) {
				//just add it all
				_teamMessageData.AddRange(_currentSearch.Set.GetRange(_currentSearch.SearchIndex, remaining));
				//the index is reset
				_currentSearch.SearchIndex = 0;
			} else if(_teamMessageData.Count + remaining == 20) { //got 20 exactly
				//add the values
				_teamMessageData.AddRange(_currentSearch.Set.GetRange(_currentSearch.SearchIndex, remaining));
				_currentSearch.PrefixDone = true;
				//finish the search for this prefix
				_currentSearch.SearchIndex = 0;
			} else { //got more than enough, add what you need
			//first of all, get the amount you need
				int needed = 20 - _teamMessageData.Count;
				//then just get the first 20 and add to the data
				_teamMessageData.AddRange(_currentSearch.Set.GetRange(_currentSearch.SearchIndex, needed));
				//and save the search index for later.
				_currentSearch.SearchIndex += needed;
			}
			//if we got all of the messages that we need for this prefix, save it
			if(_teamMessageData.Count == 20 && _initialMaxSearch == null) {
				_initialMaxSearch = new FeedSearchInfo(_currentSearch);
			}
		} else { //nothing new: nothing to hand on from the buffer
			_currentSearch.StartIndex = _teamMessageData.Count;
		}
		SendTeamMessages();
	}

	/// <summary>
	/// At 20 messages, the page goes to MaxFeedLoaded together with PrefixDone, and the buffer is
	/// cleared so the next batch starts a new page. GetRange hands listeners a copy, so the Clear
	/// does not empty what they received.
	/// </summary>
	private void SendTeamMessages() {
		//if we got the max
		if(_teamMessageData.Count == 20) {	
			//return this one
			if(MaxFeedLoaded != null) { MaxFeedLoaded(_teamMessageData.GetRange(_currentSearch.StartIndex, _teamMessageData.Count - _currentSearch.StartIndex), _currentSearch.PrefixDone); }
			//empty the local data
			_teamMessageData.Clear();
		} else {
			if(GetMessageData != null) { GetMessageData(_teamMessageData.GetRange(_currentSearch.StartIndex, _teamMessageData.Count - _currentSearch.StartIndex)); }
		}
	}

	/// <summary>
	/// Does not query again. It hands on the rest of the Set kept from the last query, from
	/// SearchIndex, into an emptied buffer. Any exception from ProcessMessages, including a
	/// GetRange range error, is shown as the error alert.
	/// </summary>
	public void LoadMoreMessages(){
		if(_teamMessages != null) {
			try{
				//clear out the previous batch
				_teamMessageData.Clear();
				//send the old search and get the remaining elements
				ProcessMessages();
			} catch(Exception e) {
				PresentError(e.Message);
			}
		} else {
			Debug.Log("null table");
		}
	}

	#endregion

	#region like_messages
	/// <summary>
	/// Saves the whole message object, so whatever the caller changed, such as likes, is written in
	/// one call.
	/// </summary>
	public void UpdateMessage(TeamMessage message){
		//not yet ready, return
		if(!DynamoisReady()) {
			return;
		}
		//send request to dynamo
		_context.SaveAsync(message, MessageUpdateCallback);
	}

	private void MessageUpdateCallback(AmazonDynamoDBResult result) {
		//throw exception of error back from database. might pass this through to user
		if(result.Exception != null) {
			PresentError(result.Exception.ToString());
		}
		
	}
	
	#endregion
	#endregion
}
