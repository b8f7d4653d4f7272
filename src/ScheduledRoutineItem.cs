/*
 * A list row for a scheduled routine. Preview raises preview with the row's guid, while deletion
 * first asks for confirmation.
 */
using UnityEngine;

using dranevel.UI;

public class ScheduledRoutineItem : AlternatingListItem
{
	public static event System.Action<string> preview;

	public static event System.Action<string> deleteRoutine;

	public void Preview ()
	{
		if (preview != null)
		{
			preview (_guid);
		}
	}

	public void Delete ()
	{
		// Confirm is passed as the alert's callback, so deleteRoutine fires only from that alert.
		AlertView.Present ("Are you sure?", "Deleting this routine will remove it from your calendar.\n(All of the exercises will count as abandoned.)", Confirm, null, true, string.Empty);
	}

	private void Confirm ()
	{
		if (deleteRoutine != null)
		{
			deleteRoutine (_guid);
		}
	}
}
