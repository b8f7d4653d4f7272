/*
 * Builds the app's catalogue of routines, cycles and exercises as a scene singleton, and serves
 * lookups from it. At Awake it parses the Routines XML resource into a RoutineData and adds custom
 * exercises stored in a SimpleSQL table. It then applies purchases saved as JSON in PlayerPrefs
 * and appends user-made routines, which are also kept as JSON in PlayerPrefs. Exercises and
 * routines are also filed into per-category lists that share their objects with RoutineData, so
 * the add and remove methods update both. The remaining methods look up routines and cycles and
 * flatten scheduled circuits into exercise ids, Exercise objects or ExerciseValues.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using MiniJSON;
using System.Linq;
using SimpleSQL;

public class FitnessDatabase : MonoBehaviour 
{
    private const string PURCHASED_ROUTINES_KEY = "PurchasedRoutines";
    /// <summary>
    /// ProductId that is always treated as bought: LoadPurchasedRoutines adds it to the purchased
    /// list, and GenerateUseableRoutines marks its routine Purchased.
    /// </summary>
    private const string FREE_ROUTINE_ID = "routines.ClassicBodyweightAbs";
    private const string CUSTOM_ROUTINES_KEY = "CustomRoutines";

    /// <summary>
    /// Must be set before Awake runs, because Initialize creates the CustomExerciseItem table
    /// through it and LoadPresetRoutines then reads that table.
    /// </summary>
    public SimpleSQLManager _database;

    /// <summary>
    /// GUID of the exercise named "Rest", recorded while exercises are parsed and used by
    /// SetupRestValues to retype matching values; it stays null if no such exercise is parsed.
    /// </summary>
    private string _restId;
    private RoutineData _routineData;
    /// <summary>
    /// User-made routines only. The same objects are also in _routineData.Routines and the CUSTOM
    /// routine list, and SaveCustomRoutines writes only this list.
    /// </summary>
    private List<Routine> _customRoutineData;
    /// <summary>
    /// ProductIds the user owns, persisted as a JSON array under PURCHASED_ROUTINES_KEY.
    /// </summary>
    private List<string> _purchasedRoutines;
    /// <summary>
    /// Each key is seeded in Initialize, and the lists hold the same Exercise objects as
    /// _routineData.
    /// </summary>
    private Dictionary<Exercise.Category, List<Exercise>> _categorizedExercises;
    /// <summary>
    /// Each key is seeded in Initialize, and the lists hold the same Routine objects as
    /// _routineData.Routines.
    /// </summary>
    private Dictionary<Exercise.Category, List<Routine>> _categorizedRoutines;

    #region Singleton
    /// <summary>
    /// Set by the first instance to Awake; later instances leave it alone and skip Initialize.
    /// </summary>
    public static FitnessDatabase Instance = null;

    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            Initialize();
        }        
    }

    void OnDestroy()
    {
        // Clears the static reference whenever any instance is destroyed.
        Instance = null;
    }
    #endregion


    /// <summary>
    /// Order matters. The table must exist before LoadPresetRoutines queries it, and both category
    /// maps must exist before parsing files exercises into them. Purchases must load before
    /// GenerateUseableRoutines marks routines. Custom routines come last so GenerateUseableRoutines
    /// doesn't add them to the CUSTOM list a second time.
    /// </summary>
    void Initialize()
    {
        _purchasedRoutines = new List<string>();
        _customRoutineData = new List<Routine>();

        _routineData = new RoutineData();
        _database.CreateTable<CustomExerciseItem>();
        _categorizedExercises = new Dictionary<Exercise.Category, List<Exercise>>();
        // ReadBaseExercise indexes this map directly, so an exercise whose category isn't one of
        // these seven keys makes it throw.
        _categorizedExercises.Add(Exercise.Category.ABS, new List<Exercise>());
        _categorizedExercises.Add(Exercise.Category.BODY_WEIGHT, new List<Exercise>());
        _categorizedExercises.Add(Exercise.Category.CARDIO, new List<Exercise>());
        _categorizedExercises.Add(Exercise.Category.GYM, new List<Exercise>());
        _categorizedExercises.Add(Exercise.Category.SPORTS, new List<Exercise>());
        _categorizedExercises.Add(Exercise.Category.NONE, new List<Exercise>());
        _categorizedExercises.Add(Exercise.Category.CUSTOM, new List<Exercise>());

        // GenerateUseableRoutines checks ContainsKey, so a routine whose category isn't seeded
        // here is left out of every category list.
        _categorizedRoutines = new Dictionary<Exercise.Category, List<Routine>>();
        _categorizedRoutines.Add(Exercise.Category.ABS, new List<Routine>());
        _categorizedRoutines.Add(Exercise.Category.BODY_WEIGHT, new List<Routine>());
        _categorizedRoutines.Add(Exercise.Category.CARDIO, new List<Routine>());
        _categorizedRoutines.Add(Exercise.Category.GYM, new List<Routine>());
        _categorizedRoutines.Add(Exercise.Category.SPORTS, new List<Routine>());
        _categorizedRoutines.Add(Exercise.Category.NONE, new List<Routine>());
        _categorizedRoutines.Add(Exercise.Category.CUSTOM, new List<Routine>());

        LoadPresetRoutines();
        LoadPurchasedRoutines();

        GenerateUseableRoutines();

        LoadCustomRoutines();
    }

    // Loads the Routines XML from the Resources folder.
    // XML is parsed here into the routine data.
    void LoadPresetRoutines()
    {       
        // Resources.Load returns null when there is no Routines asset. The early return then also
        // skips toughness, the stored custom exercise rows and SetupRestValues.
        TextAsset textFile = (TextAsset)Resources.Load("Routines");

        if(textFile == null)
        {
            Debug.Log("couldn't load xml");
            return;
        }

        StringReader sr = new StringReader(textFile.text);  
        using (XmlReader reader = XmlReader.Create(sr))
        {
            // Expected layout is a Routines element followed by sibling Cycles and Exercises
            // elements.
            reader.ReadToDescendant("Routines");

            XmlReader routinesReader = reader.ReadSubtree();
            // Each Routine's children are read in a fixed order with ReadToNextSibling, which only
            // moves forward, so an element that is out of order or missing makes that read and
            // later ones miss.
            while (routinesReader.ReadToFollowing("Routine"))
            {               
                // The name attribute becomes Routine.Name; MoveToElement returns to the element
                // itself before descending into its children.
                routinesReader.MoveToAttribute("name");               
                Routine newRoutine = new Routine(routinesReader.Value);

                routinesReader.MoveToElement();
                routinesReader.ReadToDescendant("Purchaseable");
                                
                bool v = false;
                // Text other than "true" or "false" (case-insensitive) leaves v false.
                bool.TryParse(routinesReader.ReadString(), out v);
                newRoutine.Purchaseable = v;

                routinesReader.ReadToNextSibling("Description");
                newRoutine.Description = routinesReader.ReadString();

                routinesReader.ReadToNextSibling("GUID");
                newRoutine.GUID = routinesReader.ReadString();

                routinesReader.ReadToNextSibling("ProductId");
                newRoutine.ProductId = routinesReader.ReadString();

                routinesReader.ReadToNextSibling("SubscriptionId");
                newRoutine.SubscriptionId = routinesReader.ReadString();

                routinesReader.ReadToNextSibling("Length");
                // Int32.Parse throws on a missing or non-numeric Length, unlike the TryParse calls
                // around it.
                newRoutine.Length = Int32.Parse(routinesReader.ReadString());

                routinesReader.ReadToNextSibling("Category");
                newRoutine.Category = EnumUtility.ParseEnum<Exercise.Category>(routinesReader.ReadString());

                // begin week parsing
                routinesReader.ReadToNextSibling("Week");
                XmlReader weekReader = routinesReader.ReadSubtree();						

                // The i-th RoutineWeekDay element fills Week.Days[i], so days are positional: the
                // XML must list them in order and no more than Days holds.
                int i = 0;
                while(weekReader.ReadToFollowing("RoutineWeekDay"))
                {
                    weekReader.ReadToDescendant("Circuits");
                    XmlReader scheduledCircuitsReader = weekReader.ReadSubtree();
                    while(scheduledCircuitsReader.ReadToFollowing("Circuit"))
                    {
                        Circuit currentCircuit = new Circuit();
                        scheduledCircuitsReader.ReadToDescendant("CycleId");
                        currentCircuit.CycleId = scheduledCircuitsReader.ReadString();

                        scheduledCircuitsReader.ReadToNextSibling("Repetitions");
                        // A failed parse writes 0 through the out argument; the same holds for
                        // RestPeriod below.
                        Int32.TryParse(scheduledCircuitsReader.ReadString(), out currentCircuit.Repetitions);

                        scheduledCircuitsReader.ReadToNextSibling("RestPeriod");
                        Int32.TryParse(scheduledCircuitsReader.ReadString(), out currentCircuit.RestPeriod);

                        newRoutine.Week.Days[i].Circuits.Add(currentCircuit);
                    }
                    // Closing the subtree reader leaves weekReader on the Circuits end tag, which
                    // is where ReadExerciseValues looks for the sibling ExerciseValues element.
                    scheduledCircuitsReader.Close();

                    // read exercise values
                    newRoutine.Week.Days[i].ExerciseValues = ReadExerciseValues(ref weekReader);
                    i++;
                }

                weekReader.Close();

                // Counts days that have circuits or values, so it must run after every day is
                // filled.
                newRoutine.CalculateDaysPerWeek();             
                _routineData.Routines.Add(newRoutine);
            }         
            routinesReader.Close();
           
            // circuits
            if(reader.ReadToNextSibling("Cycles"))
            {
                // Children of Cycles are named Circuit but become Cycle objects; circuits in
                // routine days refer to them by matching Circuit.CycleId to Cycle.UID.
                routinesReader = reader.ReadSubtree();					
                while(routinesReader.ReadToFollowing("Circuit"))
                {               
                    Cycle newCycle = new Cycle();
                    routinesReader.MoveToAttribute("name");  
                    newCycle.Name = routinesReader.Value;

                    routinesReader.MoveToElement();
                    routinesReader.ReadToDescendant("UID");
                    newCycle.UID = routinesReader.ReadString();

                    newCycle.ExerciseValues = ReadExerciseValues(ref routinesReader);
                    _routineData.Cycles.Add(newCycle);
                }
                routinesReader.Close();
            }
            routinesReader.Close();

            // exercises
            if(reader.ReadToNextSibling("Exercises"))
            {
                routinesReader = reader.ReadSubtree();					
                while(routinesReader.ReadToFollowing("Exercise"))
                {               
                    // ReadBaseExercise also files each exercise under its category before
                    // AddExercise stores it.
                    _routineData.AddExercise(ReadBaseExercise(ref routinesReader));
                }
                routinesReader.Close();
            }
        }  
       
        // Toughness needs the exercises, which come after the routines in the XML, so it is
        // computed only once all parsing is done.
        for(int i = 0; i < _routineData.Routines.Count; i++)
        {
            _routineData.Routines[i].CalculateToughness(GetExercises(_routineData.Routines[i].Week.GetAllExercisesIds()));   
        }

        // add custom exercises
        var customExercises = new List<CustomExerciseItem>(from r in _database.Table<CustomExerciseItem>() select r);
        if(customExercises != null)
        {
            for(int i = 0; i < customExercises.Count; i++)
            {
                // Rows saved earlier through CreateExerciseFromCustom are rebuilt here as CUSTOM
                // exercises without being inserted again.
                AddCustomExercise(customExercises[i]);
            }
        }

        // Runs after the Exercises section so _restId is known. Custom routines are loaded later,
        // so only preset routines are retyped here.
        SetupRestValues();
    }

    /// <summary>
    /// Reads one Exercise element's children in fixed order, starting from the reader on that
    /// element, and files the result into _categorizedExercises before returning it. Sets, Reps and
    /// Length fall back to 0 when not integers. An empty Toughness, ExerciseCategory or ExerciseTag
    /// falls back to EASY, SPORTS or NONE respectively.
    /// </summary>
    Exercise ReadBaseExercise(ref XmlReader reader)
    {
        Exercise newExercise = new Exercise();
        reader.ReadToDescendant("GUID");
        newExercise.GUID = reader.ReadString(); 

        reader.ReadToNextSibling("Name");
        newExercise.Name = reader.ReadString();
        // If several exercises are named Rest, the last one parsed supplies _restId.
        if(newExercise.Name == "Rest")
        {
            _restId = newExercise.GUID;
        }

        reader.ReadToNextSibling("IconName");
        newExercise.IconName = reader.ReadString(); 

        reader.ReadToNextSibling("Description");
        newExercise.Description = reader.ReadString(); 

        reader.ReadToNextSibling("Sets");
        int v = 0;
        Int32.TryParse(reader.ReadString(), out v);
        newExercise.Sets = v;

        reader.ReadToNextSibling("Reps");
        v = 0;
        Int32.TryParse(reader.ReadString(), out v);
        newExercise.Reps = v;

        reader.ReadToNextSibling("Length");
        v = 0;
        Int32.TryParse(reader.ReadString(), out v);
        newExercise.Length = v;

        reader.ReadToNextSibling("Toughness");
        string ex = reader.ReadString();
        if(ex == string.Empty)
        {
            ex = Exercise.Difficulty.EASY.ToString();
        }
        newExercise.Toughness = EnumUtility.ParseEnum<Exercise.Difficulty>(ex);

        reader.ReadToNextSibling("ExerciseCategory");
        ex = reader.ReadString();
        if(ex == string.Empty)
        {
            ex = Exercise.Category.SPORTS.ToString();
        }
        newExercise.ExerciseCategory = EnumUtility.ParseEnum<Exercise.Category>(ex);

        reader.ReadToNextSibling("ExerciseTag");
        ex = reader.ReadString();
        if(ex == string.Empty)
        {
            ex = Exercise.Tag.NONE.ToString();
        }
        newExercise.ExerciseTag = EnumUtility.ParseEnum<Exercise.Tag>(ex);

        // Throws if the category has no list seeded in Initialize.
        _categorizedExercises[newExercise.ExerciseCategory].Add(newExercise);

        return newExercise;
    }
    
    // reads an list of ExerciseValues from xml
    // value elements
    List<ExerciseValue> ReadExerciseValues(ref XmlReader currentReader)
    {
        // Starts from the caller's current node and moves forward to a sibling ExerciseValues
        // element, so the caller must stand on an element before it at the same level. Each
        // numeric child goes through Convert.ToInt32, which throws on text that isn't an integer;
        // there is no 0 fallback as in ReadBaseExercise.
        List<ExerciseValue> toRet = new List<ExerciseValue>();
        currentReader.ReadToNextSibling("ExerciseValues");
        XmlReader exerciseValuesReader = currentReader.ReadSubtree();

        while(exerciseValuesReader.ReadToFollowing("ExerciseValue"))
        {
            ExerciseValue currentValue = new ExerciseValue();

            exerciseValuesReader.ReadToDescendant("ExerciseId");
            currentValue.ExerciseId = exerciseValuesReader.ReadString();

            exerciseValuesReader.ReadToNextSibling("Sets");
            currentValue.Sets = System.Convert.ToInt32(exerciseValuesReader.ReadString());

            exerciseValuesReader.ReadToNextSibling("Reps");
            currentValue.Reps = System.Convert.ToInt32(exerciseValuesReader.ReadString());

            exerciseValuesReader.ReadToNextSibling("Length");
            currentValue.Length = System.Convert.ToInt32(exerciseValuesReader.ReadString());

            exerciseValuesReader.ReadToNextSibling("Weight");
            currentValue.Weight = System.Convert.ToInt32(exerciseValuesReader.ReadString());

            exerciseValuesReader.ReadToNextSibling("RestPeriod");
            currentValue.RestPeriod = System.Convert.ToInt32(exerciseValuesReader.ReadString());

            exerciseValuesReader.ReadToNextSibling("Type");
            currentValue.Type = EnumUtility.ParseEnum<Exercise.PerformanceType>(exerciseValuesReader.ReadString());

            toRet.Add(currentValue);
        }
        // Closing the subtree moves the caller's reader to the ExerciseValues end tag, ready for
        // the caller's next search.
        exerciseValuesReader.Close();

        return toRet;
    }

    // load purchased routines from PlayerPrefs
    void LoadPurchasedRoutines()
    {
        // The stored value is a JSON array of ProductId strings written by SavePurchasedRoutines.
        // An absent key yields the empty default and nothing is deserialized.
        string jsonString = PlayerPrefs.GetString(PURCHASED_ROUTINES_KEY, string.Empty);
        if(jsonString != string.Empty)
        {
            List<object> list = Json.Deserialize(jsonString) as List<object>;
            for(int i = 0; i < list.Count; i++)
            {
                _purchasedRoutines.Add((string)list[i]);
            }
        }

        // add free routine here
        if(!_purchasedRoutines.Contains(FREE_ROUTINE_ID))
        {
            // Added after loading, so the free id is in the list even on first run. It reaches
            // PlayerPrefs only when a later purchase saves the list.
            _purchasedRoutines.Add(FREE_ROUTINE_ID);
        }
    }

    void SavePurchasedRoutines()
    {
        // Writes the whole list each time and flushes PlayerPrefs to disk.
        PlayerPrefs.SetString(PURCHASED_ROUTINES_KEY, Json.Serialize(_purchasedRoutines));
        PlayerPrefs.Save();
    }

    void LoadCustomRoutines()
    {
        // A JSON array of routine dictionaries in the form produced by Routine.ToJSON.
        string routineString = PlayerPrefs.GetString(CUSTOM_ROUTINES_KEY, string.Empty);
        if(!string.IsNullOrEmpty(routineString))
        {
            List<object> list = Json.Deserialize(routineString) as List<object>;
            for(int i = 0; i < list.Count; i++)
            {
                // Purchased stays false because Routine(object) sets only the saved fields. The
                // routine is filed under CUSTOM whatever its saved Category.
                Routine customRoutine = new Routine(list[i]);
                _routineData.Routines.Add(customRoutine);
                _customRoutineData.Add(customRoutine);
                _categorizedRoutines[Exercise.Category.CUSTOM].Add(customRoutine);
            }
        } 
    }

    public void SaveCustomRoutines()
    {
        // Rebuilds the whole array from _customRoutineData. Unlike SavePurchasedRoutines, it
        // doesn't call PlayerPrefs.Save.
        List<object> toSave = new List<object>();
        for(int i = 0; i < _customRoutineData.Count; i++)
        {
            toSave.Add(_customRoutineData[i].ToJSON());
        }
        PlayerPrefs.SetString(CUSTOM_ROUTINES_KEY, Json.Serialize(toSave));
    }

    // scan all routines, determining whether the routine should be available on the user's end
    void GenerateUseableRoutines()
    {
        for(int i = 0; i < _routineData.Routines.Count; i++)
        {
            // Routines whose ProductId is in the purchased list become Purchased, and the free
            // ProductId counts as bought without a lookup. Other routines keep the Purchased value
            // they already had.
            if(_routineData.Routines[i].ProductId != FREE_ROUTINE_ID)
            {   
                if(_purchasedRoutines.Contains(_routineData.Routines[i].ProductId))
                {
                    _routineData.Routines[i].Purchased = true;
                }
            }
            else // free product
            {
                _routineData.Routines[i].Purchased = true;
            }

            // Every routine present at this point joins its category list, which is why custom
            // routines are loaded only afterwards.
            if(_categorizedRoutines.ContainsKey(_routineData.Routines[i].Category))
            {
                _categorizedRoutines[_routineData.Routines[i].Category].Add(_routineData.Routines[i]);
            }
        }
    }

    /// <summary>
    /// Sets PerformanceType.REST on every ExerciseValue in a routine day whose ExerciseId equals
    /// the Rest exercise GUID, overriding the Type parsed from the XML. Cycle ExerciseValues aren't
    /// touched.
    /// </summary>
    void SetupRestValues()
    {
        for(int i = 0; i < _routineData.Routines.Count; i++)
        {
            var currentRoutine = _routineData.Routines[i];
            for(int j = 0; j < currentRoutine.Week.Days.Length; j++)
            {
                var currentDay = currentRoutine.Week.Days[j];
                for(int k = 0; k < currentDay.ExerciseValues.Count; k++)
                {
                    if(currentDay.ExerciseValues[k].ExerciseId == _restId)
                    {
                        currentDay.ExerciseValues[k].Type = Exercise.PerformanceType.REST;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Persists a new custom exercise's UID and Name, then adds it to the in-memory lists. On the
    /// next start, LoadPresetRoutines rebuilds it through AddCustomExercise; other fields of the
    /// item are not stored by this query.
    /// </summary>
    public void CreateExerciseFromCustom(CustomExerciseItem item)
    {
        string query = "INSERT INTO CustomExerciseItem (UID, Name) VALUES (?, ?)";
        _database.Execute(query, item.UID, item.Name);

        // Built with two empty string fields, EASY difficulty, the CUSTOM category and the NONE
        // tag.
        var newExercise = new Exercise(item.Name, string.Empty, string.Empty, item.UID, Exercise.Difficulty.EASY, Exercise.Category.CUSTOM, Exercise.Tag.NONE);

        _routineData.Exercises.Add(newExercise);
        _categorizedExercises[Exercise.Category.CUSTOM].Add(newExercise);
    }

    /// <summary>
    /// Load-time counterpart of CreateExerciseFromCustom: builds the same in-memory exercise for a
    /// row already in the table, without inserting it.
    /// </summary>
    void AddCustomExercise(CustomExerciseItem item)
    {
        var newExercise = new Exercise(item.Name, string.Empty, string.Empty, item.UID, Exercise.Difficulty.EASY, Exercise.Category.CUSTOM, Exercise.Tag.NONE);

        _routineData.Exercises.Add(newExercise);
        _categorizedExercises[Exercise.Category.CUSTOM].Add(newExercise);
    }

    public Exercise GetExercise(string uid)
    {
        return _routineData.GetExercise(uid);
    }

    /// <summary>
    /// With no ids, returns the internal exercise list itself, so changes to the result change the
    /// database's list. With ids, returns one lookup result per id in the same order, duplicates
    /// included.
    /// </summary>
    public List<Exercise> GetExercises(List<string> ids = null)
    {
        if(ids == null)
        {
            return _routineData.Exercises;
        }

        var toret = new List<Exercise>();
        for(int i = 0; i < ids.Count; i++)
        {
            toret.Add(_routineData.GetExercise(ids[i]));
        }

        return toret;
    }

    /// <summary>
    /// Removes the exercise from RoutineData, deletes its table row in a transaction, then drops
    /// the first CUSTOM entry with that GUID and stops there.
    /// </summary>
    public void RemoveCustomExercise(string uid)
    {
        _routineData.RemoveExercise(uid);
        var query = "DELETE FROM CustomExerciseItem WHERE UID = ?";
        _database.BeginTransaction();
        _database.Execute(query, uid);
        _database.Commit();

        List<Exercise> customExercises = _categorizedExercises[Exercise.Category.CUSTOM];
        for(int i = 0; i < customExercises.Count; i++)
        {
            if(customExercises[i].GUID == uid)
            {
                customExercises.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the live list for a seeded category, or null otherwise.
    /// </summary>
    public List<Exercise> GetExerciseCategory(Exercise.Category category)
    {
        if(_categorizedExercises.ContainsKey(category))
        {
            return _categorizedExercises[category];
        }
        else
        {
            return null;
        }
    }

    public Routine GetRoutine(string uid)
    {
        return _routineData.GetRoutine(uid);
    }

    /// <summary>
    /// Compares the lowercased ProductId with the argument unchanged, so callers must pass
    /// lowercase: a routine with ProductId routines.ClassicBodyweightAbs matches only
    /// routines.classicbodyweightabs. Returns the first match, or null.
    /// </summary>
    public Routine GetRoutineWithProductId(string productId)
    {
        for(int i = 0; i < _routineData.Routines.Count; i++)
        {
            if(_routineData.Routines[i].PlatformDependentProductId() == productId)
            {
                return _routineData.Routines[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same live-list-or-null rule as GetExerciseCategory.
    /// </summary>
    public List<Routine> GetRoutineCategory(Exercise.Category category)
    {
        if(_categorizedRoutines.ContainsKey(category))
        {
            return _categorizedRoutines[category];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the internal list, custom routines included, so changes made by AddCustomRoutine and
    /// RemoveCustomRoutine show through it.
    /// </summary>
    public List<Routine> GetRoutines()
    {
        return _routineData.Routines;
    }

    /// <summary>
    /// index is a position in GetRoutines(). An id already in the purchased list returns early,
    /// without saving or touching Purchased.
    /// </summary>
    public void PurchaseRoutine(int index)
    {
        for(int i = 0; i < _purchasedRoutines.Count; i++)
        {
            if(_purchasedRoutines[i] == _routineData.Routines[index].ProductId)
            {
                return;
            }
        }

        _purchasedRoutines.Add(_routineData.Routines[index].ProductId);
        _routineData.Routines[index].Purchased = true;
        SavePurchasedRoutines();
    }

    /// <summary>
    /// Keeps all three lists in step and rewrites the saved custom routines. The routine is filed
    /// under CUSTOM regardless of its Category.
    /// </summary>
    public void AddCustomRoutine(Routine routine)
    {
        _routineData.Routines.Add(routine);
        _categorizedRoutines[Exercise.Category.CUSTOM].Add(routine);
        _customRoutineData.Add(routine);
        SaveCustomRoutines();
    }

    public void RemoveCustomRoutine(Routine routine)
    {
        // List.Remove works by reference and leaves a list unchanged when the routine isn't in it.
        _routineData.Routines.Remove(routine);
        _categorizedRoutines[Exercise.Category.CUSTOM].Remove(routine);
        _customRoutineData.Remove(routine);
        SaveCustomRoutines();
    }

    // determines all product ids that user hasn't  purchased
    public List<string> GetProductIds()
    {
        // The result holds lowercased ids, the form GetRoutineWithProductId expects, for every
        // non-CUSTOM routine not yet Purchased. The free routine is left out because
        // GenerateUseableRoutines marked it Purchased.
        int i = 0;
        List<string> toRet = new List<string>();
        for(i = 0; i < _routineData.Routines.Count; i++)
        {
            if(_routineData.Routines[i].Category == Exercise.Category.CUSTOM)
            {
                continue;
            }
            if(!_routineData.Routines[i].Purchased)
            {
                toRet.Add(_routineData.Routines[i].PlatformDependentProductId());
            }
        }
        return toRet;
    }

    /// <summary>
    /// Linear search by UID; returns null when no cycle matches.
    /// </summary>
    public Cycle GetCycle(string id)
    {
        for(int i = 0; i < _routineData.Cycles.Count; i++)
        {
            if(_routineData.Cycles[i].UID == id)
            {
                return _routineData.Cycles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Collects exercise ids from the cycles named in cycleIds, in first-seen order and without
    /// duplicates. With cycle A holding x and y and cycle B holding y and z, passing A then B
    /// yields x, y, z. Unknown ids contribute nothing, and each id uses the first cycle with that
    /// UID.
    /// </summary>
    public List<string> GetUniqueCircuitExerciseIds(List<string> cycleIds)
    {
        List<string> toRet = new List<string>();
        for(int i = 0; i < cycleIds.Count; i++)
        {
            for(int j = 0; j < _routineData.Cycles.Count; j++)
            {
                Cycle currentCycle = _routineData.Cycles[j];
                if(cycleIds[i] == currentCycle.UID)
                {
                    for(int k = 0; k < currentCycle.ExerciseValues.Count; k++)
                    {
                        if(!toRet.Contains(currentCycle.ExerciseValues[k].ExerciseId))
                        {
                            toRet.Add(currentCycle.ExerciseValues[k].ExerciseId);
                        }
                    }
                    break;
                }
            }
        }

        return toRet;
    }

    /// <summary>
    /// Same as the string overload, but takes each circuit's CycleId; Repetitions are ignored.
    /// </summary>
    public List<string> GetUniqueCircuitExerciseIds(List<Circuit> circuits)
    {
        List<string> toRet = new List<string>();
        for(int i = 0; i < circuits.Count; i++)
        {
            for(int j = 0; j < _routineData.Cycles.Count; j++)
            {
                Cycle currentCycle = _routineData.Cycles[j];
                if(circuits[i].CycleId == currentCycle.UID)
                {
                    for(int k = 0; k < currentCycle.ExerciseValues.Count; k++)
                    {
                        if(!toRet.Contains(currentCycle.ExerciseValues[k].ExerciseId))
                        {
                            toRet.Add(currentCycle.ExerciseValues[k].ExerciseId);
                        }
                    }
                    break;
                }
            }
        }

        return toRet;
    }

    /// <summary>
    /// Keeps the first ExerciseValue seen for each exercise id and drops later ones, even when
    /// their sets or reps differ. The returned items are the cycles' own objects.
    /// </summary>
    public List<ExerciseValue> GetUniqueCircuitValues(List<Circuit> circuits)
    {
        List<ExerciseValue> toRet = new List<ExerciseValue>();
        for(int i = 0; i < circuits.Count; i++)
        {
            for(int j = 0; j < _routineData.Cycles.Count; j++)
            {
                Cycle currentCycle = _routineData.Cycles[j];
                if(circuits[i].CycleId == currentCycle.UID)
                {
                    for(int k = 0; k < currentCycle.ExerciseValues.Count; k++)
                    {
                        var exists = false;
                        for(int l = 0; l < toRet.Count; l++)
                        {
                            if(toRet[l].ExerciseId == currentCycle.ExerciseValues[k].ExerciseId)
                            {
                                exists = true;
                                break;
                            }
                        }

                        if(!exists)
                        {
                            toRet.Add(currentCycle.ExerciseValues[k]);
                        }
                    }
                    break;
                }
            }
        }

        return toRet;
    }

    /// <summary>
    /// Resolves the unique ids to Exercise objects through GetExercises.
    /// </summary>
    public List<Exercise> GetUniqueCircuitExercises(List<string> circuits)
    {
        return GetExercises(GetUniqueCircuitExerciseIds(circuits));
    }

    /// <summary>
    /// Only CycleIds are passed on, so Repetitions and RestPeriod play no part.
    /// </summary>
    public List<Exercise> GetUniqueCircuitExercises(List<Circuit> scheduledCircuits)
    {
        var ids = new List<string>();
        for(int i = 0; i < scheduledCircuits.Count; i++)
        {
            ids.Add(scheduledCircuits[i].CycleId);
        }
        return GetUniqueCircuitExercises(ids);
    }

    /// <summary>
    /// Adds one copy per circuit of its cycle's values, keeping duplicates and ignoring
    /// Repetitions.
    /// </summary>
    public List<ExerciseValue> GetCircuitValues(List<Circuit> circuits)
    {
        List<ExerciseValue> toRet = new List<ExerciseValue>();
        for(int i = 0; i < circuits.Count; i++)
        {
            for(int j = 0; j < _routineData.Cycles.Count; j++)
            {
                Cycle currentCycle = _routineData.Cycles[j];
                if(circuits[i].CycleId == currentCycle.UID)
                {
                    toRet.AddRange(currentCycle.ExerciseValues);
                    break;
                }
            }
        }

        return toRet;
    }

    /// <summary>
    /// Repeats each cycle's values Repetitions times: a circuit with Repetitions 3 over a
    /// four-value cycle adds 12 entries, and 0 adds none. Repeated entries are the same objects, so
    /// changing one changes every copy.
    /// </summary>
    public List<ExerciseValue> GetEveryCircuitValue(List<Circuit> circuits)
    {
        List<ExerciseValue> toRet = new List<ExerciseValue>();
        for(int i = 0; i < circuits.Count; i++)
        {
            for(int j = 0; j < _routineData.Cycles.Count; j++)
            {
                Cycle currentCycle = _routineData.Cycles[j];
                if(circuits[i].CycleId == currentCycle.UID)
                {
                    for(int r = 0; r < circuits[i].Repetitions; r++)
                    {
                        toRet.AddRange(currentCycle.ExerciseValues);
                    }
                    break;
                }
            }
        }

        return toRet;
    }

    
}
