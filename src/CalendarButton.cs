/*
 * One day cell in the calendar grid: it shows the day number and one coloured dot per workout.
 * When selected, it moves the highlight image shared by all cells and raises a static event with
 * its date. The highlight and the three colours are statics that Calendar fills in before cells
 * are set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class CalendarButton : UIButton
{
	public UIImage[] _goalImages;

	public static Image _highlight;

	public static Color InProgressColor;

	public static Color CompleteColor;

	public static Color FailedColor;

	private int _workouts;

	private DateTime _date;

	public static event Action<DateTime> selected;

	public void Selected()
	{
		_highlight.rectTransform.anchoredPosition = (base.transform as RectTransform).anchoredPosition;
		if (!_highlight.enabled)
		{
			_highlight.enabled = true;
		}
		if (CalendarButton.selected != null)
		{
			CalendarButton.selected(_date);
		}
	}

	public void SetInformation(int day, DateTime date, List<bool> workoutCompletion)
	{
		_text.text = day.ToString();
		_workouts = workoutCompletion.Count;
		_date = date;
		int i = 0;
		int shownDots = Mathf.Min(_workouts, _goalImages.Length);
		for (i = 0; i < shownDots; i++)
		{
			_goalImages[i].Activate();
			if (workoutCompletion[i])
			{
				_goalImages[i]._image.color = CompleteColor;
			}
			else if (DateTime.Now.Date <= date.Date)
			{
				_goalImages[i]._image.color = InProgressColor;
			}
			else
			{
				_goalImages[i]._image.color = FailedColor;
			}
		}
		// Counts down from the last dot. With 4 dots and 2 workouts, dots 3 and 2 are hidden.
		for (i = _goalImages.Length - 1; i >= _workouts; i--)
		{
			_goalImages[i].Deactivate();
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		// Hides only dots that could have been shown, capped at the number of images.
		for (int i = 0; i < _workouts; i++)
		{
			if (i >= _goalImages.Length)
			{
				break;
			}
			_goalImages[i].Deactivate();
		}
	}
}
