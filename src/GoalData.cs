/// <summary>
/// Holds only whether the goal's end sequence has started.
/// </summary>
public class GoalData
{
    public bool endSequenceStarted;
}
