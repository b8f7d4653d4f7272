/*
 * Schedules standalone exercises on individual dates instead of following a program week. Regular
 * ScheduledExercise items and ScheduledCustomExercise items are kept in two public lists.
 * Initialize derives the base class's last date and ActiveDays from their dates, and the add
 * methods keep ActiveDays current as items arrive. GetWorkout and GetWorkoutExercises then pick
 * out the items that fall on a given day.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

// Subclass of ScheduledRoutine that is characterized by un-correlated exercises, rather than an entire program. 
public class MiscellaneousRoutine : ScheduledRoutine
{
    public List<ScheduledExercise> ExerciseItems;
    public List<ScheduledCustomExercise> CustomItems;

    public MiscellaneousRoutine()
    {
        ExerciseItems = new List<ScheduledExercise>();
        CustomItems = new List<ScheduledCustomExercise>();
        // Gives the base an empty placeholder Routine, which GetWorkout passes to each Workout.
        _routine = new Routine();
    }

    public override bool ActiveOnDay(DateTime day)
    {
        for(int i =0; i < ExerciseItems.Count; i++)
        {
            if(ExerciseItems[i].ScheduledDay.EqualityBasedOnDay(day))
            {
                return true;
            }
        }

        for(int i = 0; i < CustomItems.Count; i++)
        {
            if(CustomItems[i].ScheduledDay.EqualityBasedOnDay(day))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ActiveDays is replaced first so dates of items no longer in the lists drop out. _lastDate is
    /// not reset here, so it can only move later.
    /// </summary>
    public override void Initialize()
    {   
        ActiveDays = new List<DateTime>();
        CalculateLastDate();
        CalculateActiveDays();
    }

    protected override void CalculateLastDate()
    {   
        for(int i = 0; i < ExerciseItems.Count; i++)
        {
            if(ExerciseItems[i].ScheduledDay > _lastDate)
            {
                _lastDate = ExerciseItems[i].ScheduledDay;
            }
        }

        for(int i = 0; i < CustomItems.Count; i++)
        {
            if(CustomItems[i].ScheduledDay > _lastDate)
            {
                _lastDate = CustomItems[i].ScheduledDay;
            }
        }
    }

    /// <summary>
    /// Stores dates with the time stripped, each date once.
    /// </summary>
    public override void CalculateActiveDays()
    {
        for(int i = 0; i < ExerciseItems.Count; i++)
        {
            if(!ActiveDays.Contains(ExerciseItems[i].ScheduledDay.Date))
            {
                ActiveDays.Add(ExerciseItems[i].ScheduledDay.Date);
            }
        }

        for(int i = 0; i < CustomItems.Count; i++)
        {
            if(!ActiveDays.Contains(CustomItems[i].ScheduledDay.Date))
            {
                ActiveDays.Add(CustomItems[i].ScheduledDay.Date);
            }
        }
    }


    /// <summary>
    /// Matches items whose ScheduledDay falls on the same calendar date as day, ignoring the time
    /// of day.
    /// </summary>
    public override Workout GetWorkout(DateTime day)
    {
        return new Workout(RoutineItem.UID, _routine, day,
                            ExerciseItems.Where(e => e.ScheduledDay.Date == day.Date).ToList<ScheduledExercise>(),
                            CustomItems.Where(e => e.ScheduledDay.Date == day.Date).ToList<ScheduledCustomExercise>());
    }

    /// <summary>
    /// The item gets a fresh GUID and is marked COMPLETED at once. ActiveDays gains the date, but
    /// _lastDate is not updated until Initialize runs again.
    /// </summary>
    public ScheduledCustomExercise AddCustomExercise(CustomExerciseItem exercise, DateTime date)
    {
        ScheduledCustomExercise item = new ScheduledCustomExercise
        {
            UID = Guid.NewGuid().ToString(),
            ScheduledDay = date,
            ExerciseID = exercise.UID,
            ScheduledProgramID = RoutineItem.UID,
            Name = exercise.Name,
            Information = exercise.Information,
            Status = ScheduledItemStatus.COMPLETED
        };

        CustomItems.Add(item);
        if(!ActiveDays.Contains(date.Date))
        {
            ActiveDays.Add(date.Date);
        }
        return item;
    }

    /// <summary>
    /// UID is RoutineItem.UID plus the count of both lists before adding: with UID r1, two
    /// exercises and one custom item, the new UID is r1-3. Status starts as SCHEDULED.
    /// </summary>
    public void AddExercise(ExerciseValue value, DateTime date)
    {   
        ScheduledExercise newScheduledExercise = new ScheduledExercise
        {
            UID = RoutineItem.UID + "-" + GetExerciseCount(),
            ScheduledDay = date,
            ExerciseID = value.ExerciseId,
            ScheduledProgramID = RoutineItem.UID,
            Sets = value.Sets,
            Reps = value.Reps,
            Length = value.Length,
            Type = value.Type,
            Status = ScheduledItemStatus.SCHEDULED
        };

        ExerciseItems.Add(newScheduledExercise);

        if(!ActiveDays.Contains(date.Date))
        {
            ActiveDays.Add(date.Date);
        }
    }

    /// <summary>
    /// Adds an already-built item as is, keeping its UID and status.
    /// </summary>
    public void AddExercise(ScheduledExercise exercise)
    {
        ExerciseItems.Add(exercise);
        if(!ActiveDays.Contains(exercise.ScheduledDay.Date))
        {
            ActiveDays.Add(exercise.ScheduledDay.Date);
        }
    }       

    /// <summary>
    /// Returns regular items first, then custom ones, each group in list order.
    /// </summary>
    public List<ScheduledExercise> GetWorkoutExercises(DateTime day)
    {
        List<ScheduledExercise> toRet = new List<ScheduledExercise>();

        for(int i = 0; i < ExerciseItems.Count; i++)
        {
            if(ExerciseItems[i].ScheduledDay.EqualityBasedOnDay(day))
            {
                toRet.Add(ExerciseItems[i]);
            }
        }

        for(int i = 0; i < CustomItems.Count; i++)
        {
            if(CustomItems[i].ScheduledDay.EqualityBasedOnDay(day))
            {
                toRet.Add(CustomItems[i]);
            }
        }

        return toRet;
    }

    public int GetExerciseCount()
    {
        return ExerciseItems.Count + CustomItems.Count;
    }

}
