/// <summary>
/// Categories and states shared across the game, plus a string-pair callback type.
/// </summary>
public enum HealthUnit { NONE, STEPS, CALORIES }

public enum Login { NONE, FACEBOOK, GOOGLE_PLUS, DEVELOPER }

public delegate void PreviewDelegate(string uid, string price);

public enum ScheduledItemStatus { SCHEDULED, COMPLETED, ABANDONED }
