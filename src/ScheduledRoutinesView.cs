/*
 * A scheduled routines list view. It destroys all its list items whenever it is deactivated, and
 * LanguageChanged fills its header and empty-list text.
 */
using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;
using dranevel.Localization;

public class ScheduledRoutinesView : UIListView
{
	public Text _headerText;
	public Text _emptyItemText;

// ---- Strings ----

	[LocalizationKey ("Header")]
	private string HEADER_TEXT = "SCHEDULED ROUTINES";

	[LocalizationKey ("EmptyItem")]
	private string EMPTY_ITEM_TEXT = "( you have no scheduled routines )";

	protected override void Deactivation ()
	{
		base.Deactivation ();
		UIBase listItem;
		// Walking backward keeps removals from shifting entries not yet visited. Each item is
		// taken out of _listItems before its GameObject is destroyed, which leaves the list empty.
		for (int i = _listItems.Count - 1; i >= 0; i--)
		{
			listItem = _listItems[i];
			_listItems.Remove (listItem);
			Destroy (listItem.gameObject);
		}
	}

	private void LanguageChanged ()
	{
		_headerText.text = HEADER_TEXT;
		_emptyItemText.text = EMPTY_ITEM_TEXT;
	}
}
