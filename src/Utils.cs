/// <summary>
/// Turns seconds into H:MM:SS text, so 3725 gives 1:02:05; hours are never padded.
/// </summary>
public static class Utils
{
    public static string formatSecondsAsTime(long seconds) =>
        $"{seconds / 3600}:{seconds / 60 % 60:D2}:{seconds % 60:D2}";

    public static string FormatSubstrateRichPresenceStatus(long secondsUntilNext) =>
        $"Next substrate in {formatSecondsAsTime(secondsUntilNext)}";
}
