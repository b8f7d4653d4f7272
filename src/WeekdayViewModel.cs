/*
 * One weekday row in a routine editor: an on/off toggle, an add button and a list of exercise
 * buttons parented under _listObject and registered with _weekdayView. Initialize sets the flow
 * and whether toggling is allowed; Setup and Reset bring the visuals in line with the toggled
 * state. Requests to add or delete exercises and toggle changes in non-custom flows go out through
 * static events carrying the day.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class WeekdayViewModel : UIBase 
{
    public Sprite _toggledOn;
    public Sprite _toggledOff;

    public Image _dayToggle;
    public Image _plusIcon;
    public Image[] _lineImages;
    public UIButton _addButton;

    public RectTransform _listObject;
    public UIView _weekdayView;

    public DayOfWeek _dayOfWeek;

    /// <summary>
    /// Shared by every day: counts exercise buttons across all instances, raised in AddExercise and
    /// lowered in Reset and RemoveExercise.
    /// </summary>
    public static int ExerciseCount = 0;

    public static event Action<DayOfWeek> addExercise;
    public static event Action<DayOfWeek> deleteExercise;
    public static event Action<DayOfWeek> toggledOff;
    public static event Action<DayOfWeek> toggledOn;

    private bool _canToggle;
    private bool _toggled;
    private RoutineManager.UIFlow _flowState;
    private List<WeekdayExerciseButton> _exercises = new List<WeekdayExerciseButton>();

    private void Start()
    {
        // Only clears this component's enabled flag; the public methods still run when called.
        enabled = false;
    }

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        for (int i = 0; i < _lineImages.Length; i++)
        {
            if (_lineImages[i]) { _lineImages[i].enabled = display; }
        }
    }

    public void Initialize(RoutineManager.UIFlow flow)
    {
        _toggled = false;
        _flowState = flow;
        // Toggling starts enabled only in the custom creation flow; other flows get it from
        // AddExercise or DisableToggle.
        _canToggle = _flowState == RoutineManager.UIFlow.CREATION_CUSTOM;
    }

    public void Setup()
    {
        if(_toggled)
        {
            _dayToggle.sprite = _toggledOn;
            if(_flowState == RoutineManager.UIFlow.CREATION_CUSTOM)
            {
                ShowAddButton();
            }
            else
            {
                HideAddButton();
            }
        }
        else
        {
            _dayToggle.sprite = _toggledOff;
            HideAddButton();
        }
    }

    public void Reset()
    {
        _dayToggle.sprite = _toggledOff;
        HideAddButton();
        _toggled = false;
        // Each button is unregistered from the view and destroyed, and the shared count drops by
        // one per button.
        for(int i = 0; i < _exercises.Count; i++)
        {
            _weekdayView.RemoveUIElement(_exercises[i]);
            Destroy(_exercises[i].gameObject);
            ExerciseCount--;
        }
        _exercises.Clear();
    }

    public void ToggleDay()
    {
        if(!_canToggle) { return; }

        if(!_toggled)
        {
            _toggled = true;
            _dayToggle.sprite = _toggledOn;
            if (_flowState == RoutineManager.UIFlow.CREATION_CUSTOM)
            {
                ShowAddButton();
            }
            else if(toggledOn != null)
            {
                toggledOn(_dayOfWeek);
            }
        }
        else
        {
            if (_flowState == RoutineManager.UIFlow.CREATION_CUSTOM)
            {
                // Asks before turning off a day that holds exercises; Confirm clears the day,
                // while Cancel leaves it on.
                if(_exercises.Count > 0)
                {
                    AlertView.Present("Removing Day", "Are you sure you want to remove this day from your program?\n\nThis will remove all exercises from it."
                        , Confirm, Cancel, true, string.Empty);
                }
                else
                {
                    Confirm();
                }
            }
            else
            {
                // Other flows clear the day at once, with no prompt, and raise toggledOff instead
                // of deleteExercise.
                _toggled = false;
                Reset();
                if(toggledOff != null)
                {
                    toggledOff(_dayOfWeek);
                }
            }
        }
    }

    public void EnableToggle()
    {
        // A day can be toggled only while it holds no exercises.
        _canToggle = _exercises.Count == 0;
    }

    public void DisableToggle()
    {
        // Untoggled days lose the toggle, while toggled days get it, so they can still be switched
        // off.
        if(!_toggled)
        {
            _canToggle = false;
        }
        else if(!_canToggle)
        {
            _canToggle = true;
        }
    }

    /// <summary>
    /// The button is reparented with worldPositionStays false, so it keeps its local layout under
    /// the list.
    /// </summary>
    public void AddExercise(WeekdayExerciseButton button, Vector3 scale)
    {
        (button.transform as RectTransform).SetParent(_listObject, false);
        _exercises.Add(button);
        _weekdayView.AddUIElement(button, true);

        // In the preset flow, the first exercise added turns the day on and allows toggling.
        if(_flowState == RoutineManager.UIFlow.CREATION_PRESET && !_toggled)
        {
            _toggled = true;
            _canToggle = true;
            _dayToggle.sprite = _toggledOn;
        }

        ExerciseCount++;   
    }

    public void AddExercise()
    {
        if(addExercise != null)
        {
            addExercise(_dayOfWeek);
        }
    }

    public void RemoveExercise(string guid)
    {
        // Removes only the first button with a matching GUID; with no match, nothing changes.
        for(int i = 0; i < _exercises.Count; i++)
        {
            if(_exercises[i].GUID == guid)
            {
                Destroy(_exercises[i].gameObject);
                _weekdayView.RemoveUIElement(_exercises[i]);
                _exercises.RemoveAt(i);
                ExerciseCount--;
                return;
            }
        }
    }

    private void HideAddButton()
    {
        _plusIcon.enabled = false;
        _addButton.Deactivate();
    }

    private void ShowAddButton()
    {
        _plusIcon.enabled = true;
        _addButton.Activate();
    }

    private void Confirm()
    {
        Reset();
        if(deleteExercise != null) { deleteExercise(_dayOfWeek); }
    }

    private void Cancel()
    {
        //keep day toggled;
    }
}
