/*
 * Represents one day's workout of a routine and steps through its exercises. The constructors fill
 * SingleExercises and Circuits, from the routine's day template or from logged exercises, and
 * average the exercises' toughness. Start builds a flat list with every circuit value first and
 * the standalone values after. CompleteCurrentExercise then advances through that list, tracking
 * rounds and repetitions of the current circuit so it can tell the caller when a circuit rest is
 * due.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Workout
{
    /// <summary>
    /// _circuitIndex takes this value once the last circuit's repetitions are done, so later steps
    /// skip the circuit bookkeeping.
    /// </summary>
    private const int CIRCUITS_COMPLETE = -1;
    public bool Completed;
    public string ScheduledRoutineUID;
    public Exercise.Difficulty Toughness;
    public DateTime Date;
    public RoutineMetadata RoutineInfo;

    public List<ExerciseValue> SingleExercises;
    public List<Circuit> Circuits;

    private int _exerciseIndex;
    private int _circuitIndex;
    private int _circuitRep;
    /// <summary>
    /// This is the flat index where the current circuit round began, so _exerciseIndex −
    /// _roundStart counts the exercises done in the round.
    /// </summary>
    private int _roundStart;
    private Cycle _currentCycle;
    private ExerciseValue _currentExercise;
    private List<ExerciseValue> _totalExercises;

    public Workout()
    {
        Completed = false;
        _totalExercises = new List<ExerciseValue>();
    }

    public Workout(string uid, DateTime date, Routine routine)
    {
        ScheduledRoutineUID = uid;
        Date = date;
        RoutineInfo = new RoutineMetadata(routine);
        int toughness = 0;
        Completed = false;
        // SingleExercises and Circuits are the template day's own lists, not copies, so changes to
        // either show in the routine.
        SingleExercises = routine.Week.Days[(int)date.DayOfWeek].ExerciseValues;
        for (int i = 0; i < SingleExercises.Count; ++i )
        {
            Exercise exercise = FitnessDatabase.Instance.GetExercise(SingleExercises[i].ExerciseId);
            if (exercise != null)
            {
                toughness += (int)exercise.Toughness;
            }
        }
        Circuits = routine.Week.Days[(int)date.DayOfWeek].Circuits;
        _totalExercises = new List<ExerciseValue>();
        var circuitExercises = FitnessDatabase.Instance.GetUniqueCircuitExercises(Circuits);

        for (int i = 0; i < circuitExercises.Count; ++i)
        {
            toughness += (int)circuitExercises[i].Toughness;
        }

        // Averages the toughness enum values and rounds to the nearest. Example: toughness 1, 2
        // and 2 sum to 5, and 5/3 ≈ 1.67 rounds to 2.
        Toughness =(Exercise.Difficulty)Mathf.RoundToInt((float)toughness / (float)(SingleExercises.Count + circuitExercises.Count));
    }

    public Workout(string uid, Routine routine, DateTime date, List<ScheduledExercise> exercises, List<ScheduledCustomExercise> customs)
    {
        
        ScheduledRoutineUID = uid;
        RoutineInfo = new RoutineMetadata(routine);
        Date = date;
        int toughness = 0;
        // Built from logged exercises, so it counts as completed and has no circuits. Its
        // toughness sums only exercises found in FitnessDatabase but divides by the full count.
        Completed = true;
        SingleExercises = new List<ExerciseValue>();
        for (int i = 0; i < exercises.Count; ++i)
        {
            SingleExercises.Add(new ExerciseValue(exercises[i]));
        }

        for (int i = 0; i < customs.Count; ++i)
        {
            SingleExercises.Add(new ExerciseValue(customs[i]));
        }

        for (int i = 0; i < SingleExercises.Count; ++i)
        {
            Exercise exercise = FitnessDatabase.Instance.GetExercise(SingleExercises[i].ExerciseId);
            if (exercise != null)
            {
                toughness += (int)exercise.Toughness;
            }
        }
        Circuits = new List<Circuit>();
        _totalExercises = new List<ExerciseValue>();


        Toughness = (Exercise.Difficulty)Mathf.RoundToInt((float)toughness / (float)SingleExercises.Count);
    }

    public void Reset()
    {
        _circuitRep = 0;
        _roundStart = 0;
        _exerciseIndex = 0;
        _circuitIndex = 0;
        _totalExercises.Clear();
    }

    /// <summary>
    /// Advances to the next flat exercise and returns COMPLETED after the last one. It returns
    /// WAIT_CIRCUIT when a circuit round ends and the circuit now in play has a rest period, and
    /// IN_PROGRESS otherwise. Example: for a 3-value cycle, finishing index 2 gives 3 − 0 = 3, so
    /// the next round starts at 3 and the repetition count becomes 1.
    /// </summary>
    public State CompleteCurrentExercise()
    {
        ++_exerciseIndex;
        if (_exerciseIndex == _totalExercises.Count)
        {
            _totalExercises.Clear();
            return State.COMPLETED;
        }
        else
        {
            _currentExercise = _totalExercises[_exerciseIndex];
            if (Circuits.Count > 0)
            {
                if (_circuitIndex != CIRCUITS_COMPLETE)
                {
                    if (_exerciseIndex - _roundStart == _currentCycle.ExerciseValues.Count)
                    {
                        _roundStart = _exerciseIndex;
                        ++_circuitRep;
                        if (_circuitRep == Circuits[_circuitIndex].Repetitions)
                        {
                            _circuitRep = 0;
                            ++_circuitIndex;
                            if (_circuitIndex != Circuits.Count)
                            {
                                NewCycle();
                            }
                            else
                            {
                                // After the last circuit's final round, no rest is returned, even
                                // if that circuit has a rest period.
                                _circuitIndex = CIRCUITS_COMPLETE;
                                return State.IN_PROGRESS;
                            }
                        }
                        // After moving to the next circuit, this reads that circuit's rest period,
                        // not the one just finished.
                        if (Circuits[_circuitIndex].RestPeriod > 0)
                        {
                            return State.WAIT_CIRCUIT;
                        }
                    }
                }
               
            }
            return State.IN_PROGRESS;
        }
    }

    /// <summary>
    /// Previous and Next move the cursor without the circuit bookkeeping of
    /// CompleteCurrentExercise, and they throw when moved past either end.
    /// </summary>
    public void Previous()
    {
        --_exerciseIndex;
        _currentExercise = _totalExercises[_exerciseIndex];
    }

    public void Next()
    {
        ++_exerciseIndex;
        _currentExercise = _totalExercises[_exerciseIndex];
    }

    /// <summary>
    /// Must run before stepping: it resets the cursor, loads the first cycle and fills the flat
    /// list. On a day with no exercises, the access below throws.
    /// </summary>
    public void Start()
    {
        Reset();
        if(Circuits.Count > 0)
        {
            NewCycle();
            _totalExercises.AddRange(FitnessDatabase.Instance.GetEveryCircuitValue(Circuits));
        }
        _totalExercises.AddRange(SingleExercises);
        _currentExercise = _totalExercises[_exerciseIndex];
    }

    public string GetWorkoutProgress()
    {
        // Shows a 1-based position, for example "3 / 10" at index 2.
        return (_exerciseIndex + 1) + " / " + _totalExercises.Count;
    }

    void NewCycle()
    {
        _currentCycle = FitnessDatabase.Instance.GetCycle(Circuits[_circuitIndex].CycleId);
    }

    public int Count
    {
        get
        {
            return _totalExercises.Count;
        }
    }

    public ExerciseValue CurrentExercise { get { return _currentExercise; } }
    /// <summary>
    /// Throws once _circuitIndex holds the -1 sentinel or when there are no circuits.
    /// </summary>
    public Circuit CurrentCircuit { get { return Circuits[_circuitIndex]; } }

   public enum State
    {
        NONE,
        IN_PROGRESS,
        WAIT_CIRCUIT,
        COMPLETED
    }
}

/// <summary>
/// The completion time defaults to construction time, and the exercise list starts empty.
/// </summary>
public class WorkoutRecord
{
    public DateTime CompletionDate;
    public List<ScheduledExercise> Exercises;

    public WorkoutRecord()
    {
        Exercises = new List<ScheduledExercise>();
        CompletionDate = System.DateTime.Now;
    }
}
