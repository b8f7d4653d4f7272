/*
 * Keeps a single persistent step reader that starts the native step binding on first Awake and
 * stops it on quit. GetDailySteps copies the assigned HealthItem's value into a pending count, and
 * the next Update compares it with the last total and raises dailySteps with the new total.
 */
using UnityEngine;
using System;
using MiniJSON;

public class AndroidStepManager : MonoBehaviour
{
	public static event Action<int> dailySteps;
	private static AndroidStepManager _instance;

	private int _totalSteps = 0;
	private int _currentSteps = 0;

	public HealthItem _dailySteps;

	private bool _initialized = false;

	void Awake()
	{
		// A second copy, for example one loaded with a later scene, destroys itself, so the
		// binding is started once.
		if (_instance == null)
		{
			//First run, set the instance
			_instance = this;
			AndroidStepBinding.Init();
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void OnApplicationQuit()
	{
		AndroidStepBinding.CleanUp();
	}

	/// <summary>
	/// Steps arrive as the day's running total; a total above the last one is reported, e.g.
	/// 1200 after 1150 reports 1200.
	/// </summary>
	void Update()
	{
		// Zero means no reading is pending, so a reading of 0 steps is never reported.
		if (_currentSteps > 0)
		{
			int newSteps = 0;
			if (_currentSteps > _totalSteps)
			{
				newSteps = _currentSteps - _totalSteps;
			}
			// The total is stored even when the reading dropped, so after a reset to 300 the next
			// report needs more than 300.
			_totalSteps = _currentSteps;


			if (newSteps > 0 && dailySteps != null)
			{
				dailySteps(_totalSteps);
			}

			_currentSteps = 0;
		}
	}

	private void ProcessStepData(string steps)
	{
		// Parsed as a double and then truncated, so "1200.7" becomes 1200.
		_currentSteps = (int)System.Convert.ToDouble(steps);
	}


	public static void SetStepItem(HealthItem stepItem)
	{
		if (_instance != null)
		{
			_instance._dailySteps = stepItem;
		}
	}

	public static void GetDailySteps()
	{
		if (_instance != null)
		{
			// Reads from _dailySteps, which comes from SetStepItem or the inspector.
			_instance.ProcessStepData(_instance._dailySteps.Value.ToString());
		}
	}
}
