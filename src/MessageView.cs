/*
 * Inbox view that lists pending team invites and friend requests for the signed-in user and lets
 * the user accept, decline or delete each one. Update drives the view: it polls on a timer or on
 * request. Once both AWSBinding callbacks have set their flags, it rebuilds the rows, gives each
 * row a fresh GUID and starts SendNotifications, which turns the invite records into
 * PrivateMessageInfo entries. A row and its message share one GUID, which is how LoadMessage,
 * DeleteMessage and the accept and decline handlers find both. Each change goes back to the store
 * as a push of the whole edited invite record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using dranevel.Localization;

public class MessageView : UIListView {
	public delegate bool HasTeamEvent();
	/// <summary>
	/// AcceptInvite takes the team branch only when a handler is attached here.
	/// </summary>
	public static event HasTeamEvent HasTeam;
	
	/// <summary>
	/// The current user's FriendsList is only updated when a handler is attached, and the handler
	/// runs after the add.
	/// </summary>
	public static Action AddFriend;
	
	public const string TEAM_ID_KEY = "TeamID";
	public const string TEAM_NAME_KEY = "TeamName";
	public const string USER_NAME_KEY = "UserName";
	public const string ACCEPTED_KEY = "InviteAccepted";
	public const string SENDER_KEY = "Sender";
	
	/// <summary>
	/// Stored as MessageHeader on each message and compared to tell friend requests from team
	/// invites. LoadMessage picks the localized header from it.
	/// </summary>
	private const string FRIEND_REQUEST_KEY = "Friend Request";
	private const string TEAM_INVITE_KEY = "Team Invite";
	
	/// <summary>
	/// Seconds between automatic polls. Zero or less turns the timer poll off, because Update
	/// requires PollInviteTime &gt; 0.
	/// </summary>
	public int PollInviteTime;
	public Sprite _evenItem;
	public Sprite _oddITem;
	public UIMessage _messagePrefab;
	public UIButton Accept;
	public UIButton Decline;
	public Text _header;
	public UIText MessageHeader;
	public UIText MessageBody;
	public UIText NoMessage;
		
	#region Localization
	
	[LocalizationKey("Header")]
	string HEADER = "YOUR INBOX";
	
	[LocalizationKey("EmptyItem")]
	string EMPTY_ITEM = "( you have nothing in your inbox )";
	
	[LocalizationKey("Accept")]
	string ACCEPT = "ACCEPT";
	
	[LocalizationKey("Decline")]
	string DECLINE = "DECLINE";
	
	[LocalizationKey("NoMessage")]
	string NO_MESSAGE = "( no message selected )";
	
	[LocalizationKey("FriendRequestHeader")]
	string FRIEND_REQUEST_HEADER = "Friend Request";
	
	[LocalizationKey("FriendRequestAccepted")]
	string FRIEND_REQUEST_ACCEPTED = "Your friend request has been accepted.";
	
	[LocalizationKey("FriendRequestReceived")]
	string FRIEND_REQUEST_RECEIVED = "You have recieved a friend request from {x}!";
	
	[LocalizationKey("TeamInviteHeader")]
	string TEAM_INVITE_HEADER = "Team Invite";
	
	[LocalizationKey("TeamInviteBody")]
	string TEAM_INVITE_BODY = "You have been invited to joint team {x}!";
	
	[LocalizationKey("OnTeamErrorHeader")]
	string ON_TEAM_ERROR_HEADER = "Joining a Team";
	[LocalizationKey("OnTeamErrorBody")]
	string ON_TEAM_ERROR_BODY = "You must leave your current team before joining a new team.";
	#endregion
	
	private bool _viewMessage;
	private bool _pollInvite;
	/// <summary>
	/// Set by the two AWSBinding callbacks. Update rebuilds only once both are true, and then
	/// clears both.
	/// </summary>
	private bool _instantiateTeamData;
	private bool _instantiateFriendsData;
	/// <summary>
	/// True only for rounds started by the timer, and in those rounds each new message also raises
	/// a device notification. ContinueFriendInviteGetData resets it when the friend entries run
	/// out.
	/// </summary>
	private bool _timerPoll;
	private float _pollFriendTimer;
	
	/// <summary>
	/// One entry per list row, matched to the row by GUID.
	/// </summary>
	private List<PrivateMessageInfo> _messages;
	private PrivateMessageInfo _currentMessage;
	
	/// <summary>
	/// Hold the team at _teamInviteDataIndex while messages are built, and the team being accepted
	/// in AcceptInvite.
	/// </summary>
	private string _tempTeamID;
	private string _tempTeamName;
	private string _friendName;
	private string _senderName;
	/// <summary>
	/// GUID given to the next message built by SendTeamNotifications or SendFriendNotifications.
	/// </summary>
	private string _currentGuid;
	
	private FriendsInvite _friendInviteData;
	private TeamInvite _teamInviteData;
	
	/// <summary>
	/// Cursors into the invite records while messages are built. The friend cursor runs over Sender
	/// first, then AcceptedList.
	/// </summary>
	private int _friendInviteDataIndex;
	private int _teamInviteDataIndex;

	void Update() {
		// Nothing polls or rebuilds while the user is signed out or offline, or until
		// DynamoisReady reports true. The timer stands still during that time as well.
		if (!LanlevexFitUser.CurrentUser.Authenticated || Application.internetReachability == NetworkReachability.NotReachable || !AWSBinding.Instance.DynamoisReady()) {
			return;
		}
		// The timer adds Time.deltaTime each frame and fires once it reaches PollInviteTime. With
		// a value of 30, both records are refetched about every 30 seconds, and the current
		// messages are cleared first.
		if (_pollFriendTimer >= PollInviteTime && PollInviteTime > 0) {
			_pollFriendTimer = 0;
			
			ClearMessages();
			
			AWSBinding.Instance.GetTeamInvite(LanlevexFitUser.CurrentUser.Username);
			AWSBinding.Instance.GetFriendInvite(LanlevexFitUser.CurrentUser.Username);
			
			_timerPoll = true;
		} else {
			_pollFriendTimer += Time.deltaTime;
		}
		
		// Set by PollInvite for a manual refresh, so both fetches go out on the next frame.
		if (_pollInvite) {
			_pollInvite = false;
			
			AWSBinding.Instance.GetTeamInvite(LanlevexFitUser.CurrentUser.Username);
			AWSBinding.Instance.GetFriendInvite(LanlevexFitUser.CurrentUser.Username);
		}
		
		// Both answers must be in, because row counts and GUIDs depend on the team and friend
		// records together.
		if (_instantiateTeamData && _instantiateFriendsData) {
			_instantiateFriendsData = false;
			_instantiateTeamData = false;
			// A list built from an earlier answer goes first, as when REFRESH was tapped again
			// before that answer came.
			ClearMessages();
			
			// Team rows are added and initialised first, then friend rows from the new count. For
			// example, 2 teams and 3 friend entries give team rows 0–1 and friend rows 2–4.
			int startIndex = _listItems.Count;
			InstantiateTeamListObjects();
			
			InitializeTeamListObjects(startIndex);
			
			
			startIndex = _listItems.Count;

			InstantiateFriendsListObjects();
			
			
			InitializeFriendsListObjects(startIndex);
			
			StartCoroutine("SendNotifications");
		}
		
		
		// LoadMessage sets _viewMessage, and the buttons change on the next frame. Accept and
		// Decline show only for invites.
		if (_viewMessage) {
			_viewMessage = false;
			_currentMessage.Read = true;
			if (_currentMessage.IsInvite) {
				Accept.Activate();
				Decline.Activate();
			} else {
				Accept.Deactivate();
				Decline.Deactivate();
			}
			NoMessage.Deactivate();
			MessageHeader.Activate();
			MessageBody.Activate();
		}
	}

	/// <summary>
	/// Subscribes to the AWSBinding callbacks. CleanUp removes the same two handlers, so the two
	/// methods must stay paired.
	/// </summary>
	protected override void OnInit(bool inCurrentViewController) {
		base.OnInit(inCurrentViewController);
		AWSBinding.GetInviteData += GetInviteData;
		AWSBinding.GetFriendInviteData += GetFriendInviteData;
		_messages = new List<PrivateMessageInfo>();
		_viewMessage = false;
		_instantiateTeamData = false;
		_instantiateFriendsData = false;
		_timerPoll = false;
		
		_tempTeamID = string.Empty;
		_tempTeamName = string.Empty;
		_friendName = string.Empty;
		_senderName = string.Empty;
		_pollFriendTimer = 0;
	}
	
	protected override void CleanUp() {
		base.CleanUp();
		AWSBinding.GetInviteData -= GetInviteData;
		AWSBinding.GetFriendInviteData -= GetFriendInviteData;
	}
	
	protected override void Activation() {
		base.Activation();
		// Shows the empty-inbox placeholder when no rows exist at activation.
		if (_emptyListItem && _listItems.Count == 0) {
			_emptyListItem.Activate();
		}
	}
	
	/// <summary>
	/// Removes the current message's team invite from all three parallel lists and pushes the whole
	/// record back to the store.
	/// </summary>
	private void MarkTeamInviteForDeletion() {
		// The GUID's position in the GUID list is taken as the position in TeamID and TeamName, so
		// the three lists must stay in step.
		int index = _teamInviteData.GUID.IndexOf(_currentMessage.GUID);
		_tempTeamID = _teamInviteData.TeamID[index];
		_tempTeamName = _teamInviteData.TeamName[index];
		// _tempTeamID keeps the removed ID so that AcceptInvite can pass it to SetTeamID
		// afterwards.
		_teamInviteData.TeamID.Remove(_tempTeamID);
		_teamInviteData.TeamName.Remove(_tempTeamName);
		_teamInviteData.GUID.Remove(_currentMessage.GUID);
		AWSBinding.Instance.PushTeamInvite(_teamInviteData);
	}
	
	/// <summary>
	/// acceptedList picks which list loses the sender: AcceptedList for an acceptance notice,
	/// Sender for a pending request. The GUID is dropped in both cases, and the full record is
	/// pushed.
	/// </summary>
	private void RemoveFriendInvite(bool acceptedList = false) {
		if (acceptedList) {
			_friendInviteData.AcceptedList.Remove(_currentMessage.Sender);
		} else {
			_friendInviteData.Sender.Remove(_currentMessage.Sender);
		}
		_friendInviteData.GUID.Remove(_currentMessage.GUID);
		AWSBinding.Instance.PushFriendInvite(_friendInviteData);
	}
	
	/// <summary>
	/// Points _currentGuid at the first GUID of each record before the recursive senders walk it.
	/// The first message of each kind takes that GUID, and later messages take the GUID at their
	/// own index.
	/// </summary>
	private IEnumerable SendNotifications() {
		if (_teamInviteData.GUID.Count > 0) {
			_currentGuid = _teamInviteData.GUID[0];
		}
		SendTeamNotifications();
		
		if (_friendInviteData.GUID.Count > 0) {
			_currentGuid = _friendInviteData.GUID[0];
		}
		SendFriendNotifications();
		
		return null;
	}
	
	/// <summary>
	/// A null result or a record with no teams is swapped for an empty TeamInvite, so later code can
	/// read its counts without a null check.
	/// </summary>
	private void GetInviteData(TeamInvite inviteData) {
		_teamInviteData = inviteData;
		// Set before the null check, so Update still rebuilds when the answer is empty.
		_instantiateTeamData = true;
		if (_teamInviteData != null && _teamInviteData.TeamID.Count > 0) {
			// Resets the cursor and preloads the first team for SendTeamNotifications.
			_teamInviteDataIndex = 0;
			_tempTeamID = _teamInviteData.TeamID[_teamInviteDataIndex];
			_tempTeamName = _teamInviteData.TeamName[_teamInviteDataIndex];
		} else {
			_teamInviteData = new TeamInvite();
		}
	}
	
	private void ContinueTeamInviteGetData() {
		_teamInviteDataIndex++;
		// With 2 teams, the index reaches 2, which passes the bound of 1, and the fields keep
		// their last values. SendTeamNotifications stops on the same bound.
		if (_teamInviteData.TeamName.Count-1 < _teamInviteDataIndex) {
			return;
		}
		
		_tempTeamID = _teamInviteData.TeamID[_teamInviteDataIndex];
		_tempTeamName = _teamInviteData.TeamName[_teamInviteDataIndex];
		_currentGuid = _teamInviteData.GUID[_teamInviteDataIndex];
	}
	
	private void GetFriendInviteData(FriendsInvite inviteData) {
		_friendInviteData = inviteData;
		_instantiateFriendsData = true;

		if (_friendInviteData != null) {
			// A record with no pending and no accepted senders is replaced by an empty
			// FriendsInvite, as a null one is. Otherwise the cursor starts at 0, and the first
			// sender comes from Sender if it has any, or else from AcceptedList.
			if (_friendInviteData.Sender.Count > 0 || _friendInviteData.AcceptedList.Count > 0) {
				_friendInviteDataIndex = 0;
				_friendName = _friendInviteData.UserName;
				if (_friendInviteData.Sender.Count > 0) {
					_senderName = _friendInviteData.Sender[_friendInviteDataIndex];
				} else if (_friendInviteData.AcceptedList.Count > 0) {
					_senderName = _friendInviteData.AcceptedList[_friendInviteDataIndex];
				}
				return;
			}
		}
		_friendInviteData = new FriendsInvite();
	}
	
	private void ContinueFriendInviteGetData() {
		_friendInviteDataIndex++;
		// The index runs across both lists. With 2 in Sender and 1 in AcceptedList, indexes 0–1
		// read Sender and index 2 reads AcceptedList[0]. Index 3 passes the bound of 2, ends the
		// round and clears _timerPoll.
		if (_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count-1 < _friendInviteDataIndex) {
			_timerPoll = false;
			return;
		}
		
		_friendName = _friendInviteData.UserName;
		
		_senderName = (_friendInviteDataIndex < _friendInviteData.Sender.Count) ? _friendInviteData.Sender[_friendInviteDataIndex] : _friendInviteData.AcceptedList[_friendInviteDataIndex - _friendInviteData.Sender.Count];
		_currentGuid = _friendInviteData.GUID[_friendInviteDataIndex];
	}
	
	private void SendFriendNotifications() {
		// Recursion ends once the index passes the combined count of Sender and AcceptedList.
		if (_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count-1 < _friendInviteDataIndex) {
			return;
		}
		string header = FRIEND_REQUEST_KEY;
		string message = string.Empty;
		bool isInvite = false;
		// An accepted sender yields a plain notice rather than an invite. The entry leaves
		// AcceptedList and the store at once, and the index steps back one because that list just
		// shrank.
		if (_friendInviteData.AcceptedList.Contains(_senderName)) {
			message = FRIEND_REQUEST_ACCEPTED;
			// Set first because RemoveFriendInvite reads Sender and GUID from _currentMessage.
			_currentMessage = new PrivateMessageInfo(_senderName, header, message, _currentGuid);
			RemoveFriendInvite(true);
			_friendInviteDataIndex--;
			if (AddFriend != null) {
				// The friend is added only when missing, so repeated notices leave one entry.
				if (!LanlevexFitUser.CurrentUser.FriendsList.Contains(_senderName)) {
					LanlevexFitUser.CurrentUser.FriendsList.Add(_senderName);
				}
				AddFriend();
			}
		} else {
			message = Helper.InsertValuesIntoString(FRIEND_REQUEST_RECEIVED, _senderName);
			isInvite = true;
		}
				
		// A notice still becomes an inbox message, but with isInvite false, so no Accept or
		// Decline buttons appear.
		_messages.Add(new PrivateMessageInfo(_senderName, header, message, _currentGuid, isInvite));
		
		// Device notifications are sent only in timer rounds: immediate, not repeated, and with
		// vibration but no sound.
		if (_timerPoll) {
			ELANNotification notification = new ELANNotification();
			notification.message = message;
			notification.title = header;
			notification.repetition = 0;
			notification.delay = 0;
			notification.useSound = false;
			notification.useVibration = true;
			notification.send();
		}
		
		// Advances the cursor and recurses, so each call adds exactly one message.
		ContinueFriendInviteGetData();
		SendFriendNotifications();
	}
	
	private void SendTeamNotifications() {
		// Each call adds one invite message for _tempTeamName and then advances. The recursion
		// ends past the last team name.
		if (_teamInviteData.TeamName.Count-1 < _teamInviteDataIndex) {
			return;
		}
		
		string header = TEAM_INVITE_KEY;
		string message = Helper.InsertValuesIntoString(TEAM_INVITE_BODY, _tempTeamName);
			
		// The team name is stored as Sender.
		_messages.Add(new PrivateMessageInfo(_tempTeamName, header, message, _currentGuid, true));
		
		if (_timerPoll) {
			ELANNotification notification = new ELANNotification();
			notification.message = message;
			notification.title = header;
			notification.repetition = 0;
			notification.delay = 0;
			notification.useSound = false;
			notification.useVibration = true;
			notification.send();
		}
		
		ContinueTeamInviteGetData();
		SendTeamNotifications();
	}
	
	private void InstantiateFriendsListObjects() {
		Debug.Log(_listItems.Count);
		// Both instantiate methods compare the row count against the total of teams plus pending
		// and accepted senders. Rows are added only while the count is below that total, and
		// surplus rows are removed when it is above.
		if (_listItems.Count < _teamInviteData.TeamName.Count+_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count) {
			for (int i = 0; i < _friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count; i++) {
				// Each row's load and delete events are wired to this view. ClearMessage and the
				// accept and decline paths unhook them before destroying the row.
				UIMessage listItem = (UIMessage)GameObject.Instantiate(_messagePrefab, Vector3.zero, Quaternion.identity);
				listItem.loadMessage += LoadMessage;
				listItem.deleteMessage += DeleteMessage;
				AddElement(listItem);
			}
		} else if (_listItems.Count > _teamInviteData.TeamName.Count+_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count) {
			RemoveElements(_listItems.Count-(_teamInviteData.TeamName.Count+_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count));
		}
	}
	
	private void InstantiateTeamListObjects() {
		if (_listItems.Count < _teamInviteData.TeamName.Count+_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count) {
			for (int i = 0; i < _teamInviteData.TeamName.Count; i++) {
				UIMessage listItem = (UIMessage)GameObject.Instantiate(_messagePrefab, Vector3.zero, Quaternion.identity);
				listItem.loadMessage += LoadMessage;
				listItem.deleteMessage += DeleteMessage;
				AddElement(listItem);
			}
		} else if (_listItems.Count > _teamInviteData.TeamName.Count+_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count) {
			RemoveElements(_listItems.Count-(_teamInviteData.TeamName.Count+_friendInviteData.Sender.Count+_friendInviteData.AcceptedList.Count));
		}
	}
	
	private void InitializeFriendsListObjects(int startIndex) {
		// With no rows at all, the empty-inbox placeholder shows instead.
		if (_listItems.Count == 0) {
			if (_emptyListItem) {
				_emptyListItem.Activate();	
			}
		} else {
			string sender = string.Empty;
			bool evenIndex = true;
			for (int i = startIndex; i < _listItems.Count; i++) {
				// Parity of the absolute row index picks the background, so the colours alternate
				// across the team/friend boundary. Even rows use _evenItem at 1.0 and odd rows use
				// _oddITem at 0.15.
				evenIndex = (i%2 == 0);
				// i-startIndex is the position among friend rows: Sender entries first, then
				// AcceptedList entries offset by Sender.Count.
				sender = ((i-startIndex) < _friendInviteData.Sender.Count) ? _friendInviteData.Sender[i-startIndex] : _friendInviteData.AcceptedList[(i-startIndex) - _friendInviteData.Sender.Count];
				// A new GUID is made for each row and appended to the record's GUID list, tying
				// the row, its message and the record entry together.
				string guid = Guid.NewGuid().ToString();
				_friendInviteData.GUID.Add(guid);
				(_listItems[i] as UIMessage).Initialize(guid, sender);
				(_listItems[i] as UIMessage).SetBackground(evenIndex ? _evenItem : _oddITem, evenIndex ? 1.0f : 0.15f);
			}
		}
	}
	
	private void InitializeTeamListObjects(int startIndex) {
		if (_listItems.Count == 0) {
			if (_emptyListItem) {
				_emptyListItem.Activate();	
			}
		} else {
			string teamName = string.Empty;
			bool evenIndex = true;
			for (int i = startIndex; i < _listItems.Count; i++) {
				evenIndex = (i%2 == 0);
				teamName = _teamInviteData.TeamName[i-startIndex];
				string guid = Guid.NewGuid().ToString();
				_teamInviteData.GUID.Add(guid);
				(_listItems[i] as UIMessage).Initialize(guid, teamName);
				(_listItems[i] as UIMessage).SetBackground(evenIndex ? _evenItem : _oddITem, evenIndex ? 1.0f : 0.15f);
			}
		}
	}
	
	public void AcceptInvite() {
		// HasTeam is asked before a team invite is accepted. If the user already has a team, an
		// alert shows and nothing changes.
		if (_currentMessage.MessageHeader == TEAM_INVITE_KEY && HasTeam != null) {
			if (HasTeam()) {
				AlertView.Present(ON_TEAM_ERROR_HEADER, ON_TEAM_ERROR_BODY);
				return;
			} else if (!HasTeam()) {
				// Removes and pushes the invite, then joins the team whose ID
				// MarkTeamInviteForDeletion left in _tempTeamID.
				MarkTeamInviteForDeletion();
				AWSBinding.Instance.SetTeamID(_tempTeamID);
				_tempTeamID = string.Empty;
				_tempTeamName = string.Empty;
			}
		} else {
			if (AddFriend != null) {
				if (!LanlevexFitUser.CurrentUser.FriendsList.Contains(_currentMessage.Sender)) {
					LanlevexFitUser.CurrentUser.FriendsList.Add(_currentMessage.Sender);
				}
				AddFriend();
			}
			RemoveFriendInvite();
			// RemoveFriendInvite pushes the record first, then the accept call runs with the
			// current user's name.
			AWSBinding.Instance.AcceptFriend(LanlevexFitUser.CurrentUser.Username, _currentMessage.Sender);
			_friendName = string.Empty;
			_senderName = string.Empty;
		}
		
		// Same removal as ClearMessage, plus clearing the shown text and the current message. The
		// placeholder returns when the last row goes.
		MessageHeader.Text = string.Empty;
		MessageBody.Text = string.Empty;
		_messages.Remove(_currentMessage);
		UIMessage listItem = (UIMessage)_listItems.First(x => ((UIMessage)x).GUID == _currentMessage.GUID);
		listItem.loadMessage -= LoadMessage;
		listItem.deleteMessage -= DeleteMessage;
		_listItems.Remove(listItem);
		GameObject.Destroy(listItem.gameObject);
		_currentMessage = null;
		
		if (_listItems.Count == 0) {
			if (_emptyListItem) {
				_emptyListItem.Activate();	
			}
		}
		
		Accept.Deactivate();
		Decline.Deactivate();
	}
	
	public void DeclineInvite() {
		// Declining only drops the invite from its record and pushes the record; nothing is
		// accepted.
		if (_currentMessage.MessageHeader == FRIEND_REQUEST_KEY) {
			RemoveFriendInvite();
		} else if (_currentMessage.MessageHeader == TEAM_INVITE_KEY && LanlevexFitUser.CurrentUser != null) {
			MarkTeamInviteForDeletion();
		}
		
		MessageHeader.Text = string.Empty;
		MessageBody.Text = string.Empty;
		_messages.Remove(_currentMessage);
		UIMessage listItem = (UIMessage)_listItems.First(x => ((UIMessage)x).GUID == _currentMessage.GUID);
		listItem.loadMessage -= LoadMessage;
		listItem.deleteMessage -= DeleteMessage;
		_listItems.Remove(listItem);
		GameObject.Destroy(listItem.gameObject);
		_currentMessage = null;
		
		if (_listItems.Count == 0) {
			if (_emptyListItem) {
				_emptyListItem.Activate();	
			}
		}
		
		Accept.Deactivate();
		Decline.Deactivate();
	}
	
	private void ViewMessage(int index) {
		_viewMessage = true;

	}
	
	public void PollInvite() {
		// Guests and offline users get no refresh. Otherwise the list clears now and Update
		// fetches on the next frame.
		if (LanlevexFitUser.CurrentUser != null &&
		    !LanlevexFitUser.CurrentUser.Guest && 
		    Application.internetReachability != NetworkReachability.NotReachable) {
			_pollInvite = true;
			ClearMessages();
		}
	}
	
	private void ClearMessages() {
		// Walks backwards because ClearMessage removes from _messages as it goes.
		for (int i = _messages.Count - 1; i >= 0; i--)
		{
			ClearMessage(_messages[i]);
		}
		// The open message goes with the list, so its text and buttons go too.
		MessageHeader.Text = string.Empty;
		MessageBody.Text = string.Empty;
		_currentMessage = null;
		_viewMessage = false;
		Accept.Deactivate();
		Decline.Deactivate();
	}
	
	private void LoadMessage(string guid) {
		NoMessage.Deactivate();
		// First throws when no message has this GUID, so every row needs a matching message.
		_currentMessage = _messages.First(x=>x.GUID == guid);
		// Any header other than the friend key is shown as a team invite.
		if (_currentMessage.MessageHeader == FRIEND_REQUEST_KEY) {
			MessageHeader.Text = FRIEND_REQUEST_HEADER;
		} else {
			MessageHeader.Text = TEAM_INVITE_HEADER;
		}
		MessageBody.Text = _currentMessage.MessageBody;
		_viewMessage = true;
	}
	
	/// <summary>
	/// The tapped message stands in as the current one while its invite is removed.
	/// </summary>
	private void DeleteMessage(string guid) {
		PrivateMessageInfo message = _messages.First(x=>x.GUID == guid);
		// The shown message is kept and restored afterwards, or cleared if it was the one deleted,
		// so the reader's selection survives.
		PrivateMessageInfo shown = _currentMessage;
		_currentMessage = message;
		if (message.MessageHeader == FRIEND_REQUEST_KEY) {
			RemoveFriendInvite();
		} else if (message.MessageHeader == TEAM_INVITE_KEY && LanlevexFitUser.CurrentUser != null) {
			MarkTeamInviteForDeletion();
		}
		_currentMessage = shown == message ? null : shown;
		
		ClearMessage(message);
	    
		if (_listItems.Count == 0) {
			if (_emptyListItem) {
				_emptyListItem.Activate();	
			}
		}
	}
	
	private void ClearMessage(PrivateMessageInfo message) {
		_messages.Remove(message);
		// Unhooks the row's events before destroying it, so no handler stays attached to a
		// destroyed row.
		UIMessage listItem = (UIMessage)_listItems.First(x => ((UIMessage)x).GUID == message.GUID);
		listItem.loadMessage -= LoadMessage;
		listItem.deleteMessage -= DeleteMessage;
		_listItems.Remove(listItem);
		GameObject.Destroy(listItem.gameObject);
	}
	
	/// <summary>
	/// Reapplies the localized strings. _emptyListItem must be a UIText for the cast to work.
	/// </summary>
	void LanguageChanged() {
		_header.text = HEADER;
		Accept.Text = ACCEPT;
		Decline.Text = DECLINE;
		(_emptyListItem as UIText).Text =	EMPTY_ITEM;
		NoMessage.Text = NO_MESSAGE;
	}
}
