using System;

public static class SUtil
{
    // Unlike Debug.Assert this holds in release builds too.
    public static void ReleaseAssert(bool condition, string message = "")
    {
        if (!condition) throw new Exception("Release assert failed: " + message);
    }
}
