/// <summary>
/// Wraps GoogleAnalytics.Client.SendEventHit under four fixed categories. TrackPlayGame sends the
/// game cost as the event value, the other methods send -1, and RegisterConnection sends an empty
/// label.
/// </summary>
public class GoogleAnalyticsUtility
{
	public static void TrackRoutine(string action, string label)
	{
		GoogleAnalytics.Client.SendEventHit("Routine", action, label, -1);
	}

	public static void TrackPlayGame(string name, int cost)
	{
		GoogleAnalytics.Client.SendEventHit("Game", "Played", name, cost);
	}

	public static void TrackExercise(string action, string label)
	{
		GoogleAnalytics.Client.SendEventHit("Exercise", action, label, -1);
	}

	public static void RegisterConnection(string action)
	{
		GoogleAnalytics.Client.SendEventHit("registration", action, string.Empty, -1);
	}
}
