/*
 * Resets both exercise content panels to their defaults each time the view finishes animating out.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class WorkoutView : UIView
{
    public ExerciseContent _firstContent;
    public ExerciseContent _secondContent;

    protected override void OnAnimateOut()
    {
        base.OnAnimateOut();
        _firstContent.Default();
        _secondContent.Default();
    }
}
