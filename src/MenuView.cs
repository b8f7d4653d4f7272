/*
 * Labels the main menu's nine entries with localized text. Each Text field is paired with a string
 * field tagged by a LocalizationKey, and LanguageChanged copies every string into its label.
 * Nothing else in the class writes to the labels.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;
using dranevel.Localization;

public class MenuView : UIView
{
	public Text _settingsText;
	public Text _statsText;
	public Text _inboxText;
	public Text _calendarText;
	public Text _routinesText;
	public Text _gamesText;
	public Text _teamText;
	public Text _shopText;
    public Text _friendsText;

// ---- Strings -----

	[LocalizationKey ("Settings")]
	private string SETTINGS = "Settings";

	[LocalizationKey ("Stats")]
	private string STATS = "Stats";

	[LocalizationKey ("Inbox")]
	private string INBOX = "Inbox";

	[LocalizationKey ("Calendar")]
	private string CALENDAR = "Calendar";

	/// <summary>
	/// The key is "Routines" but the default text reads "Workout", so the label for this key shows
	/// "Workout" unless the field is given another value.
	/// </summary>
	[LocalizationKey ("Routines")]
	private string ROUTINES = "Workout";

	[LocalizationKey ("Games")]
	private string GAMES= "Games";

	[LocalizationKey ("Team")]
	private string TEAM = "Team";

	[LocalizationKey ("Shop")]
	private string SHOP = "Shop";

    [LocalizationKey ("Friends")]
    private string FRIENDS = "Friends";

// ---- Private Methods ----

	private void LanguageChanged()
	{
		_settingsText.text = SETTINGS;
		_statsText.text = STATS;
		_inboxText.text = INBOX;
		_calendarText.text = CALENDAR;
		_routinesText.text = ROUTINES;
		_gamesText.text = GAMES;
		_teamText.text = TEAM;
		_shopText.text = SHOP;
        _friendsText.text = FRIENDS;
	}
}
