/*
 * Holds one sample of a run's path: seconds since the activity start, coordinates, altitude, a
 * type string and a distance delta. FitnessActivity builds its path from these, clones them when
 * it is copied and serializes each one with GenerateJson when posting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class FitnessActivityPathPoint {
	public static string TIMESTAMP = "timestamp";
	public static string LATITUDE = "latitude";
	public static string LONGITUDE = "longitude";
	public static string ALTITUDE = "altitude";
	public static string TYPE = "type";

	[SerializeField]
	private double timestamp;
	[SerializeField]
	private double latitude;
	[SerializeField]
	private double longitude;
	[SerializeField]
	private double altitude;

	[SerializeField]
	private double _distanceDelta;

	[SerializeField]
	private string type;

	public FitnessActivityPathPoint() {}
	/// <summary>
	/// Missing keys leave zeros, the distance delta is read from the activity's total_distance key,
	/// and a non-string type value throws InvalidCastException.
	/// </summary>
	public FitnessActivityPathPoint(Dictionary<string, object> dict) {
		if(dict.ContainsKey(TIMESTAMP)) {
			timestamp = System.Convert.ToDouble(dict[TIMESTAMP]);
		}
		if(dict.ContainsKey(LATITUDE)) {
			latitude = System.Convert.ToDouble(dict[LATITUDE]);
		}
		if(dict.ContainsKey(LONGITUDE)) {
			longitude = System.Convert.ToDouble(dict[LONGITUDE]);
		}
		if(dict.ContainsKey(ALTITUDE)) {
			altitude = System.Convert.ToDouble(dict[ALTITUDE]);
		}
		if(dict.ContainsKey(TYPE)) {
			type = (string)dict[TYPE];
		}
		if(dict.ContainsKey(FitnessActivity.TOTAL_DISTANCE)) {
			_distanceDelta = System.Convert.ToDouble(dict[FitnessActivity.TOTAL_DISTANCE]);
		}
	} 

	public FitnessActivityPathPoint(FitnessActivityPathPoint other) {
		timestamp = other.timestamp;
		latitude = other.latitude;
		longitude = other.longitude;
		altitude = other.altitude;
		type = other.type;
		_distanceDelta = other._distanceDelta;
	}

	/// <summary>
	/// The distance delta is left out, so it does not survive a round trip through this JSON.
	/// </summary>
	public Dictionary<string, object> GenerateJson() {
		Dictionary<string, object> pointDict = new Dictionary<string, object>();
		
		pointDict.Add(TIMESTAMP, timestamp);
		pointDict.Add(ALTITUDE, altitude);
		pointDict.Add(LONGITUDE, longitude);
		pointDict.Add(LATITUDE, latitude);
		pointDict.Add(TYPE, type);
		
		return pointDict;
	}

	//Getters/Setters
	public string Type {
		get { return type; }
		set { type = value; }
	}

	/// <summary>
	/// FitnessActivity adds this many seconds to its start time to date the point.
	/// </summary>
	public double Timestamp {
		get { return timestamp; }
		set { timestamp = value; }
	}

	public double DistanceDelta {
		get { return _distanceDelta; }
		set { _distanceDelta = value; }
	}
}
