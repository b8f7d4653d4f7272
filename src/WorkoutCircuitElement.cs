/*
 * List element showing one line of circuit text with underline images; the text and each assigned
 * underline follow the base visuals, and the Underlines array must be set.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class WorkoutCircuitElement : UIBase
{
    public Text InfoText;

    public Image[] Underlines;

    public void Initialize(string info)
    {
        InfoText.text = info;
    }

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if(InfoText) { InfoText.enabled = display; }
        for(int i = 0; i < Underlines.Length; i++)
        {
            if(Underlines[i]) { Underlines[i].enabled = display; }
        }
    }
}
