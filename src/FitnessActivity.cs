/*
 * Models one run as the fields exchanged with a fitness service, plus a list of path points. An
 * instance comes from one of four sources: a fresh default, a parsed JSON dictionary, a deep copy,
 * or a distance, time and day-offset triple. Most date queries go back to the formatted start_time
 * string, by splitting it or through DateTime.Parse. A separate _startDate is used for names,
 * short dates and the energy output. Three serializers write different key sets through MiniJSON.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

[Serializable]
public class FitnessActivity {
	public static string Accept = "application/vnd.com.runkeeper.FitnessActivitySummary+json";

	/// <summary>
	/// Key names shared by the dictionary constructor and the JSON builders;
	/// FitnessActivityPathPoint also reads TOTAL_DISTANCE for its per-point distance delta.
	/// </summary>
	public static string URI = "uri";
	public static string TYPE = "type";
	public static string START_TIME = "start_time";
	public static string TOTAL_DISTANCE = "total_distance";
	public static string DURATION = "duration";
	public static string PATH = "path";
	public static string NOTES = "notes";
	public static string SOURCE = "source";

	//Things we don't upload
	private string ENERGY_KEY = "energy";
	private string DISTANCE_KEY = "distance";
	private string START_DATE_KEY = "start";
	private string END_DATE_KEY = "end";

	/// <summary>
	/// A fresh GUID is set only by the default constructor and Reset, the copy constructor keeps
	/// it, and no JSON output includes it.
	/// </summary>
	[SerializeField]
	private string _uid;

	//Uploaded data
	[SerializeField]
	private string uri;
	[SerializeField]
	private string type;
	[SerializeField]
	private string start_time;
	[SerializeField]
	private string source;
	[SerializeField]
	private string notes;
	[SerializeField]
	private double total_distance;
	[SerializeField]
	private double duration;

	/// <summary>
	/// Set to DateTime.Now whenever a start time is generated, so with a day offset it still holds
	/// the current moment, not the offset day.
	/// </summary>
	[SerializeField]
	private DateTime _startDate;

	[SerializeField]
	private List<FitnessActivityPathPoint> path;

	[SerializeField]
	private static Dictionary<string, int> ui;

	public FitnessActivity() {
		_uid = System.Guid.NewGuid().ToString();

		path = new List<FitnessActivityPathPoint>();
		type = "Running";
		start_time = GenerateStartTime();
		notes = string.Empty;
	}

	public FitnessActivity(Dictionary<string, object> data) {
		path = new List<FitnessActivityPathPoint>();
		if(data.ContainsKey(URI)) {
			uri = (string)data[URI];
		}
		if(data.ContainsKey(TYPE)) {
			type = (string)data[TYPE];
		}
		
		if(data.ContainsKey(START_TIME)) {
			start_time = (string)data[START_TIME];
			// On a parse failure _startDate becomes DateTime.MinValue instead of throwing.
			DateTime.TryParse(start_time, out _startDate);
		}
		if(data.ContainsKey(TOTAL_DISTANCE)) {
			total_distance = System.Convert.ToDouble(data[TOTAL_DISTANCE]);
		}
		if(data.ContainsKey(DURATION)) {
			duration = System.Convert.ToDouble(data[DURATION]);
		}
		
		if(data.ContainsKey(SOURCE)) {
			source = (string)data[SOURCE];
		}
	}

	/// <summary>
	/// Each path point is cloned, so edits to one path do not reach the other.
	/// </summary>
	public FitnessActivity(FitnessActivity other) {
		uri = other.uri;
		type = other.type;
		start_time = other.start_time;
		source = other.source;
		notes = other.notes;
		total_distance = other.total_distance;
		duration = other.duration;
		_uid = other.UID;
		_startDate = other._startDate;

		path = new List<FitnessActivityPathPoint>();
		for(int i=0; i<other.path.Count; i++) {
			path.Add(new FitnessActivityPathPoint(other.path[i]));
		}
	}

	/// <summary>
	/// Builds a summary with no path, where day is a day offset from Calendar.WeekStart that is
	/// used only in the start time text.
	/// </summary>
	public FitnessActivity(double distance, double time, int day) {
		path = new List<FitnessActivityPathPoint>();
		total_distance = distance;
		duration = time;

		start_time = GenerateStartTime(day);
	}

	/// <summary>
	/// Produces the weekday, a comma, then day, month, year and time separated by spaces;
	/// GetStartDay depends on that single comma.
	/// </summary>
	private string GenerateStartTime(int day = -1) {
		_startDate = DateTime.Now;

		string time = string.Empty;

		time += Helper.GetDayOfWeek(day);
		time += ", ";
		// WeekStart on the 10th with day 2 gives 12, but the month and year below always come from
		// the current date.
		if(day != -1)
			day = (Calendar.WeekStart + new TimeSpan(day,0,0,0)).Day;
		time += Helper.GetCurrentDay(day);
		time += " ";
		time += Helper.GetCurrentMonth() + " ";
		time += Helper.GetCurrentYear();
		time += " ";
		time += Helper.GetCurrentTime();

		return time;
	}

	public void SetStartTime() {
		start_time = GenerateStartTime();
	}

	public string GetStartTimeDayAndMonth() {
		return _startDate.ToShortDateString();
	}

	/// <summary>
	/// Returns the text before the comma, or empty unless there is exactly one comma, so "Tue, 12
	/// ..." gives "Tue".
	/// </summary>
	public string GetStartDay() {
		string[] dayMonthYear = start_time.Split(',');

		if(dayMonthYear.Length == 2) {
			return dayMonthYear[0];
		} else {
			return string.Empty;
		}
	}

	public DateTime GetStartAsDateTime() {
		return DateTime.Parse(start_time);
	}

	/// <summary>
	/// Sunday is 0 and Saturday is 6, and any other text, including empty, gives -1.
	/// </summary>
	public int GetWeekIndex() {
		string day = GetStartDay();
		switch(day) {
		case "Mon":
			return 1;
		case "Tue":
			return 2;
		case "Wed":
			return 3;
		case "Thu":
			return 4;
		case "Fri":
			return 5;
		case "Sat":
			return 6;
		case "Sun":
			return 0;
		default:
			return -1;
		}
	}

	public float GetDurationInMinutes() {
		return ((float)duration/60f);
	}

	/// <summary>
	/// Point timestamps are seconds after the start. An index past the end gives MaxValue, while a
	/// negative index means the last point, or MinValue if the path is empty.
	/// </summary>
	public DateTime GetDateTimeForPathPoint(int pathIndex = -1) {
		if(pathIndex >= path.Count)
			return DateTime.MaxValue;

		if(pathIndex < 0) {
			if(path.Count > 0) {
				return GetStartAsDateTime().AddSeconds(path[path.Count-1].Timestamp);
			} else {
				return DateTime.MinValue;
			}
		} else {
			return GetStartAsDateTime().AddSeconds(path[pathIndex].Timestamp);
		}
	}

	/// <summary>
	/// Totals are not sent here; the save output carries them instead.
	/// </summary>
	public string GenerateJSONForPost() {
		Dictionary<string, object> dict = new Dictionary<string, object>();

		//type, start_time, notes, + path
		dict.Add(TYPE, type);
		dict.Add(START_TIME, start_time);
		List<System.Object> points = new System.Collections.Generic.List<System.Object>();
		for(int i=0; i<path.Count; i++) {
			points.Add(path[i].GenerateJson());
		}
		dict.Add(PATH, points);
		dict.Add(NOTES, notes);

		return MiniJSON.Json.Serialize(dict);
	}
	
	public string GenerateJSONForSave() {
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add(TOTAL_DISTANCE, total_distance);
		dict.Add(DURATION, duration);
		dict.Add(START_TIME, start_time);

		return MiniJSON.Json.Serialize(dict);
	}	

	/// <summary>
	/// Energy is the Helper calorie estimate from total distance. Dates use the default ToString,
	/// so their format follows the current culture.
	/// </summary>
	public string GenerateJSONForHealthKit() {
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add(ENERGY_KEY, GetCaloriesBurned());
		dict.Add(DISTANCE_KEY, total_distance);
		dict.Add(START_DATE_KEY, _startDate.ToString());
		// The end time is _startDate plus the last point's timestamp in seconds.
		if(path.Count > 0)
			dict.Add(END_DATE_KEY, _startDate.AddSeconds(path[path.Count-1].Timestamp).ToString());

		return MiniJSON.Json.Serialize(dict);
	}

	public string GetPaceString() {
		return Helper.ConvertPaceToString(System.Math.Round(Pace, 2));
	}

	public double GetDistanceInKilometers() {
		return total_distance/1000d;
	}

	public double GetCaloriesBurned() {
		return Helper.CaloriesBurnedRunning(Total_distance);
	}

	/// <summary>
	/// Type and uri survive. The path list is cleared in place, so any holder of Path sees it
	/// empty.
	/// </summary>
	public void Reset() {
		_uid = System.Guid.NewGuid().ToString();

		path.Clear();
		notes = string.Empty;
		start_time = GenerateStartTime();
		source = string.Empty;
		total_distance = 0;
		duration = 0;
	}

	public string GetName() {
		return "Run on " + _startDate.ToShortDateString();
	}

	public string GetDescription() {
		return "You ran " + Helper.GenerateDisplayDistance(total_distance, true) + "km in " + Helper.ConvertTimeToMinuteString(duration, true);
	}

	//Getter and Setter functions.
	public string UID {
		get { return _uid; }
	}

	public string Uri { 
		get { return uri; } 
		set { uri = value; }
	}
	
	public string Type { 
		get { return type; } 
		set { type = value; }
	}
	
	public string Start_time { 
		get { return start_time; } 
		set { start_time = value; }
	}
	
	public string Source { 
		get { return source; } 
		set { source = value; }
	}
	
	public string Notes { 
		get { return notes; } 
		set { notes = value; }
	}
	
	public double Total_distance { 
		get { return total_distance; } 
		set { total_distance = value; }
	}
	
	public double Duration { 
		get { return duration; } 
		set { duration = value; }
	}

	/// <summary>
	/// Gives minutes per kilometre from seconds and metres, so 3000 m in 900 s gives 900/3/60 = 5,
	/// and it returns 0 unless both values are positive.
	/// </summary>
	public double Pace {
		get { return (total_distance > 0 && duration > 0) ? (duration)/(total_distance/1000d)/60d : 0; }
	}

	/// <summary>
	/// The setter stores the caller's list itself, not a copy.
	/// </summary>
	public List<FitnessActivityPathPoint> Path { 
		get { return path; } 
		set { path = value; }
	}
}
