/*
 * Keeps a string-keyed dictionary in PlayerPrefs as one JSON string under a save key. The keyed
 * constructor loads and parses that string, the other methods edit the dictionary in memory, and
 * Save writes it back and flushes PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class SaveData
{
    private Dictionary<string, object> data;
    private string SAVE_KEY;

    public SaveData()
    {
        data = new Dictionary<string, object>();
        SAVE_KEY = string.Empty;
    }

    public SaveData(string save_key)
    {
        SAVE_KEY = save_key;
        var saved = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
        if (saved == string.Empty)
        {
            data = new Dictionary<string, object>();
        }
        else
        {
            data = Json.Deserialize(saved) as Dictionary<string, object>;
        }
    }

    /// <summary>
    /// AddData leaves an existing key's value unchanged. The indexer's setter ignores keys that
    /// aren't there yet, so new keys must go in through AddData.
    /// </summary>
    public void AddData(string key, object value)
    {
        if(!data.ContainsKey(key))
        {
            data.Add(key, value);
        }
    }

    public void RemoveData(string key)
    {
        if(data.ContainsKey(key))
        {
            data.Remove(key);
        }
    } 

    public bool Contains(string key)
    {
        return data.ContainsKey(key);
    }

    public object this[string key]
    {
        set {if (data.ContainsKey(key))
        {
            data[key] = value;
        }
        }
        get { return (data.ContainsKey(key)) ? data[key] : null; }
    }

    public void Save()
    {
        PlayerPrefs.SetString(SAVE_KEY, Json.Serialize(data));
        PlayerPrefs.Save();
    }
}
