/*
 * Extends the button's visual toggle to its circle, icon and dot images; null image references are
 * skipped, but the _dotImages array itself is read without a check.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class StaticViewButton : UIButton
{
    public Image _circleImage;
    public Image _iconImage;
    public Image[] _dotImages;

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if (_circleImage) { _circleImage.enabled = display; }
        if (_iconImage) { _iconImage.enabled = display; }
        for (int i = 0; i < _dotImages.Length; i++)
        {
            if (_dotImages[i]) { _dotImages[i].enabled = display; }
        }
    }
}
