/*
 * Shows the reward alert after a goal is reached. Display passes the xp to the current user's
 * GoalComplete, shows the result as the coin count, fills the texts and opens the shared instance.
 * The share buttons post the description text. PostFeedMessage builds a TeamMessage from that text
 * and raises SendFeedMessage with it. Closing the alert raises gainedExp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dranevel.Localization;
using dranevel.UI;
using dranevel.iOS.Social;
using dranevel.iOS.Localization;

public class GoalCompleteView : UIAlert {
	public static event Action<TeamMessage> SendFeedMessage;
	public static event Action gainedExp;

	public Text _coinText;
	public Text _xpText;
	public Text _descriptionText;
	public Text _fbShareText;
	public Text _twShareText;
	public Text _header;
	public Text _earnedText;
	public Text _confirmText;

	[LocalizationKey("Header")]
	private string HEADER_TEXT = "AWESOME JOB!";
	[LocalizationKey("Subtitle")]
	private string SUBTITLE_TEXT = "You've earned rewards";
	[LocalizationKey("Confirm")]
	private string CONFIRM_TEXT = "DONE";
	[LocalizationKey("Share")]
	private string SHARE_TEXT = "Share";

	/// <summary>
	/// Set in Init. The static Display reads it, so Init must have run before any goal is
	/// displayed.
	/// </summary>
	private static GoalCompleteView instance = null;

	protected override void Init () {
		base.Init();
		instance = this;
	}
	
	protected override void OnClose ()
	{
		base.OnClose ();
		Debug.Log ("Closing");
		if(gainedExp != null)
			gainedExp();
	}

	public void PostToFacebook () {
		SocialKitBinding.PostToFacebook(_descriptionText.text);
	}

	public void PostToTwitter () {
		SocialKitBinding.PostToTwitter(_descriptionText.text + " with @atarifit.");
	}

	public static void Display(string info, int xp){
		if(LanlevexFitUser.CurrentUser == null)
			return;
		// The goal is credited before the home check, so the reward is granted even when the alert
		// is not opened.
		string coins = LanlevexFitUser.CurrentUser.GoalComplete (xp).ToString();
		if(!MainViewController.HasHitHome ())
			return;
		instance._descriptionText.text = info;
		instance._xpText.text = xp.ToString();
		instance._coinText.text = coins;
		instance.Open ();
	}

	public void PostFeedMessage () {
		if(LanlevexFitUser.CurrentUser.Authenticated){
			TeamMessage msg = new TeamMessage ();
			// Date and MessagePrefix get the same month-day-year string. Team.PostMessage later
			// puts the team ID and a dash in front of the prefix.
			msg.Date = DateTime.Now.Date.ToString("MM-dd-yyyy");
			msg.MessageID = Guid.NewGuid().ToString();
			msg.Owner = LanlevexFitUser.CurrentUser.Username;
			msg.MessagePrefix = DateTime.Now.Date.ToString("MM-dd-yyyy");
			msg.Content = _descriptionText.text;
			msg.UserLikes = new List<string>();
			if(SendFeedMessage != null)
				SendFeedMessage(msg);
		}
	}

	private void LanguageChanged()
	{
		_header.text = HEADER_TEXT;
		_earnedText.text = SUBTITLE_TEXT;
		_fbShareText.text = _twShareText.text = SHARE_TEXT;
		_confirmText.text = CONFIRM_TEXT;
	}
}
