/*
 * Shows a view for entering a team name over the current screen and, on close, removes it,
 * restores focus and raises the static CreateTeam event with the typed name.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;
using UnityEngine.UI;

public class CreateTeamView : UIView
{
    public InputField TeamNameField;

    public delegate void CreateTeamEvent(string name);
    public static event CreateTeamEvent CreateTeam;

	public void Display()
    {
        UIViewController.LoseFocus ();
        UIViewController.PresentUIView (this);
    }

    public void Close()
    {
        UIViewController.RemoveUIView(this);
        UIViewController.GainFocus();

        // Handlers receive the field's text as it is at close, which may be empty.
        CreateTeam (TeamNameField.text);
    }
}
