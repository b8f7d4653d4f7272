/*
 * Button for one exercise slot on a weekday, holding its GUID and day and showing a category
 * sprite. Examine raises the static examine event with both values when anyone subscribes.
 */
using System;
using dranevel.UI;
using UnityEngine;
using UnityEngine.UI;

public class WeekdayExerciseButton : UIButton
{
    public Image _image;
    public string GUID;
    public DayOfWeek DayIndex;

    public static event WeekdayExerciseInfo examine;

    public delegate void WeekdayExerciseInfo(string guid, DayOfWeek index);

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if(_image) { _image.enabled = display; }
    }

    /// <summary>
    /// Call before Examine; otherwise the event carries whatever GUID and day the fields already
    /// hold.
    /// </summary>
    public void SetInfo(string guid, DayOfWeek dayOfWeek, Sprite categorySprite)
    {
        GUID = guid;
        DayIndex = dayOfWeek;
        _image.sprite = categorySprite;
    }

    public void Examine()
    {
        if(examine != null)
        {
            examine(GUID, DayIndex);
        }
    }
}
