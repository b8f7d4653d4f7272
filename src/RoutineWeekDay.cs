/*
 * Holds one day of a routine: its standalone exercise values and its circuits. It supports edits
 * by index or by exercise id, copying, and conversion to and from a JSON-style dictionary with a
 * circuits list and an exercises list. The combined views GetUniqueExercises and GetEveryExercise
 * ask FitnessDatabase to expand circuits into their exercise values.
 */
using System.Collections.Generic;
using UnityEngine;


public class RoutineWeekDay
{
    private const string CIRCUIT_KEY = "circuits";
    private const string EXERCISE_KEY = "exercises";

    public List<Circuit> Circuits;
    public List<ExerciseValue> ExerciseValues;

    public RoutineWeekDay()
    {
        ExerciseValues = new List<ExerciseValue>();
        Circuits = new List<Circuit>();
    }

    /// <summary>
    /// The copy gets new ExerciseValue objects but the same Circuit references, so changing a
    /// circuit through one day shows in the other.
    /// </summary>
    public RoutineWeekDay(RoutineWeekDay other)
    {
        ExerciseValues = new List<ExerciseValue>();
        Circuits = new List<Circuit>();

        for(int i =0; i < other.ExerciseValues.Count; ++i)
        {
            ExerciseValues.Add(new ExerciseValue(other.ExerciseValues[i]));
        }

        for(int i = 0; i < other.Circuits.Count; ++i)
        {
            Circuits.Add(other.Circuits[i]);
        }
    }

    public void AddValue(Exercise exercise)
    {
        // A value added from an exercise takes that exercise's sets, reps and length, with
        // PerformanceType NONE.
        ExerciseValues.Add(new ExerciseValue(exercise.GUID, exercise.Sets, exercise.Reps, exercise.Length, Exercise.PerformanceType.NONE));
    }

    public void AddValue(ExerciseValue value)
    {
        ExerciseValues.Add(value);
    }

    public void SetValue(int index, ExerciseValue value)
    {
        ExerciseValues[index] = value;
    }

    public int GetLastIndex()
    {
        // Returns -1 when the day has no exercise values.
        return ExerciseValues.Count-1;
    }

    public void RemoveValue(int index)
    {
        ExerciseValues.RemoveAt(index);
    }

    public ExerciseValue GetValueForIndex(int index)
    {
        // Only an index past the end gives null; a negative index still throws.
        if(ExerciseValues.Count > index)
        {
            return ExerciseValues[index];
        }
        return null;
    }

    public void RemoveValue(string id)
    {
        // Walks backwards so RemoveAt doesn't shift entries not yet checked; every match is
        // removed.
        for(int i = ExerciseValues.Count-1; i >=0; --i)
        {
            if(ExerciseValues[i].ExerciseId == id)
            {
                ExerciseValues.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Counts standalone exercises only; HasData also counts circuits.
    /// </summary>
    public bool HasExercises()
    {
        return ExerciseValues.Count != 0;
    }

    public void ClearExercises()
    {
        ExerciseValues.Clear();
        Circuits.Clear();
    }

    /// <summary>
    /// Circuit exercises come first; a standalone exercise is added only if its ID is not there
    /// yet.
    /// </summary>
    public List<ExerciseValue> GetUniqueExercises()
    {
        var result = new List<ExerciseValue>();
        result.AddRange(FitnessDatabase.Instance.GetUniqueCircuitValues(Circuits));
        for(int i = 0; i < ExerciseValues.Count; ++i)
        {
            bool duplicate = false;
            for(int j =0; j < result.Count; ++j)
            {
                if(result[j].ExerciseId == ExerciseValues[i].ExerciseId)
                {
                    duplicate = true;
                    break;
                }
            }
            if(!duplicate)
            {
                result.Add(ExerciseValues[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Standalone values come first, then every value FitnessDatabase yields for the circuits.
    /// Unlike GetUniqueExercises, repeated ids are kept.
    /// </summary>
    public List<ExerciseValue> GetEveryExercise()
    {
       var result = new List<ExerciseValue>();
       result.AddRange(ExerciseValues);
       result.AddRange(FitnessDatabase.Instance.GetCircuitValues(Circuits));

       return result;
    }

    public bool HasData()
    {
        return HasExercises() || HasCircuits();
    }

    /// <summary>
    /// Appends to the current lists rather than replacing them, so calling it twice on the same day
    /// duplicates entries.
    /// </summary>
    public void FromJSON(Dictionary<string, object> dict)
    {

        List<object> circuits = new List<object>();
        List<object> singleExercises = new List<object>();
        // A missing key leaves an empty list. A key whose value isn't a list makes the cast null,
        // and the count loop below then throws.
        if (dict.ContainsKey(CIRCUIT_KEY))
        {
           circuits = dict[CIRCUIT_KEY] as List<object>;
        }
        if (dict.ContainsKey(EXERCISE_KEY))
        {
           singleExercises = dict[EXERCISE_KEY] as List<object>;
        }

        for (int i = 0; i < circuits.Count; ++i)
        {
            Circuits.Add(new Circuit(circuits[i]));
        }

        for (int i = 0; i < singleExercises.Count; ++i)
        {
            ExerciseValues.Add(new ExerciseValue(singleExercises[i]));
        }
    }

    public Dictionary<string, object> ToJSON()
    {
        var result = new Dictionary<string, object>();
        
        var dictCircuits = new List<object>();
        var dictExercises = new List<object>();

        for (int i = 0; i < Circuits.Count; ++i)
        {
            dictCircuits.Add(Circuits[i].ToJson());
        }

        for (int i = 0; i < ExerciseValues.Count; ++i)
        {
            dictExercises.Add(ExerciseValues[i].ToJSON());
        }

        // Both keys are always written, with empty lists for an empty day, so FromJSON reads the
        // result back into the same shape.
        result.Add(CIRCUIT_KEY, dictCircuits);
        result.Add(EXERCISE_KEY, dictExercises);

        return result;
    }

    public bool HasCircuits()
    {
        return Circuits.Count > 0;
    }
}
