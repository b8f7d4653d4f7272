/*
 * Alternating list row for one exercise that shows a name and an info line; ExamineExercise raises
 * examineExercise with the ExerciseValue given to SetInfo, when anyone subscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class WorkoutExerciseElement : AlternatingListItem 
{
    public Text _exerciseInfo;

    private ExerciseValue _exercise;

    public static event Action<ExerciseValue> examineExercise;

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if(_exerciseInfo) { _exerciseInfo.enabled = display; }
    }

    public void SetInfo(string name , string info, ExerciseValue exercise)
    {
        _text.text = name;
        _exerciseInfo.text = info;
        _exercise = exercise;
    }

    public void ExamineExercise()
    {
        if(examineExercise != null) { examineExercise(_exercise); }
    }
}
