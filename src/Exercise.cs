/*
 * Defines catalog exercises (Exercise and its cardio variant) and per-workout entries
 * (ExerciseValue and CardioValue). Entries refer to an exercise only by an id string and convert
 * to and from string-keyed dictionaries for JSON. The file also holds a SimpleSQL row type for
 * user custom exercises and a plain record for localized name and description text, which
 * Exercise.SetTextMeta copies onto an exercise. Enum values are stored as integers, so their
 * numbers act as persisted data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using SimpleSQL;

/// <summary>
/// Exercise represents a single exercise
/// Note that this Exercise.cs file holds multiple exercise classes
/// </summary>
[Serializable]
public class Exercise
{
    /*****************
     *   constants
     ******************/
    public enum Difficulty
    {
        EASY = 0,
        MODERATE = 1,
        SEVERE = 2
    }

    // the input method of this exercise
    public enum PerformanceType
    {
        /// <summary>
        /// ExerciseValue.ToJSON stores (int)Type and FromJSON casts the number back. Renumbering
        /// these members changes how saved entries are read.
        /// </summary>
        NONE = 0,
        SET_REP = 1,
        TIME = 2,
        REST = 3
    }

    //overall category
    public enum Category
    {
        /// <summary>
        /// CategoryIconUtility indexes its sprite array with (int)category and shows NONE's sprite
        /// for CUSTOM. Renumbering or reordering these values changes the icon shown.
        /// </summary>
        NONE = 0,
        ABS = 1,
        CARDIO = 2,
        BODY_WEIGHT = 3,
        GYM = 4,
        SPORTS = 5,
        SINGLE = 6,
        CUSTOM = 7
    }

    //category specifics from dropdown
    public enum Tag
    {
        NONE = 0,
        CARDIO = 1,
        FREE_WEIGHT = 2,
        MACHINE = 3,
        REST = 4
    }

    /************
     *    data
     *************/
    public string GUID;
    public string Name;
    public string IconName;
    public string Description;
    public int Sets;
    public int Reps;
    public int Length;
    public Difficulty Toughness;
    public Category ExerciseCategory;
    public Tag ExerciseTag;

    /// <summary>
    /// GUID is left null and Sets, Reps and Length stay 0.
    /// </summary>
    public Exercise()
    {
        Name = "Exercise";
        IconName = "Icon";
        Description = "Some description";
        Toughness = Difficulty.EASY;
        ExerciseCategory = Category.NONE;
        ExerciseTag = Tag.NONE;
    }

    public Exercise(string name, string iconName, string description, string guid, Difficulty toughness, Category category, Tag tag)
    {
        Name = name;
        IconName = iconName;
        Description = description;
        GUID = guid;
        Toughness = toughness;
        ExerciseCategory = category;
        ExerciseTag = tag;
    }

    /// <summary>
    /// Chains to the seven-argument constructor for the shared fields, then sets the counts. Length
    /// stays 0.
    /// </summary>
    public Exercise(string name, string iconName, string description, string guid, Difficulty toughness, Category category, Tag tag, int sets, int reps) : this(name, iconName, description, guid, toughness, category, tag)
    {
        Sets = sets;
        Reps = reps;
    }

    public Exercise(string name, string iconName, string description, string guid, Difficulty toughness, Category category, Tag tag, int sets, int reps, int length) : this(name, iconName, description, guid, toughness, category, tag)
    {
        Sets = sets;
        Reps = reps;
        Length = length;
    }

    //constructor for time-only exercises
    public Exercise(string name, string iconName, string description, string guid, Difficulty toughness, Category category, Tag tag, int length) : this(name, iconName, description, guid, toughness, category, tag)
    {
        Length = length;
    }

    //copies saveable props from another exercise
    public void SetData( Exercise otherExercise )
    {
        GUID = otherExercise.GUID;
        Name = otherExercise.Name;
        IconName = otherExercise.IconName;
        Description = otherExercise.Description;
        Toughness = otherExercise.Toughness;
        ExerciseCategory = otherExercise.ExerciseCategory;
        ExerciseTag = otherExercise.ExerciseTag;
    }

    //sets the localized text from a metadata entry
    public void SetTextMeta( ExerciseTextMetadata meta)
    {
        // Only Name and Description change. The metadata's UID is not compared with this
        // exercise's GUID.
        Name = meta.Name;
        Description = meta.Description;
    }
}

/// <summary>
/// cardio variant of exercise
/// </summary>
[Serializable]
public class CardioExercise : Exercise
{

    // the target type
    public enum TargetValue
    {
        NONE = 0,
        DISTANCE = 1,
        DURATION = 2,
        PACE = 3
    }

    public int Duration;
    public double Distance;
    public double Pace;
    public TargetValue Target;

