/*
 * Drives a row of bar sections. Each value or label passed in goes to the section at the same
 * index, and very small values are raised to a visible minimum fill.
 */
using UnityEngine;

public class BarGraph : MonoBehaviour {

    public BarGraphSection[] _sections;
    public float _minFill = 0.02f;

    public void SetValues(params float[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            // Values below the floor still animate to _minFill. For example, 0 or 0.01 shows a
            // 0.02 sliver rather than an empty bar.
            if (values[i] < _minFill)
            {
                _sections[i].AnimateFill(_minFill);
            }
            else
            {
                _sections[i].AnimateFill(values[i]);
            }
        }
    }

    public void SetLabels(params string[] labels)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            _sections[i]._label.text = labels[i];
        }
    }
}
