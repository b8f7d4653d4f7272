/*
 * SimpleSQL row types for exercises scheduled within a routine, each keyed by UID. The base type
 * holds the day, sets, reps, length, weight, rest, type and status. The cardio subclass adds a
 * target, duration, distance and pace, and the custom subclass adds a name and information text.
 */
using UnityEngine;
using System;
using SimpleSQL;

public class ScheduledExercise
{
   [PrimaryKey]
   public string UID { get; set; }
    /// <summary>
    /// ScheduledRoutine.CheckForCompletion compares only the date part of this value, so the time
    /// of day does not matter.
    /// </summary>
    public DateTime ScheduledDay { get; set; }
    public string ExerciseID { get; set; }
   public string ScheduledProgramID { get; set; }
   public string Notes { get; set; }
   public int Sets { get; set; }
   public int Reps { get; set; }
   public int Length { get; set; }      //for duration based exercises
   public int Weight { get; set; }
   public int Rest { get; set; }
    public Exercise.PerformanceType Type { get; set; }
    public ScheduledItemStatus Status { get; set; }

    public ScheduledExercise()
    {
    }
}

public class ScheduledCardioExercise : ScheduledExercise
{
    public CardioExercise.TargetValue Target { get; set; }
    public int Duration { get; set; }
    public double Distance { get; set; }
    public double Pace { get; set; }

    public ScheduledCardioExercise()
    {
    }
}

public class ScheduledCustomExercise : ScheduledExercise
{
    public string Name { get; set; }
    public string Information { get; set; }

    public ScheduledCustomExercise()
    {
    }
}
