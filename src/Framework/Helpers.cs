/*
 * Static helpers that turn seconds, paces, meters, step counts and dates into display text, with
 * numbers and day or month names in en-US form. Distance and calorie figures read the current
 * user's unit setting and weight, and fall back to miles and 150 pounds when there is no current
 * user. DateTimeExtensions treats weeks as running Sunday to Saturday, and EnumUtility parses
 * names without regard to case.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Text, time, distance and calorie helpers for display, formatted in English.
/// </summary>
public static class Helper {
	static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");
	const double METERS_PER_MILE = 1609.344;

	public static bool CheckIfSpaces(string text) {
		return text.Trim().Length == 0;
	}

	public static string InsertValuesIntoString(string template, params object[] values) {
		int i = 0;
		// Each {x} takes the next value in order, and markers left over once the values run out
		// stay as written, so "{x} of {x}" with the single value 3 gives "3 of {x}".
		return Regex.Replace(template, @"\{x\}", m => i < values.Length ? Convert.ToString(values[i++], English) : m.Value);
	}

	public static string TruncateString(string text, int maxChars) {
		// Null text, or text no longer than maxChars, comes back unchanged. Otherwise three of the
		// allowed characters go to "...", so "Workout" with 5 gives "Wo...". At 3 or fewer the
		// text is cut with no dots.
		if (text == null || text.Length <= maxChars) return text;
		return maxChars > 3 ? text.Substring(0, maxChars - 3) + "..." : text.Substring(0, maxChars);
	}

	// again: two-digit minutes, and hours once past an hour (a running clock); otherwise plain m:ss.
	public static string ConvertTimeToMinuteString(double seconds, bool again) {
		// Fractions of a second are dropped and negative times count as 0.
		int total = (int)Math.Max(0, Math.Floor(seconds));
		// 3725 seconds gives "1:02:05" when again is set, and "62:05" when it is not.
		int hours = total / 3600, minutes = again ? total % 3600 / 60 : total / 60, secs = total % 60;
		if (!again) return minutes + ":" + secs.ToString("00");
		return (hours > 0 ? hours + ":" : "") + minutes.ToString("00") + ":" + secs.ToString("00");
	}

	public static string ConvertPaceToString(double minutesPerUnit) {
		if (double.IsNaN(minutesPerUnit) || double.IsInfinity(minutesPerUnit) || minutesPerUnit < 0) minutesPerUnit = 0;
		// NaN, infinite and negative paces show as "0:00". The pace is rounded to whole seconds
		// before it is split, so 7.5 gives 450 seconds and "7:30".
		int total = (int)Math.Round(minutesPerUnit * 60);
		return total / 60 + ":" + (total % 60).ToString("00");
	}

	public static double GenerateDisplayDistance(double meters) {
		return GenerateDisplayDistance(meters, LanlevexFitUser.CurrentUser != null && LanlevexFitUser.CurrentUser.UseMeters);
	}

	public static double GenerateDisplayDistance(double meters, bool kilometers) {
		// Rounded to two decimals, so 5000 meters gives 5 km or 3.11 mi.
		return Math.Round(meters / (kilometers ? 1000 : METERS_PER_MILE), 2);
	}

	public static string GenerateDisplayDistanceString(double meters) {
		bool km = LanlevexFitUser.CurrentUser != null && LanlevexFitUser.CurrentUser.UseMeters;
		return GenerateDisplayDistance(meters, km).ToString(English) + (km ? " km" : " mi");
	}

	static double WeightInPounds() {
		double weight = LanlevexFitUser.CurrentUser != null ? LanlevexFitUser.CurrentUser.Weight : 0;
		// A weight of zero or below counts as 150.
		return weight > 0 ? weight : 150;
	}

	// Running burns about 0.75 kcal per pound per mile, walking about 0.57, at 2000 steps a mile.
	public static double CaloriesBurnedRunning(double meters) {
		// At 150 pounds, one mile (1609.344 meters) gives 112.5.
		return 0.75 * WeightInPounds() * meters / METERS_PER_MILE;
	}

	public static double CaloriesBurnedForSteps(int steps) {
		// At 150 pounds, 2000 steps give 85.5.
		return 0.57 * WeightInPounds() * steps / 2000;
	}

	public static string ColorFormattedString(string clarifier, string value, bool clarifierFirst) {
		string colored = "<color=#3FA9F5>" + value + "</color>";
		return clarifierFirst ? clarifier + colored : colored + clarifier;
	}

	public static string GetDayOfWeek(int day) {
		// With -1 it names today; any other number counts days on from Calendar.WeekStart.
		return (day == -1 ? DateTime.Now : Calendar.WeekStart.AddDays(day)).ToString("ddd", English);
	}

	public static string GetCurrentDay(int day) {
		return (day == -1 ? DateTime.Now.Day : day).ToString();
	}

	public static string GetCurrentMonth() {
		return DateTime.Now.ToString("MMMM", English);
	}

	public static string GetCurrentYear() {
		return DateTime.Now.Year.ToString();
	}

	public static string GetCurrentTime() {
		return DateTime.Now.ToString("HH:mm:ss", English);
	}
}

/// <summary>
/// Week, month and day helpers on DateTime.
/// </summary>
public static class DateTimeExtensions {
	public static DateTime StartOfWeek(this DateTime date) {
		// DayOfWeek counts Sunday as 0, so this lands on Sunday at midnight.
		return date.Date.AddDays(-(int)date.DayOfWeek);
	}

	public static DateTime EndOfWeek(this DateTime date) {
		return date.StartOfWeek().AddDays(6);
	}

	public static DateTime StartOfMonth(this DateTime date) {
		return new DateTime(date.Year, date.Month, 1);
	}

	public static DateTime EndOfMonth(this DateTime date) {
		// The day before the first of the next month, which handles months of 28 to 31 days.
		return date.StartOfMonth().AddMonths(1).AddDays(-1);
	}

	public static string MonthDayString(this DateTime date) {
		return date.Month + "/" + date.Day;
	}

	public static string YYYYMMDDString(this DateTime date) {
		return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	public static bool EqualityBasedOnDay(this DateTime date, DateTime other) {
		return date.Date == other.Date;
	}
}

/// <summary>
/// Parses enum names, ignoring case; an empty string gives the default value.
/// </summary>
public static class EnumUtility {
	public static T ParseEnum<T>(string value) {
		// Spaces around the name are trimmed, and a name with no matching member makes Enum.Parse
		// throw.
		return string.IsNullOrEmpty(value) ? default(T) : (T)Enum.Parse(typeof(T), value.Trim(), true);
	}
}
