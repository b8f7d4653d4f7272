/*
 * UI element with a title text and a body text that are shown or hidden along with the base
 * visuals; the activate and deactivate overrides only call the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class TrackingComponent : UIBase 
{
    public Text _titleText;
    public Text _componentText;

    protected override void OnActivate()
    {
        base.OnActivate();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
    }

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if (_titleText) { _titleText.enabled = display; }
        if (_componentText) { _componentText.enabled = display; }
    }
}
