/*
 * Holds a named cycle as an ordered list of exercise values, identified by a UID string. A new
 * cycle gets a fresh GUID. A copy keeps the same UID and builds new ExerciseValue objects, so
 * editing the copy's entries leaves the source untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;


public class Cycle
{
    /// <summary>
    /// XML serialization writes Name as the attribute "name" and not as a child element.
    /// </summary>
    [XmlAttribute("name")]
    public string Name;

    public string UID;
    public List<ExerciseValue> ExerciseValues;

    public Cycle()
    {
        Name = string.Empty;
        UID = Guid.NewGuid().ToString();
        ExerciseValues = new List<ExerciseValue>();
    }

    public Cycle(Cycle other)
    {
        Name = other.Name;
        UID = other.UID;
        ExerciseValues = new List<ExerciseValue>();

        for (int i=0; i<other.ExerciseValues.Count; i++)
        {
            // The ExerciseValue copy constructor drops Weight and Notes, so copied entries have
            // those as zero or null.
            ExerciseValues.Add( new ExerciseValue( other.ExerciseValues[i]) );
        }
    }

    /// <summary>
    /// Only the upper bound is checked. An index past the end returns null, while a negative index
    /// reaches the list and throws ArgumentOutOfRangeException.
    /// </summary>
    public ExerciseValue GetValue( int index )
    {
        if (index < ExerciseValues.Count)
        {
            return ExerciseValues[index];
        }
        return null;
    }


    /// <summary>
    /// An index past the end is ignored without adding the value, so this cannot grow the list.
    /// </summary>
    public void SetValue( ExerciseValue value, int index)
    {
        if (index < ExerciseValues.Count)
        {
            ExerciseValues[index] = value;
        }
    }

    public void RemoveValue( int index )
    {
        if (index < ExerciseValues.Count)
        {
            ExerciseValues.RemoveAt(index);
        }
    }
}
