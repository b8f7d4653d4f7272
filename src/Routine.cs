/*
 * Describes a workout routine: its identity and sale fields, a RoutineWeek of days, and derived
 * days-per-week and average toughness. Routines are built field by field by the XML loader or from
 * a saved JSON dictionary. ToJSON and FromJSON round-trip only name, description, uid, length,
 * category and week, so purchase flags, ProductId, SubscriptionId and Toughness are not kept.
 * RoutineMetadata and RoutineTextMetadata are plain copies of a routine's descriptive fields.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

// a routine object holds information about an entire multi-week
// routine object
public class Routine
{   
    private const string NAME_KEY = "name";
    private const string DESCRIPTION_KEY = "description";
    private const string UID_KEY = "uid";
    private const string LENGTH_KEY = "length";
    private const string WEEK_KEY = "week";
    private const string CATEGORY_KEY = "category";
    /// <summary>
    /// Length given to new routines by both field-setting constructors.
    /// </summary>
    private const int DEFAULT_LENTGH = 1;

    public bool Purchaseable = false;
    public bool Purchased = false;
    [XmlAttribute("name")]
    public string Name;
    public string Description;
    public string GUID;
    public string ProductId;
    public string SubscriptionId;
    public int Length;

    public Exercise.Category Category;
    public Exercise.Difficulty Toughness;
    public RoutineWeek Week;

    /// <summary>
    /// Only ever raised by CalculateDaysPerWeek, and not saved to JSON.
    /// </summary>
    private int _daysPerWeek;

    public int DaysPerWeek{
        get { return _daysPerWeek;}
    }

    /// <summary>
    /// Each new routine gets a fresh GUID.
    /// </summary>
    public Routine()
    { 
        Name = "Program";
        SubscriptionId = "basic";
        Purchaseable = false;
        GUID = Guid.NewGuid().ToString();       
        Length = DEFAULT_LENTGH;
        Week = new RoutineWeek();
    }

    public Routine(string name)
    { 
        Name = name;
        SubscriptionId = "basic";
        Purchaseable = false;
        GUID = Guid.NewGuid().ToString();       
        Length = DEFAULT_LENTGH;
        Week = new RoutineWeek();
    }

    /// <summary>
    /// Sets only what FromJSON finds, so absent keys leave C# defaults: Week is null without a week
    /// entry, GUID is null without a uid, and SubscriptionId stays null.
    /// </summary>
    public Routine(object obj)
    {
        FromJSON(obj as Dictionary<string, object>);
    }

    // sets the length of the routine
    public void SetupWeeks(int length)
    {
        Length = length;
    }

    /// <summary>
    /// Counts days that have at least one circuit or value. It adds to the current count without
    /// resetting, so each extra call raises the total again.
    /// </summary>
    public void CalculateDaysPerWeek()
    {
        RoutineWeekDay[] days = Week.Days;
        for(int i = 0; i <days.Length; i++)
        {
            if(days[i].ExerciseValues.Count > 0 || days[i].Circuits.Count > 0)
            {
                _daysPerWeek++;
            }
        }
    }

    /// <summary>
    /// Averages the exercises' Toughness as integers with truncating division. Null entries count
    /// in the divisor but add nothing: values 1, 2 and a null give 3 / 3 = 1. An empty list gives
    /// EASY.
    /// </summary>
    public void CalculateToughness(List<Exercise> exercises)
    {
        var totalToughness = 0;
        
        for(int i = 0; i < exercises.Count; i++)
        {
            if(exercises[i] != null)
            {
                totalToughness += (int)exercises[i].Toughness;
            }
        }
        if(exercises.Count > 0)
        {
            Toughness = (Exercise.Difficulty)(totalToughness /= exercises.Count);
        }
        else
        {
            Toughness = Exercise.Difficulty.EASY;
        }
    }

    public void SetTextMeta(RoutineTextMetadata meta)
    {
        Name = meta.Name;
        Description = meta.Description;
        
    }

    /// <summary>
    /// Lowercases ProductId; GetProductIds and GetRoutineWithProductId both compare ids in this
    /// form.
    /// </summary>
    public string PlatformDependentProductId()
    {
        return ProductId.ToLower();
    }

    public void FromJSON(string json)
    {
        FromJSON(Json.Deserialize(json) as Dictionary<string, object>);
    }

    /// <summary>
    /// Every key is optional. Category is stored as the enum's int value and defaults to CUSTOM
    /// when missing.
    /// </summary>
    private void FromJSON(Dictionary<string, object> dict)
    {
        if(dict.ContainsKey(NAME_KEY))
        {
            Name = (string)dict[NAME_KEY];
        }

        if(dict.ContainsKey(DESCRIPTION_KEY))
        {
            Description = (string)dict[DESCRIPTION_KEY];
        }

        if(dict.ContainsKey(UID_KEY))
        {
            GUID = (string)dict[UID_KEY];
        }

        if(dict.ContainsKey(LENGTH_KEY))
        {
            Length = Convert.ToInt32(dict[LENGTH_KEY]);
        }

        if(dict.ContainsKey(CATEGORY_KEY))
        {
            Category = (Exercise.Category)Convert.ToInt32(dict[CATEGORY_KEY]);
        }
        else
        {
            Category = Exercise.Category.CUSTOM;
        }

        if(dict.ContainsKey(WEEK_KEY))
        {
            Week = new RoutineWeek(dict[WEEK_KEY] as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// Writes numbers as ints and the week through RoutineWeek.ToJSON, using the same keys FromJSON
    /// reads.
    /// </summary>
    public Dictionary<string, object> ToJSON()
    {
        Dictionary<string, object> saveData = new Dictionary<string, object>();
        saveData.Add(NAME_KEY, Name);
        saveData.Add(DESCRIPTION_KEY, Description);
        saveData.Add(UID_KEY, GUID);
        saveData.Add(LENGTH_KEY, Length);
        saveData.Add(CATEGORY_KEY, (int)Category);
        saveData.Add(WEEK_KEY, Week.ToJSON());
        return saveData;
    }

}

public class RoutineMetadata
{
    public string UID;
    public string Name;
    public string Description;
    public Exercise.Category Category;

    public RoutineMetadata()
    {
        Name = string.Empty;
        UID = string.Empty;
        Description = string.Empty;
        Category = Exercise.Category.NONE;
    }

    /// <summary>
    /// Copies the routine's identity fields at the time of the call, so later changes to the
    /// routine don't show here.
    /// </summary>
    public RoutineMetadata(Routine routine)
    {
        UID = routine.GUID;
        Name = routine.Name;
        Description = routine.Description;
        Category = routine.Category;
    }
}

/// <summary>
/// Routine.SetTextMeta copies Name and Description from this; UID is not applied by it.
/// </summary>
public class RoutineTextMetadata
{
    public string Name;
    public string UID;
    public string Description;

    public RoutineTextMetadata()
    {
        Name = string.Empty;
        UID = string.Empty;
        Description = string.Empty;
    }
}
