using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

/// <summary>
/// One exercise panel: its name, description and icon, and the log fields. The workout view keeps
/// two of these and moves them in and out in turn.
/// </summary>
public class ExerciseContent : UIBase
{
	public Text _name;
	public Text _description;
	public Image _icon;
	public InputField _weight;
	public InputField _sets;
	public InputField _reps;
	public InputField _length;
	public InputField _rest;
	public InputField _notes;

	private Exercise _exercise;

	private InputField[] Fields
	{
		get { return new InputField[] { _weight, _sets, _reps, _length, _rest, _notes }; }
	}

	public override void PresentVisuals(bool display)
	{
		base.PresentVisuals(display);
		_name.enabled = display;
		_description.enabled = display;
		_icon.enabled = display;

		foreach(InputField field in Fields)
		{
			field.enabled = display;
			if(field.placeholder)
			{
				field.placeholder.enabled = display && field.text.Length == 0;
			}
		}
	}

	/// <summary>
	/// A missing exercise (null) shows an empty name and description.
	/// </summary>
	public void SetInfo(Exercise exercise)
	{
		_exercise = exercise;
		_name.text = (exercise != null) ? exercise.Name : string.Empty;
		_description.text = (exercise != null) ? exercise.Description : string.Empty;
		RoutineManager.SetupExerciseIcon((exercise != null) ? exercise.IconName : string.Empty, ref _icon);
	}

	public void SetLog(int weight, int sets, int reps, int length, int rest, string notes)
	{
		_weight.text = weight.ToString();
		_sets.text = sets.ToString();
		_reps.text = reps.ToString();
		_length.text = length.ToString();
		_rest.text = rest.ToString();
		_notes.text = notes;
	}

	public void SetEmptyLog()
	{
		foreach(InputField field in Fields)
		{
			field.text = string.Empty;
		}
	}

	/// <summary>
	/// Only free weights and machines take a weight.
	/// </summary>
	public void DisplayWeight(Exercise.Tag tag)
	{
		_weight.gameObject.SetActive(tag == Exercise.Tag.FREE_WEIGHT || tag == Exercise.Tag.MACHINE);
	}

	public void EnableEntry()
	{
		SetEntry(true);
	}

	/// <summary>
	/// Rest exercises log as REST; otherwise a length without reps makes it TIME and entered sets
	/// or reps make it SET_REP. Unreadable numbers count as 0.
	/// </summary>
	public ExerciseValue GetValue()
	{
		ExerciseValue value = new ExerciseValue((_exercise != null) ? _exercise.GUID : string.Empty);
		value.Weight = Read(_weight);
		value.Sets = Read(_sets);
		value.Reps = Read(_reps);
		value.Length = Read(_length);
		value.RestPeriod = Read(_rest);
		value.Notes = _notes.text;

		if(_exercise != null && _exercise.ExerciseTag == Exercise.Tag.REST)
		{
			value.Type = Exercise.PerformanceType.REST;
		}
		else if(value.Length > 0 && value.Reps == 0)
		{
			value.Type = Exercise.PerformanceType.TIME;
		}
		else if(value.Sets > 0 || value.Reps > 0)
		{
			value.Type = Exercise.PerformanceType.SET_REP;
		}

		return value;
	}

	// The moves happen at once: the incoming panel is shown on top, the outgoing one hidden.
	public void SlideIn()
	{
		RestoreOrder();
		Back();
	}

	public void SlideOut()
	{
		Deactivate();
	}

	public void Back()
	{
		gameObject.SetActive(true);
		Activate();
	}

	public void BackCurrent()
	{
		Deactivate();
	}

	public void RestoreOrder()
	{
		transform.SetAsLastSibling();
	}

	/// <summary>
	/// Empty, read-only and hidden, with no exercise.
	/// </summary>
	public void Default()
	{
		SetInfo(null);
		SetEmptyLog();
		SetEntry(false);
		Deactivate();
	}

	private void SetEntry(bool editable)
	{
		foreach(InputField field in Fields)
		{
			field.interactable = editable;
		}
	}

	private int Read(InputField field)
	{
		int number;
		return int.TryParse(field.text, out number) ? number : 0;
	}
}
