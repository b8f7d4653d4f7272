/// <summary>
/// A mutable run goal holding a goal type and a target value, both reset to NONE and 0 on
/// construction or by Reset.
/// </summary>
public class RunGoal 
{
    public enum Type
    {
        NONE,
        DISTANCE,
        PACE,
        TIME
    }

    public Type GoalType;
    /// <summary>
    /// RunGoalAlert fills this with the parsed input, labelled in miles for distance and minutes
    /// for time.
    /// </summary>
    public float Value;

    public RunGoal()
    {
        Reset();
    }

    public void Reset()
    {
        GoalType = Type.NONE;
        Value = 0;
    }
}
