/*
 * Models one repeating week of a routine as seven RoutineWeekDay slots, indexed 0 for Sunday
 * through 6 for Saturday, the same numbering as DayOfWeek, which the DayOfWeek overloads cast to
 * an index. It converts to and from a dictionary keyed by three-letter day names for JSON. It also
 * gathers or removes exercise ids across all days, asking FitnessDatabase to expand circuits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class RoutineWeek
{
    /// <summary>
    /// These are the dictionary keys used by FromJSON and ToJSON; each one maps to the Days slot
    /// with the matching index.
    /// </summary>
    private const string SUN = "sun";
    private const string MON = "mon";
    private const string TUE = "tue";
    private const string WED = "wed";
    private const string THU = "thu";
    private const string FRI = "fri";
    private const string SAT = "sat";

    public  const int SUNDAY = 0;
    public  const int MONDAY = 1;
    public  const int TUESDAY = 2;
    public  const int WEDNESDAY = 3;
    public  const int THURSDAY = 4;
    public  const int FRIDAY = 5;
    public  const int SATURDAY = 6;


    public RoutineWeekDay[] Days;

    /// <summary>
    /// Every slot starts with an empty day, so Days holds no null unless SetDay or an indexer
    /// stores one.
    /// </summary>
    public RoutineWeek()
    {
        Days = new RoutineWeekDay[]
        {
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay()
        };
    }

    /// <summary>
    /// The seven empty days are built first because FromJSON fills existing slots rather than
    /// creating them.
    /// </summary>
    public RoutineWeek(Dictionary<string, object> dict)
    {
        Days = new RoutineWeekDay[]
        {
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay(),
            new RoutineWeekDay()
        };

        FromJSON(dict);
    }

    public RoutineWeekDay GetDay(int dayIndex)
    {
        return Days[dayIndex];
    }

    public void SetDay(int dayIndex, RoutineWeekDay weekday)
    {
        Days[dayIndex] = weekday;
    }

    /// <summary>
    /// Collects each exercise id once, in the order first seen from Sunday on. For each day it
    /// takes the standalone exercises before the ids FitnessDatabase finds in that day's circuits.
    /// Each Contains check scans the whole result, so the cost grows with the square of the id
    /// count.
    /// </summary>
    public List<string> GetAllExercisesIds()
    {
        var result = new List<string>();
        for(int i =0; i < Days.Length; ++i)
        {
            for(int j = 0; j < Days[i].ExerciseValues.Count; ++j)
            {
                if(!result.Contains(Days[i].ExerciseValues[j].ExerciseId))
                {
                    result.Add(Days[i].ExerciseValues[j].ExerciseId);
                }
            }
            var circuitExerciseIds = FitnessDatabase.Instance.GetUniqueCircuitExerciseIds(Days[i].Circuits);

            for(int j = 0; j < circuitExerciseIds.Count; ++j)
            {
                if (!result.Contains(circuitExerciseIds[j]))
                {
                    result.Add(circuitExerciseIds[j]);
                }
            }
        }
        return result;
    }

    public void ClearExercises(DayOfWeek dayOfWeek)
    {
        Days[(int)dayOfWeek].ClearExercises();
    }

    /// <summary>
    /// Only standalone exercise values are removed; the circuits on each day are left untouched.
    /// </summary>
    public void RemoveExercise(string id)
    {
        for(int i = 0; i < Days.Length; ++i)
        {
            for(int j = 0; j < Days[i].ExerciseValues.Count; ++j)
            {
                if(Days[i].ExerciseValues[j].ExerciseId == id)
                {
                    Days[i].ExerciseValues.RemoveAt(j);
                    // Steps back after RemoveAt so the value that slid into slot j is checked too.
                    // For ids [a, x, x], removing x clears both x entries.
                    --j;
                }
            }
        }
    }

    public bool HasDataOnDay(DayOfWeek dayofWeek)
    {
        return Days[(int)dayofWeek].HasData();
    }

    /// <summary>
    /// Days whose key is missing keep their current contents. A key whose value isn't a dictionary
    /// passes null to RoutineWeekDay.FromJSON.
    /// </summary>
    public void FromJSON(Dictionary<string, object> dict)
    {

        if (dict.ContainsKey(SUN))
        {
            Days[0].FromJSON(dict[SUN] as Dictionary<string, object>);
        }

        if (dict.ContainsKey(MON))
        {
            Days[1].FromJSON(dict[MON] as Dictionary<string, object>);
        }

        if (dict.ContainsKey(TUE))
        {
            Days[2].FromJSON(dict[TUE] as Dictionary<string, object>);
        }

        if (dict.ContainsKey(WED))
        {
            Days[3].FromJSON(dict[WED] as Dictionary<string, object>);
        }

        if (dict.ContainsKey(THU))
        {
            Days[4].FromJSON(dict[THU] as Dictionary<string, object>);
        }

        if (dict.ContainsKey(FRI))
        {
            Days[5].FromJSON(dict[FRI] as Dictionary<string, object>);
        }

        if (dict.ContainsKey(SAT))
        {
            Days[6].FromJSON(dict[SAT] as Dictionary<string, object>);
        }
    }

    public Dictionary<string, object> ToJSON()
    {
        var result = new Dictionary<string, object>();
        result.Add(SUN, Days[0].ToJSON());
        result.Add(MON, Days[1].ToJSON());
        result.Add(TUE, Days[2].ToJSON());
        result.Add(WED, Days[3].ToJSON());
        result.Add(THU, Days[4].ToJSON());
        result.Add(FRI, Days[5].ToJSON());
        result.Add(SAT, Days[6].ToJSON());
        return result;
    }

    /// <summary>
    /// Both indexers ignore a set and return null on a get for an index of 7 or more; a negative
    /// index still throws.
    /// </summary>
    public RoutineWeekDay this[DayOfWeek day]
    {
        set
        {
            if ((int)day < Days.Length)
            {
                Days[(int)day] = value;
            }
        }
        get
        {
            return ((int)day < Days.Length) ? Days[(int)day] : null;
        }
    }

    public RoutineWeekDay this[int day]
    {
        set
        {
            if (day < Days.Length)
            {
                Days[day] = value;
            }
        }
        get
        {
            return (day < Days.Length) ? Days[day] : null;
        }
    }

}
