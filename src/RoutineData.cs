/*
 * Holds the app's routines, cycles and exercises as three lists, which Save writes to a file with
 * XmlSerializer, and offers linear lookups over them. Routines and exercises are matched by GUID
 * and cycles by UID. Each lookup returns the first match, or null (or -1 for index lookups) when
 * nothing matches. GetRoutineWithId pairs a found routine with its list position in a RoutineInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System;

[XmlRoot("RoutineData")]
public class RoutineData
{
    /// <summary>
    /// These element names fix the XML layout, and cycles are written as Circuit items. Renaming
    /// any of them stops files saved with the current names from reading back into these lists.
    /// </summary>
    [XmlArray("Routines"), XmlArrayItem("Routine")]
    public List<Routine> Routines;

    [XmlArray("Cycles"), XmlArrayItem("Circuit")]
    public List<Cycle> Cycles;

    [XmlArray("Exercises"), XmlArrayItem("Exercise")]
    public List<Exercise> Exercises;

    public RoutineData()
    {
        Routines = new List<Routine>();
        Exercises = new List<Exercise>();
        Cycles = new List<Cycle>();
    }

    public bool Save(string path)
    {
        // FileMode.Create overwrites any existing file at path. An exception while opening or
        // serializing makes Save return false, and the log line runs only on success.
        var serializer = new XmlSerializer(typeof(RoutineData));
        try
        {
            using (var stream = new FileStream(path, FileMode.Create))
            {
                serializer.Serialize(stream, this);
                stream.Close();
            }
        }
        catch
        {
            return false;
        }
        Debug.Log("Done Saving");
        return true;
    }

    public Routine GetRoutine(string guid)
    {
        for(int i =0; i < Routines.Count; ++i)
        {
            if(Routines[i].GUID == guid)
            {
                return Routines[i];
            }
        }
        return null;
    }

    public int GetExerciseIndex(string exerciseId)
    {
        for (int i = 0; i < Exercises.Count; ++i)
        {
            if (Exercises[i].GUID == exerciseId)
            {
               return i;
            }
        }
        return -1;
    }

    public Exercise GetExercise(string id)
    {
        for(int i = 0; i < Exercises.Count; ++i)
        {
            if(Exercises[i].GUID == id)
            {
                return Exercises[i];
            }
        }
        return null;
    }

    public void AddExercise(Exercise exercise)
    {
        Exercises.Add(exercise);
    }

    public void RemoveExercise(string id)
    {
        for(int i = 0; i < Exercises.Count; ++i)
        {
            if(Exercises[i].GUID == id)
            {
                Exercises.RemoveAt(i);
            }
        }
    }

    public void AddRoutine(Routine routine)
    {
        Routines.Add(routine);
    }

    public RoutineInfo GetRoutineWithId(string guid)
    {
        for (int i = 0; i < Routines.Count; ++i)
        {
            if (Routines[i].GUID == guid)
            {
                // The index is the routine's position in Routines at call time, so it no longer
                // matches if the list is reordered or shrinks.
                return new RoutineInfo(i, Routines[i]);   
            }
        }
        return null;
    }

    public Cycle GetCircuit(string uid)
    {
        for(int i =0; i < Cycles.Count; ++i)
        {
            if(Cycles[i].UID == uid)
            {
                return Cycles[i];
            }
        }
        return null;
    }

    public int GetCircuitIndex(string uid)
    {
        for (int i = 0; i < Cycles.Count; ++i)
        {
            if (Cycles[i].UID == uid)
            {
                return i;
            }
        }
        return -1;
    }
}

/// <summary>
/// Pairs a routine with its index in RoutineData.Routines, as found by GetRoutineWithId.
/// </summary>
public class RoutineInfo
{
    public int Index;
    public Routine Routine;

    public RoutineInfo(int index, Routine routine)
    {
        Index = index;
        this.Routine = routine;
    }
}
