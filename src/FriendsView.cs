/*
 * Lists the current user's friends and runs the add-friend flow. `OnInit` stores the static
 * `Instance` and subscribes `ResetUI` to the friend-added and friend-deleted events, and `CleanUp`
 * removes both subscriptions. `Activation` shows a welcome alert the first time, then rebuilds the
 * list for authenticated users. An invite goes `InviteFriend` prompt, then `SendInvite`, which
 * stores the name and asks AWS whether it exists, then `UsernameExists`, which sends the invite or
 * shows an error.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using dranevel.UI;
using dranevel.Localization;

public class FriendsView : dranevel.UI.UIListView {

	private const string USER_NAME_KEY = "UserName";
	private const string FRIENDS_LIST_KEY = "FriendsList";

	public static event System.Action<string> LoadComplete;

	[LocalizationKey("Header")]
	private string HEADER = "YOUR FRIENDS";
	[LocalizationKey("AddFriend")]
	private string ADD_FRIEND = "ADD FRIEND";
	[LocalizationKey("EmptyItem")]
	private string EMPTY_TEXT = "( add some friends )";

	[LocalizationKey("WelcomeHeader")]
	private string WELCOME_HEADER = "Your Friends";
	[LocalizationKey("WelcomeBody")]
	private string WELCOME_BODY = "This is a list where you can keep all your friends. Add them by tapping “add friend” and entering their username. Once a friend is on your list it's easy to add them to your team.";

	[LocalizationKey("GuestHeader")]
	private string GUEST_HEADER = "Guest User";
	[LocalizationKey("GuestBody")]
	private string GUEST_BODY = "Please login, or create an account, to use this feature.";

	[LocalizationKey("InviteHeader")]
	private string INVITE_HEADER = "Invite a Friend";
	[LocalizationKey("InviteBody")]
	private string INVITE_BODY = "Please enter a username";
	[LocalizationKey("InvitePlaceholder")]
	private string PLACEHOLDER = "Enter text...";

	[LocalizationKey("InvalidUsernameHeader")]
	private string INVALID_USERNAME_HEADER = "Invalid Username";
	[LocalizationKey("InvalidUsernameBody")]
	private string INVALID_USERNAME_BODY = "The username you entered doesn't exist.";

	public Text _header;
	public Sprite _oddItem;
	public Sprite _evenItem;
	public UIButton _addFriendButton;
	public FriendUI _friendPrefab;

	public static FriendsView Instance;

	private string _currentInviteName;

	protected override void OnInit(bool inCurrentViewController) {

		base.OnInit(inCurrentViewController);
		Instance = this;
		MessageView.AddFriend += ResetUI;
		FriendUI.delete += ResetUI;
	}

	protected override void CleanUp() {
		base.CleanUp();
		MessageView.AddFriend -= ResetUI;
		FriendUI.delete -= ResetUI;
	}

	protected override void Activation() {
		base.Activation();

		if(LanlevexFitUser.CurrentUser.FirstTimeFriend) {
			AlertView.Present(WELCOME_HEADER, WELCOME_BODY);
			// The flag is cleared right after the alert, so the welcome appears only once per
			// user.
			LanlevexFitUser.CurrentUser.FirstTimeFriend = false;
		}

		if(LanlevexFitUser.CurrentUser.Authenticated) {
			_addFriendButton.Enable();
			ResetUI();
		}
		else if(_emptyListItem) {
			_emptyListItem.Activate();
		}
	}

	private void ResetUI() {
		InstantiateListObject();
	}

	public void InviteFriend() {
		if(LanlevexFitUser.CurrentUser.Guest) {
			AlertView.Present(GUEST_HEADER, GUEST_BODY);
			return;
		}
		SingleInputAlert.Instance.Present(INVITE_HEADER, INVITE_BODY, PLACEHOLDER, SendInvite, null, true);

	}

	private void InstantiateListObject() {
		// With a null friends list the existing rows are left as they are.
		if(LanlevexFitUser.CurrentUser.FriendsList == null) {
			return;
		}
		List<string> friends = LanlevexFitUser.CurrentUser.FriendsList;

		// Existing rows are reused and only the count is matched. For example, 2 rows and 4
		// friends instantiate 2 new rows, while 5 rows and 3 friends call `RemoveElements(2)`.
		if(_listItems.Count != friends.Count) {
			if(_listItems.Count < friends.Count) {
				for(int i = _listItems.Count; i < friends.Count; i++) {
					FriendUI ui = (FriendUI)Instantiate(_friendPrefab, Vector3.zero, Quaternion.identity);
					AddElement(ui);
				}

			}
			else {
				RemoveElements(_listItems.Count - friends.Count);
			}
		}

		if(_listItems.Count == 0) {
			if(_emptyListItem) {
				_emptyListItem.Activate();
			}
		}
		else {
			bool evenItem = true;
			string name = string.Empty;
			// Each row is relabeled by index from `friends[i]`, which is passed as both arguments.
			// Even indexes (0, 2, …) get `_evenItem` with 1.0, and odd indexes get `_oddItem` with
			// 0.15.
			for(int i = 0; i < _listItems.Count; i++) {
				evenItem = (i % 2 == 0);
				name = friends[i];
				(_listItems[i] as FriendUI).Initialize(name, name);
				(_listItems[i] as FriendUI).SetBackground(evenItem ? _evenItem : _oddItem, evenItem ? 1.0f : 0.15f);
			}
		}
	}

	public void SendInvite(string username) {
		_currentInviteName = username;
		// The name waits in `_currentInviteName` until the async callback runs, so a second call
		// before then replaces it.
		AWSBinding.Instance.CheckExistingUsername(username, UsernameExists);
	}

	private void UsernameExists(bool exists) {
		if(exists) {
			AWSBinding.Instance.InviteFriend(LanlevexFitUser.CurrentUser.Username, _currentInviteName);
		}
		else {
			AlertView.Present(INVALID_USERNAME_HEADER, INVALID_USERNAME_BODY);
		}
		// The pending name is cleared on both paths once the check has been handled.
		_currentInviteName = string.Empty;
	}

	/// <summary>
	/// Reapplies the localized strings. It assumes the empty list item is a `UIText`.
	/// </summary>
	private void LanguageChanged() {
		_header.text = HEADER;
		_addFriendButton.Text = ADD_FRIEND;
		(_emptyListItem as dranevel.UI.UIText).Text = EMPTY_TEXT;
	}
}
