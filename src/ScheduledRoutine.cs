/*
 * Places a routine on the calendar from a start date. A table item stores the ids and dates, and
 * Initialize loads the routine, computes its last date and expands the weekly template into a list
 * of active dates. ActiveOnDay, GetMonthlyWorkouts and CheckForCompletion read that list or the
 * date range, so they depend on Initialize having run. GetWorkout builds a Workout for any date
 * from the routine's week.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleSQL;

public class ScheduledRoutine 
{
    private const string NAME_KEY = "Name";
    private const string DESCRIPTION_KEY = "Description";
    private const string CATEGORY_KEY = "Category";
    private const string WORK_OUT_KEY = "Workouts";

    public const string ROUTINE_ID = "routine_id";

    private const int REMINDER_TIME = 8; //8 am

    /// <summary>
    /// This is the last calendar date the routine can be active. CalculateLastDate sets it, or it
    /// is set to the start date when no routine is found.
    /// </summary>
    protected DateTime _lastDate;
 
    public List<DateTime> ActiveDays;

    public ScheduledRoutine()
    {
        RoutineItem = new ScheduledRoutineTableItem();
        ActiveDays = new List<DateTime>();
    }

    public ScheduledRoutine(ScheduledRoutineTableItem routineItem)
    {
        RoutineItem = routineItem;
        ActiveDays = new List<DateTime>();
    }

    /// <summary>
    /// Gives the schedule a fresh GUID, drops the time from the start date, and expands the active
    /// days at once.
    /// </summary>
    public ScheduledRoutine(Routine routine, DateTime startDate)
    {
        var guid = System.Guid.NewGuid().ToString();
        RoutineItem = new ScheduledRoutineTableItem() { UID = guid, RoutineId = routine.GUID, StartDate = startDate.Date };
        ActiveDays = new List<DateTime>();
        Initialize(routine);
    }

    /// <summary>
    /// True only for a date from StartDate through _lastDate whose weekday has data in the
    /// template; false while no routine is loaded.
    /// </summary>
    public virtual bool ActiveOnDay(DateTime day)
    {
        if(_routine != null)
        {
            if(RoutineItem.StartDate <= day.Date && day.Date <= _lastDate)
            {
                return _routine.Week.HasDataOnDay(day.DayOfWeek);
            }
        }
        return false;
    }

    /// <summary>
    /// Recalculating this is the most expensive, so discourage it
    /// </summary>
    public virtual void CalculateActiveDays()
    {
        // Appends to ActiveDays without clearing it, which is why RemoveExercise clears the list
        // before reinitializing. The first pass covers only the rest of the start week.
        DateTime current = RoutineItem.StartDate.Date;
        int startDay = (int)current.DayOfWeek;
        int i = 0;
        var week = _routine.Week;
        for (i = startDay; i < 7; ++i)
        {
            if (week.Days[i].HasData())
            {
                current = RoutineItem.StartDate.AddDays(i - startDay);
                ActiveDays.Add(current);
            }
        }

        // Later weeks count from the Sunday of the start week. Example: a Wednesday start, data on
        // Monday and Wednesday, Length 2. The first pass adds the start Wednesday; week 1 then
        // adds the following Monday and Wednesday.
        DateTime currentStartDay = RoutineItem.StartDate.AddDays(-startDay);
        for (int weekIndex = 1; weekIndex < _routine.Length; ++weekIndex)
        {
            current = currentStartDay.AddDays(weekIndex * 7);
            for (i = 0; i < week.Days.Length; ++i)
            {

                if (week.Days[i].HasData())
                {
                    ActiveDays.Add(current);
                }
                current = current.AddDays(1);

            }
        }
    }

    /// <summary>
    /// Find all workouts for the routine in the specified month.
    /// </summary>
    public List<Workout> GetMonthlyWorkouts(DateTime startDate)
    {
        var result = new List<Workout>();
        for(int i =0; i < ActiveDays.Count; ++i)
        {
            // Both month and year must match, so the same month in another year is left out. Each
            // match builds a new Workout.
            if(startDate.Month == ActiveDays[i].Month && startDate.Year == ActiveDays[i].Year)
            {
                result.Add(GetWorkout(ActiveDays[i]));
            }
        }
        return result;
    }

    public virtual Workout GetWorkout(DateTime day)
    {
        return new Workout(RoutineItem.UID, day, _routine);
    }

    /// <summary>
    /// Removes the id from every day's standalone values, which edits the shared Routine object. It
    /// then rebuilds the active days, because a day may no longer have data.
    /// </summary>
    public List<ScheduledExercise> RemoveExercise(string id)
    {
        var result = new List<ScheduledExercise>();
        if(_routine != null)
        {
            for(int i = 0; i < _routine.Week.Days.Length; ++i)
            {
                _routine.Week.Days[i].RemoveValue(id);
            }
            ActiveDays.Clear();
            Initialize(_routine);
        }
       return result;
    }

    public bool CheckForCompletion(List<ScheduledExercise> completed)
    {
        // The routine is complete when every active date has at least one completed exercise on
        // it. An empty ActiveDays counts as complete, because TrueForAll returns true on an empty
        // list.
        bool complete = ActiveDays.TrueForAll(day => completed.Exists(e => e.ScheduledDay.Date == day.Date));
        if(complete)
        {
            RoutineItem.CompletionDate = System.DateTime.Now;
        }
        return complete;
    }

    public int ScheduleLocalNotification(DateTime date)
    {

        // The notification fires at 07:00 on the given date, and the returned ID identifies it.
        date = date.Date.AddHours(7);
        var notification = new ELANNotification();
        notification.fullClassName = "com.unity3d.player.UnityPlayerNativeActivity";
        notification.message = Helper.InsertValuesIntoString(RoutineManager.NOTIFICATION_BODY, new object[] { _routine.Name });
        notification.title = RoutineManager.NOTIFICATION_ACTION;
        notification.repetition = 0;
        notification.delay = 0;
        notification.useSound = false;
        notification.useVibration = true;
        notification.setFireDate(date);

        notification.send();

        return notification.ID;
    }

    public virtual void Initialize()
    {
        Initialize(FitnessDatabase.Instance.GetRoutine(RoutineItem.RoutineId));
    }

    /// <summary>
    /// lastDay is the highest weekday index with data, or 0 if there is none. Counting Length−1
    /// weeks from the start and shifting to that weekday gives the last date. Example: a Wednesday
    /// (3) start, last data on Friday (5), Length 2: start plus 7 days plus 2 is the second Friday.
    /// </summary>
    protected virtual void CalculateLastDate()
    {
        int lastDay = 0;
        for (int i = 0; i < _routine.Week.Days.Length; ++i)
        {
            if (_routine.Week.Days[i].HasData())
            {
                lastDay = i;
            }
        }
        _lastDate = RoutineItem.StartDate.AddDays((_routine.Length-1) * 7);
        if((int)RoutineItem.StartDate.DayOfWeek > lastDay)
        {
            _lastDate = _lastDate.AddDays(lastDay - (int)RoutineItem.StartDate.DayOfWeek);  //earlier that week
        }
        else
        {
            _lastDate = _lastDate.AddDays(lastDay-(int)RoutineItem.StartDate.DayOfWeek);   //this week
        }
    }

    private List<Circuit> GetCircuits(DateTime date)
    {
        return (_routine != null) ? _routine.Week.Days[(int)date.DayOfWeek].Circuits : new List<Circuit>();
    }

    /// <summary>
    /// When the routine id doesn't resolve, the range collapses to the start date and no active
    /// days are added.
    /// </summary>
    void Initialize(Routine routine)
    {
        _routine = routine;

        if(_routine != null)
        {
            CalculateLastDate();
            CalculateActiveDays();
        }
        else
        {
            _lastDate = RoutineItem.StartDate;
        }
    }

    /// <summary>
    /// With no routine loaded, these setters do nothing and the getters return fixed fallbacks.
    /// </summary>
    public string Name { set { if (_routine != null) _routine.Name = value; }get { return (_routine == null) ? "default" : _routine.Name; } }
    public string Description { set { if (_routine != null) _routine.Description = value; } get { return (_routine == null) ? "default" : _routine.Description; } }
    public Exercise.Category Category { set { if (_routine != null) _routine.Category = value; } get { return (_routine == null) ? Exercise.Category.CARDIO : _routine.Category; } }
    public Routine Routine { get { return _routine; } }
    public ScheduledRoutineTableItem RoutineItem;

    protected Routine _routine;
}

public class ScheduledRoutineTableItem
{
    [PrimaryKey]
    public string UID { get; set; }
    public string RoutineId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime CompletionDate { get; set; }
}