    /// <summary>
    /// Target is not set, so it stays NONE, the enum's zero value. These literals equal the
    /// CardioValue DEFAULT constants but are written separately.
    /// </summary>
    public CardioExercise() : base()
    {
        Duration = 1800;
        Distance = 1000.0;
        Pace = 5.4;
    }

    /// <summary>
    /// Unlike the parameterless constructor, this one leaves Duration, Distance and Pace at 0.
    /// </summary>
    public CardioExercise(string name, string iconName, string description, string guid, Difficulty toughness, Category category, Tag tag) : base(name, iconName, description, guid, toughness, category, tag)
    {

    }
}

/// <summary>
/// Data for a single exercise entry in a workout
/// </summary>
[Serializable]
public class ExerciseValue
{

    /// <summary>
    /// These strings are the stored JSON keys. Renaming one makes previously saved entries lose
    /// that field when read.
    /// </summary>
    private const string ID_KEY = "id";
    private const string SET_KEY = "sets";
    private const string REP_KEY = "rep";
    private const string LENGTH_KEY = "length";
    private const string REST_KEY = "rest";
    private const string TYPE_KEY = "type";

    public string ExerciseId;
    /// <summary>
    /// Notes is skipped by XML serialization and is not written by ToJSON either. Weight is also
    /// absent from ToJSON, so both exist only in memory or in the scheduled-exercise tables.
    /// </summary>
    [XmlIgnore]
    public string Notes;
    public int Sets;
    public int Reps;
    public int Length;
    public int Weight;
    public int RestPeriod;
    public Exercise.PerformanceType Type;


    /// <summary>
    /// Type stays NONE and all counts stay 0.
    /// </summary>
    public ExerciseValue()
    {
        ExerciseId = string.Empty;
    }

    public ExerciseValue(string id)
    {
        ExerciseId = id;
    }

    /// <summary>
    /// Marks the entry as set/rep based. For example, ("id", 3, 10) gives Sets 3, Reps 10, Length
    /// 0, Type SET_REP.
    /// </summary>
    public ExerciseValue(string id, int sets, int reps) : this( id)
    {
        Sets = sets;
        Reps = reps;
        Type = Exercise.PerformanceType.SET_REP;
    }

    /// <summary>
    /// Marks the entry as time based, with Sets and Reps left at 0.
    /// </summary>
    public ExerciseValue(string id, int length) : this(id)
    {
        Length = length;
        Type = Exercise.PerformanceType.TIME;
    }

    public ExerciseValue(string id, int sets, int reps, int length, Exercise.PerformanceType type) : this(id)
    {
        Sets = sets;
        Reps = reps;
        Length = length;
        Type = type;
    }

    public ExerciseValue(string id, int sets, int reps, int length, int weight, Exercise.PerformanceType type) : this(id, sets, reps, length, type)
    {
        Weight = weight;
    }

    /// <summary>
    /// Each overload chains to the previous one, so this sets id, counts, length, type, weight and
    /// then notes.
    /// </summary>
    public ExerciseValue(string id, int sets, int reps, int length, int weight, string notes, Exercise.PerformanceType type) : this(id, sets, reps, length, weight, type)
    {
        Notes = notes;
    }


    /// <summary>
    /// Weight and Notes are not copied and come out as zero or null in the copy.
    /// </summary>
    public ExerciseValue( ExerciseValue other)
    {
        ExerciseId = other.ExerciseId;
        Sets = other.Sets;
        Reps = other.Reps;
        Length = other.Length;
        RestPeriod = other.RestPeriod;
        Type = other.Type;
    }

    /// <summary>
    /// Constructors that references the quick list table
    /// </summary>
    /// <param name="exercise"></param>
    public ExerciseValue(ScheduledExercise exercise)
    {
        // RestPeriod is not taken from the scheduled row and stays 0.
        ExerciseId = exercise.ExerciseID;
        Sets = exercise.Sets;
        Reps = exercise.Reps;
        Length = exercise.Length;
        Weight = exercise.Weight;
        Notes = exercise.Notes;
        Type = exercise.Type;
    }

    public ExerciseValue(ScheduledCustomExercise exercise)
    {
        ExerciseId = exercise.ExerciseID;
        Sets = exercise.Sets;
        Reps = exercise.Reps;
        Length = exercise.Length;
        Weight = exercise.Weight;
        Notes = exercise.Notes;
        Type = exercise.Type;
    }

    /// <summary>
    /// Constructors from a JSON Object
    /// </summary>
    /// <param name="obj"></param>
    public ExerciseValue(object obj)
    {
        // The object must be a Dictionary<string, object>. Fields whose keys are missing keep C#
        // defaults, so ExerciseId becomes null, not empty.
        FromJSON(obj as Dictionary<string, object>);
    }

    /// <summary>
    /// Gets the string to display, depending on the type of exercise configuration
    /// </summary>
    /// <returns></returns>
    public virtual string GetInfoString()
    {
        // The base entry shows no text. CardioValue overrides this to format its target value.
        return string.Empty;
    }

