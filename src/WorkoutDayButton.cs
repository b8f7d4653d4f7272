/*
 * Day selector button that flips its toggled state on each ToggleDay, tints its image with the
 * matching color and raises dayToggled with the day and the new state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class WorkoutDayButton : UIButton 
{
    public Color _toggledOn;
    public Color _toggledOff;

    public DayOfWeek _dayofWeek;

    public static event WorkoutDayInfo dayToggled;

    private bool _toggled;

    public void ToggleDay()
    {
        // The state starts false, so the first press turns the day on.
        _toggled = !_toggled;
        if(_toggled)
        {
            _button.image.color = _toggledOn;
        }
        else
        {
            _button.image.color = _toggledOff;
        }
        if(dayToggled != null)
        {
            dayToggled(_dayofWeek, _toggled);
        }
    }

    public delegate void WorkoutDayInfo(DayOfWeek dayOfWeek, bool toggled);
}
