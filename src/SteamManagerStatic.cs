public static class SteamManagerStatic
{
    // Whether SteamAPI.Init succeeded at start.
    public static bool initialized;
}
