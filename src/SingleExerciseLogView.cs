/*
 * Shows one exercise either as a read-only recorded entry or as a blank log form, and Log raises
 * the static loggedExercise event with the form's current value.
 */
using System;
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;

public class SingleExerciseLogView : UIView
{
    [LocalizationKey("Confirm")] private string CONFIRM = "LOG EXERCISE";

    public UIButton _confirm;
    public ExerciseContent _content;

    private bool _canLog;

    public static event Action<ExerciseValue> loggedExercise;

    public void Log()
    {
        if (loggedExercise != null) { loggedExercise(_content.GetValue()); }
    }

    public void LoadRecordedExercise(ExerciseValue exercise)
    {
        // The exercise definition is looked up by id in FitnessDatabase, then the recorded values
        // fill the form and the confirm button is deactivated.
        _content.SetInfo(FitnessDatabase.Instance.GetExercise(exercise.ExerciseId));
        _content.SetLog(exercise.Weight, exercise.Sets, exercise.Reps, exercise.Length, exercise.RestPeriod, exercise.Notes);
        _confirm.Deactivate();
    }

    public void LoadSingleExercise(Exercise exercise)
    {
        _content.SetEmptyLog();
        _content.SetInfo(exercise);
        _content.DisplayWeight(exercise.ExerciseTag);
        _content.EnableEntry();
        _confirm.Activate();
    }

    private void LanguageChanged()
    {
        _confirm.Text = CONFIRM;
    }
}
