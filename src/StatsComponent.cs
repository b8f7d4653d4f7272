/*
 * Card for one statistic that shows its set's TotalAmount and owns the StatisticsSet that
 * StatisticsView reads through InformationSet. OnInit gives it a dated, zero-valued set until
 * SetData replaces it.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class StatsComponent : UIBase
{
    public Text _titleText;
    public Text _componentValue;
    public Text _buttonText;

    public Button _historyButton;

    public Image[] _dividerImages;


    private StatisticsSet _set;


    protected override void OnInit()
    {
        base.OnInit();

        _set = new StatisticsSet();
    }


    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);

        if (_titleText)
        {
            _titleText.enabled = display;
        }

        if (_componentValue)
        {
            _componentValue.enabled = display;
        }

        if (_buttonText)
        {
            _buttonText.enabled = display;
        }

        if (_historyButton)
        {
            // Both the Button component and its image are toggled, so a hidden button is neither
            // drawn nor clickable.
            _historyButton.enabled = display;
            _historyButton.image.enabled = display;
        }

        for (int i = 0; i < _dividerImages.Length; ++i)
        {
            _dividerImages[i].enabled = display;
        }
    }


    protected override void Disabled()
    {
        base.Disabled();

        if (_historyButton)
        {
            _historyButton.interactable = false;
        }
    }


    protected override void Enabled()
    {
        base.Enabled();

        if (_historyButton)
        {
            _historyButton.interactable = true;
        }
    }


    public void SetData(StatisticsSet set)
    {
        // Keeps the given set by reference, so later changes to it reach the graph, but the value
        // text changes only on the next SetData.
        _set = set;
        _componentValue.text = set.TotalAmount.ToString();
    }


    public StatisticsSet InformationSet
    {
        get
        {
            return _set;
        }

        set
        {
            _set = value;
        }
    }
}
