/*
 * Keeps a single persistent instance that runs callbacks when the app resumes after being away for
 * at least a set number of minutes. Callbacks are grouped by minute threshold into combined
 * delegates. On resume, every group whose threshold is met runs, and then the reference time
 * resets. Registration needs Awake to have created the dictionary first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AppStateWatcher : MonoBehaviour {

    public static AppStateWatcher Instance = null;
    /// <summary>
    /// Time of the last pause or resume, first set in Awake.
    /// </summary>
    DateTime _lastDate;

    Dictionary<int, Action> _timeChangeDictionary;

    void Awake()
    {
        if (Instance == null) 
        {
            _timeChangeDictionary = new Dictionary<int, Action> ();

            Instance = this;
            DontDestroyOnLoad (gameObject);
            _lastDate = DateTime.Now;
        } 
        else 
        {
            // Any later copy is destroyed, so only the first instance persists across scenes.
            Destroy (gameObject);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause == false) 
        {
            DateTime currentTime = DateTime.Now;

            foreach (var item in _timeChangeDictionary) 
            {
                // For example, after 12 minutes away, the 5 and 10 minute groups run but a 15
                // minute group does not.
                if ((currentTime - _lastDate).TotalMinutes >= item.Key) 
                {
                    // Removing a group's last callback leaves its key with a null value.
                    if (item.Value != null) 
                    {
                        item.Value ();
                    }
                }
            }

            _lastDate = currentTime;
        }
        else
        {
            // The time away is measured from the moment the app is left.
            _lastDate = DateTime.Now;
        }
    }

    public void RegisterTimeChange(Action callback, int timeChange = 5)
    {
        if (!_timeChangeDictionary.ContainsKey (timeChange)) 
        {
            _timeChangeDictionary.Add (timeChange, null);
        }

        // Registering the same callback twice makes it run twice.
        _timeChangeDictionary [timeChange] += callback;
    }

    public void UnregisterTimeChange(Action callback, int timeChange = 5)
    {
        if (_timeChangeDictionary.ContainsKey (timeChange)) 
        {
            _timeChangeDictionary [timeChange] -= callback;
        }
    }
}
