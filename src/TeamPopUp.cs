/*
 * Popup whose static Display fills the title and action text on the instance registered in Init,
 * then opens it; Display before any Init finds no instance.
 */
using dranevel.UI;
using UnityEngine;
using UnityEngine.UI;

public class TeamPopUp : UIAlert
{
    public Text _titleText;
    public Text _actionText;

    private static TeamPopUp instance = null;

    protected override void Init()
    {
        base.Init();
        instance = this;
    }

    public static void Display(string title, string actionText)
    {
        instance._titleText.text = title;
        instance._actionText.text = actionText;
        instance.Open();
    }
}
