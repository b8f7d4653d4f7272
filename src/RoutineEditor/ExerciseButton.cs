/*
 * A button for one Exercise, labelled with its name. Selecting it opens ExerciseAlert filled with
 * the exercise's GUID, sets, reps and length, then raises the static selected event with the GUID.
 */
using System;
using UnityEngine;

namespace RoutineEditor
{
    public class ExerciseButton : dranevel.UI.UIButton
    {
        public static event System.Action<string> selected;

        private Exercise _exercise;

        public void Initialize(Exercise exercise)
        {
            _exercise = exercise;
            _text.text = exercise.Name;
        }

        public void SelectExercise()
        {
            ExerciseAlert.Instance.Open(_exercise.GUID, _exercise.Sets.ToString(), _exercise.Reps.ToString(), _exercise.Length.ToString());
            if (selected != null)
            {
                selected(_exercise.GUID);
            }
        }
    }
}
