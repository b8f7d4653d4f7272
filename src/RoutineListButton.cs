/*
 * A list row for a workout program that adds difficulty and status labels to the base item. When
 * examined, it reports its guid through a static callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoutineListButton : ListItem
{
	/// <summary>
	/// This is a public static delegate field, not an event, so assigning it with = replaces every
	/// earlier handler.
	/// </summary>
	public static System.Action<string> examineProgram;

    /// <summary>
    /// Exposes the guid the base item was initialized with.
    /// </summary>
    public string UID
    {
        get
        {
            return _guid;
        }
    }

	public Text _difficultyText;
	public Text _subscribeText;

	public override void PresentVisuals (bool display)
	{
		base.PresentVisuals (display);
		if (_difficultyText)
		{
			_difficultyText.enabled = display;
		}

		if (_subscribeText)
		{
			_subscribeText.enabled = display;
		}
	}

	/// <summary>
	/// Fills the two extra labels, then hands guid and name to the base two-argument Initialize.
	/// </summary>
	public void Initialize (string guid, string name, string info, string status)
	{
		_difficultyText.text = info;
		_subscribeText.text = status;
		Initialize (guid, name);
	}

	public void Examine ()
	{
		if (examineProgram != null)
		{
			examineProgram (_guid);
		}
	}
}
