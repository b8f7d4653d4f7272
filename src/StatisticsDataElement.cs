/*
 * A UI row that shows a date in the inherited text and a value in a second Text. It shows or hides
 * its background and value text along with the base visuals, skipping any that are unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class StatisticsDataElement:UIText
{

    public Image _background;
    public Text _dataText;

    public StatisticsDataElement()
    {

    }

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if(_background)
        {
            _background.enabled = display;
        }
        if(_dataText)
        {
            _dataText.enabled = display;
        }
    }

    public void SetData(string date, string value)
    {
        _text.text = date;
        _dataText.text = value;
    }
}
