/*
 * Adds an optional background image to a list item. The background is shown and hidden together
 * with the item's own visuals, and its sprite and transparency can be set per item.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class AlternatingListItem : ListItem {

    public Image _background;

    public override void PresentVisuals (bool display)
    {
        base.PresentVisuals (display);

        // Unity's bool test on the image skips this when no background is assigned or the image
        // has been destroyed.
        if (_background)
        {
            _background.enabled = display;
        }
    }

    public void SetBackground(Sprite sprite, float alpha)
    {
        _background.sprite = sprite;
        // Keeps the current RGB tint and replaces only the alpha.
        _background.color = new Color(_background.color.r,
                                      _background.color.g,
                                      _background.color.b,
                                      alpha);
    }
}
