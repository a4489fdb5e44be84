// Stand-in for Steamworks. No Steam client runs here: Init succeeds only when the environment
// variable STEAM_USER names the signed-in user, whose persona name it is; rich presence values are
// kept and logged.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init() => !string.IsNullOrEmpty(SteamFriends.GetPersonaName());

        public static void RunCallbacks()
        {
        }
    }

    public static class SteamFriends
    {
        public static readonly Dictionary<string, string> richPresence = new();

        public static string GetPersonaName() => Environment.GetEnvironmentVariable("STEAM_USER");

        public static bool SetRichPresence(string key, string value)
        {
            richPresence[key] = value;
            Console.WriteLine($"[Steam] rich presence {key} = {value ?? "(cleared)"}");
            return true;
        }
    }
}
