using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

// The player's settings, written as JSON under persistentDataPath whenever one changes.
public class Settings
{
    public float masterVolume = 1f;
    public float musicVolume = 0.7f;
    public bool vsyncEnabled = true;
    public bool limitFramerate;
    public int targetFramerate = 60;
    public float ambientBrightness = 0.35f;
    public string hudSkin = "";
    public HudFontSize hudFontSize = HudFontSize.Normal;
    public HudAspect hudAspect = HudAspect.Wide;
    public float fieldOfView = 70f;
    public bool crouchToggleMode;
    public float moveSpeed = 10f;
    public float mouseSensitivity = 2f;

    // Only the binds that differ from PiperInput's defaults.
    public Dictionary<string, PiperInputBind> keyboardControls = new();

    public NetUid playerId = NetUid.New();
    public string playerName = "";
    public string lastServerAddress = "";
    public int serverPort = Constants.gamePort;

    private static string path => Path.Combine(Application.persistentDataPath, "settings.json");

    public void save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
    }

    // New settings are saved at once, so the new player id is kept.
    public static Settings load()
    {
        if (File.Exists(path)) return JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path));
        var settings = new Settings();
        settings.save();
        return settings;
    }
}
