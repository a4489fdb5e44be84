using System;
using System.IO;
using UnityEngine;

public static class Constants
{
    public static string saveGameFolder => Path.Combine(Application.persistentDataPath, "saves");

    // The replay viewer's id, which never takes a player slot.
    public static readonly NetUid spectatorGuid = new() { guid = new Guid("00000000-0000-0000-0000-5bec7a70f001") };

    // The default of Settings.serverPort.
    public const int gamePort = 27015;
}
