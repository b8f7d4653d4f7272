/*
 * An alert that shows one exercise's name, description and icon. Open with those three values
 * fills the fields and then opens the base alert. Init registers an alert as Instance when none is
 * set, and CleanUp clears it.
 */
using UnityEngine;
using dranevel.UI;
using UnityEngine.UI;

public class ExerciseAlert : UIAlert {

    ////////////////////////////////////////////////////////////////////////////////
    // Setup
    ////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////
    // Public
    /////////////////////////////////////
    public static ExerciseAlert Instance = null;
    public Text _name;
    public Text _description;
    public Image _icon;

    /////////////////////////////////////
    // Implementation
    /////////////////////////////////////
    protected override void Init () 
    {
        base.Init ();

        // A later alert does not replace an existing Instance until CleanUp sets it back to null.
        if (Instance == null) { Instance = this; }
    }

    protected override void CleanUp () 
    {
        base.CleanUp ();

        Instance = null;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // Public API
    ////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////
    // Public
    /////////////////////////////////////
    public void Open (string name, string description, Sprite icon)
    {
        // The content is set before base.Open, so the alert appears already showing the new
        // exercise.
        _name.text = name;
        _description.text = description;
        _icon.sprite = icon;
        base.Open ();
    }
}
