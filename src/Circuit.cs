/*
 * Holds one circuit entry, which is a cycle id, a repetition count and a rest period. It converts
 * to and from a string-keyed dictionary for JSON. An instance comes from the defaults, explicit
 * values, a copy, or a parsed JSON object. FromJSON and ToJson use the same three key constants,
 * so a dictionary written by ToJson reads back into equal values.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Circuit object with JSON support
/// </summary>
public class Circuit
{
    private const string CYCLE_KEY = "cycleId";
    private const string REP_KEY = "reps";
    private const string REST_KEY = "rest";

    public string CycleId;
    public int Repetitions;
    public int RestPeriod;


    public Circuit()
    {
        CycleId = string.Empty;
        Repetitions = 1;
        RestPeriod = 0;
    }

    public Circuit(string cycleId, int reps, int rest)
    {
        CycleId = cycleId;
        Repetitions = reps;
        RestPeriod = rest;
    }

    public Circuit(Circuit other)
    {
        CycleId = other.CycleId;
        Repetitions = other.Repetitions;
        RestPeriod = other.RestPeriod;
    }

    /// <summary>
    /// The object must be a Dictionary&lt;string, object&gt;. This constructor skips the defaults,
    /// so a missing cycleId leaves CycleId null and a missing reps leaves Repetitions 0, not 1.
    /// </summary>
    public Circuit( object obj )
    {
        FromJSON(obj as Dictionary<string,object>);
    }

    public void FromJSON(Dictionary<string, object> dict)
    {
        if (dict.ContainsKey(CYCLE_KEY))
        {
            CycleId = (string)dict[CYCLE_KEY];
        }

        if (dict.ContainsKey(REP_KEY))
        {
            // Convert.ToInt32 accepts the long or double a JSON parser may produce. Doubles round
            // to the nearest even integer, so 2.5 becomes 2.
            Repetitions = System.Convert.ToInt32(dict[REP_KEY]);
        }

        if (dict.ContainsKey(REST_KEY))
        {
            RestPeriod = System.Convert.ToInt32(dict[REST_KEY]);
        }
    }

    public Dictionary<string, object> ToJson()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(CYCLE_KEY, CycleId);
        dict.Add(REP_KEY, Repetitions);
        dict.Add(REST_KEY, RestPeriod);
        return dict;
    }
}
