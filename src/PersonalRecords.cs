using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using System;

/// <summary>
/// Holds three personal bests, each starting at INVALID until the first value is checked, and saves
/// them as JSON through ToString.
/// </summary>
[Serializable]
public class PersonalRecords
{

    //-1 is used to tell if the personal [record is equal to default value]
    private const double INVALID = -1;

    /// <summary>
    /// These key strings are what saved records are read back by, so changing any of them stops
    /// older saved JSON from loading into the matching field.
    /// </summary>
    private const string DISTANCE_KEY = "Longest";

    private const string PACE_KEY = "Pace";

    private const string TIME_KEY = "Furthest";

    private const string TOTAL_DISTANCE_KEY = "TotalDistance";

    private const string TOTAL_CALORIES_KEY = "TotalCalories";

    private const string TOTAL_TIME_KEY = "TotalTime";
    

    #region Private Vars

    private double longestDuration;

    private double quickestPace;

    private double furthestDistance;
    #endregion

    public PersonalRecords()
    {

        longestDuration = INVALID;
        quickestPace = INVALID;
        furthestDistance = INVALID;
    }

    /// <summary>
    /// An empty string gives all three records INVALID. A field whose key is absent from the JSON
    /// is left at its default value rather than being set to INVALID.
    /// </summary>
    public PersonalRecords(string json)
    {

        if (json != string.Empty)
        {

            var data = Json.Deserialize(json) as Dictionary<string, object>;

            if (data.ContainsKey(TIME_KEY))
            {

                longestDuration = Convert.ToDouble(data[TIME_KEY]);
            }

            if (data.ContainsKey(PACE_KEY))
            {

                quickestPace = Convert.ToDouble(data[PACE_KEY]);
            }

            if (data.ContainsKey(DISTANCE_KEY))
            {

                furthestDistance = Convert.ToDouble(data[DISTANCE_KEY]);
            }
        }
        else
        {

            longestDuration = INVALID;
            quickestPace = INVALID;
            furthestDistance = INVALID;
        }
    }

    /// <summary>
    /// Writes the same three keys the JSON constructor reads, so the output of this method can be
    /// passed straight back into it.
    /// </summary>
    public override string ToString()
    {

        var json = new Dictionary<string, double>();

        json.Add(TIME_KEY, longestDuration);
        json.Add(PACE_KEY, quickestPace);
        json.Add(DISTANCE_KEY, furthestDistance);

        return Json.Serialize(json);
    }

    /// <summary>
    /// The first distance checked only seeds the record and returns false, so a first workout is
    /// never reported as a new best.
    /// </summary>
    public bool CheckDistance(double distance)
    {

        if (furthestDistance <= INVALID)
        {

            furthestDistance = distance;
            return false;
        }

        if (distance > furthestDistance)
        {

            furthestDistance = distance;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same seeding rule as CheckDistance: the first duration is stored without being counted as a
    /// record.
    /// </summary>
    public bool CheckDuration(double duration)
    {

        if (longestDuration <= INVALID)
        {

            longestDuration = duration;
            return false;
        }

        if (duration > longestDuration)
        {

            longestDuration = duration;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks to see if the given pace, is a new personal record
    /// </summary>
    /// <param name="pace">Pace in minutes per kilometre; 0 means the run had no distance</param>
    public bool CheckPace(double pace)
    {

        if (pace <= 0)
        {

            return false;
        }

        // Unlike distance and duration, a smaller value wins here, and the first pace checked only
        // seeds the record.
        if (quickestPace <= INVALID)
        {

            quickestPace = pace;
            return false;
        }

        if (pace < quickestPace)
        {

            quickestPace = pace;
            return true;
        }
        

        return false;
    }

    #region Properties

    /// <summary>
    /// Gets or sets the longest duration. The longest durations measured in seconds
    /// </summary>
    /// <value>The longest duration.</value>
    public double LongestDuration { get { return longestDuration; } set { longestDuration = value; } }

    /// <summary>
    /// Gets or sets the quickest pace. The pace is measured in minutes per kilometre.
    /// </summary>
    /// <value>The quickest pace.</value>
    public double QuickestPace { get { return quickestPace; } set { quickestPace = value; } }

    /// <summary>
    /// Gets or sets the furthest distance. The furthest distance is measured in meters.
    /// </summary>
    /// <value>The furthest distance.</value>
    public double FurthestDistance { get { return furthestDistance; } set { furthestDistance = value; } }
    #endregion
}
