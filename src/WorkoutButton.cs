/*
 * Button for one workout: SetInfo stores its guid, which UUID reads back, and sets the name,
 * category icon and background; ExamineWorkout raises the static examineWorkout event with that
 * guid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class WorkoutButton : UIButton
{
    private const int MAX_LENGTH = 10;

    public Image _iconImage;

    private string _guid;

    public string UUID 
    { 
        get
        {
            return _guid;
        } 
    }

    public static event Action<string> examineWorkout;

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if(_iconImage) { _iconImage.enabled = display; }
    } 

    public void SetInfo(string guid, string name, Sprite categorySprite, Sprite backgroundSprite)
    {
        _guid = guid;
        _text.text = name;
        _iconImage.sprite = categorySprite;
        // The background sprite is assigned only when it differs from the current one.
        if(_button.image.sprite != backgroundSprite)
        {
            _button.image.sprite = backgroundSprite;
        }
    }

    public void ExamineWorkout()
    {
        if(examineWorkout != null)
        {
            examineWorkout(_guid);
        }
    }
}
