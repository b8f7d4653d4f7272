/*
 * One row in the friends list. It enables or disables its delete button along with the row, and
 * `Delete` removes the friend by `_guid` before raising `delete` so the list can rebuild. Inviting
 * asks for confirmation in an alert and, on confirm, raises `sendInvite` with the row's `Text`.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.Localization;

public class FriendUI : AlternatingListItem {

	public static event System.Action delete;
	public static event System.Action<string> sendInvite;

	[LocalizationKey("InviteHeader")]
	private string INVITE_HEADER = "Send Team Invite";
	[LocalizationKey("InviteBody")]
	private string INVITE_BODY = "Invite {x} to your team?";
	
	public Button _deleteButton;

	protected override void Enabled() {
		
		base.Enabled();
		// Unity's bool conversion on the button skips rows whose prefab has no delete button
		// assigned.
		if(_deleteButton) {
			_deleteButton.interactable = true;
		}
	}

	protected override void Disabled() {
		
		base.Disabled();
		if(_deleteButton) {
			_deleteButton.interactable = false;
		}
	}

	public void Delete() {
		LanlevexFitUser.CurrentUser.FriendsList.Remove(_guid);

		if(delete != null) {
			delete();
		}
	}

	public void InviteFriendToTeam() {
		// The row's `Text` is passed for insertion into `INVITE_BODY`, which contains an `{x}`
		// placeholder. `SendInvite` is the callback for the alert's confirm action.
		AlertView.Present(INVITE_HEADER, Helper.InsertValuesIntoString(INVITE_BODY, Text), SendInvite, null, true, string.Empty);
	}

	private void SendInvite() {
		if(sendInvite != null) {
			sendInvite(Text);
		}
	}
}