    /// <summary>
    /// JSON Methods
    /// </summary>
    /// <param name="dict"></param>
    public void FromJSON(Dictionary<string, object> dict)
    {
        // Each key is optional, and an absent key leaves the field's current value unchanged.
        if (dict.ContainsKey(ID_KEY))
        {
            ExerciseId = (string)dict[ID_KEY];
        }

        if (dict.ContainsKey(SET_KEY))
        {
            Sets = System.Convert.ToInt32(dict[SET_KEY]);
        }

        if (dict.ContainsKey(REP_KEY))
        {
            Reps = System.Convert.ToInt32(dict[REP_KEY]);
        }

        if (dict.ContainsKey(LENGTH_KEY))
        {
            Length = System.Convert.ToInt32(dict[LENGTH_KEY]);
        }

        if (dict.ContainsKey(REST_KEY))
        {
            RestPeriod = System.Convert.ToInt32(dict[REST_KEY]);
        }

        if (dict.ContainsKey(TYPE_KEY))
        {
            // The stored integer is cast straight to the enum, so 2 becomes TIME. A number with no
            // matching member is kept without error.
            Type = (Exercise.PerformanceType)System.Convert.ToInt32(dict[TYPE_KEY]);
        }
    }

    public Dictionary<string, object> ToJSON()
    {
        // Writes all six keys every time, so FromJSON fills every persisted field on read-back.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(ID_KEY, ExerciseId);
        dict.Add(SET_KEY, Sets);
        dict.Add(REP_KEY, Reps);
        dict.Add(LENGTH_KEY, Length);
        dict.Add(REST_KEY, RestPeriod);
        dict.Add(TYPE_KEY, (int)Type);

        return dict;
    }
}


/// <summary>
/// Extended class for cardio values
/// </summary>
[Serializable]
public class CardioValue : ExerciseValue
{

    /// <summary>
    /// Match the literals in the CardioExercise parameterless constructor.
    /// </summary>
    public const int DEFAULT_DURATION = 1800;
    public const double DEFAULT_DISTANCE = 1000.0;
    public const double DEFAULT_PACE = 5.4;

    // data
    public int Duration;
    public double Distance;
    public double Pace;
    /// <summary>
    /// ToJSON is inherited unchanged, so Duration, Distance, Pace and Target are not written to the
    /// dictionary.
    /// </summary>
    public CardioExercise.TargetValue Target;

    /// <summary>
    /// The base constructor leaves ExerciseId empty and Type NONE.
    /// </summary>
    public CardioValue() : base()
    {
        Duration = DEFAULT_DURATION;
        Distance = DEFAULT_DISTANCE;
        Pace = DEFAULT_PACE;
        Target = CardioExercise.TargetValue.NONE;
    }

    /// <summary>
    /// Sets, Reps, Length and Weight stay 0 and Type stays NONE, since base(id) sets only the id.
    /// </summary>
    public CardioValue(string id, int duration, double distance, double pace, CardioExercise.TargetValue target) : base(id)
    {
        Duration = duration;
        Distance = distance;
        Pace = pace;
        Target = target;
    }

    /// <summary>
    /// Overrides to set correct display text
    /// </summary>
    /// <returns></returns>
    override public string GetInfoString()
    {
        // The target picks which field is shown. NONE and DISTANCE both fall through to the
        // distance text, so a new CardioValue() shows its 1000.0 distance.
        if( Target == CardioExercise.TargetValue.DURATION )
        {
            return Helper.ConvertTimeToMinuteString( Duration, true );
        } else if( Target == CardioExercise.TargetValue.PACE )
        {
            return Helper.ConvertPaceToString( Pace );
        } else // distance
        {
            return Helper.GenerateDisplayDistanceString(Distance);
        }
    }
}

/// <summary>
/// Simple representation of a user custom exercise that references localized data
/// </summary>
public class CustomExerciseItem
{
    public CustomExerciseItem()
    { }

    /// <summary>
    /// SimpleSQL treats UID as the table's primary key, so each custom exercise row needs a
    /// distinct UID.
    /// </summary>
    [PrimaryKey]
    public string UID { get; set; }


    public string Name { get; set; }

    public string Information { get; set; }
}

/// <summary>
/// Helper class to hold the localization data for non-scriptable object-based exercises which are scheduled/saved
/// by the user, so their ID<->Text reference can be updated if they change language after saving.
/// </summary>
public class ExerciseTextMetadata
{
    public string Name;
    public string UID;
    public string Description;

    /// <summary>
    /// Fields start as empty strings, so SetTextMeta on an unfilled record gives empty text, not
    /// null.
    /// </summary>
    public ExerciseTextMetadata()
    {
        Name = string.Empty;
        UID = string.Empty;
        Description = string.Empty;
    }
}
