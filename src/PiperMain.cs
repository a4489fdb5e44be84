using System;
using System.Linq;
using Steamworks;
using UnityEngine;

/** The first-in, last-out bootstrapping object: loads the settings, the binds and Steam, reads the
 *  launch options, then creates the game.
 */
public class PiperMain : MonoBehaviour
{
    public static PiperMain p;

    // The launch options; a host may set them before PiperMain wakes.
    public static string[] commandLine = Environment.GetCommandLineArgs();

    public Settings settings;
    public PiperInput input;
    public PiperGame game;
    public GameState gameState = GameState.MainMenu;
    public string serverAddress = "";
    public int cutsceneIndexOnLoad = -1;
    public string steamPlayerName;
    public SessionActivity sessionActivity;
    public string saveFileOverride;
    public bool migrateOnLoad;
    public string replayToUse;

    private void Awake()
    {
        p = this;
        settings = Settings.load();
        input = new PiperInput();
        input.LoadBindings(settings.keyboardControls);
        AudioListener.volume = settings.masterVolume;
        ApplyDisplaySettings();
        var skin = Resources.LoadAll<UiSkin>("UiSkins").FirstOrDefault(k => k.name == UiSurface.Hud + settings.hudSkin);
        if (settings.hudSkin != "" && skin != null) UiSkins.SetSkin(UiSurface.Hud, skin);
        SteamManagerStatic.initialized = SteamAPI.Init();
        if (SteamManagerStatic.initialized) steamPlayerName = SteamFriends.GetPersonaName();
        sessionActivity = new SessionActivity();

        var args = commandLine.ToList();
        // The word after an option, unless it is the next option.
        string ValueOf(string option)
        {
            int i = args.IndexOf(option);
            return i >= 0 && i + 1 < args.Count && !args[i + 1].StartsWith("-") ? args[i + 1] : null;
        }

        if (args.Contains("-new")) gameState = GameState.NewGame;
        if (args.Contains("-load"))
        {
            gameState = GameState.LocalLoad;
            saveFileOverride = ValueOf("-load");
        }

        migrateOnLoad = args.Contains("-migrate");
        if (ValueOf("-join") is { } address)
        {
            gameState = GameState.Join;
            serverAddress = address;
        }

        if (ValueOf("-replay") is { } replay)
        {
            gameState = GameState.PlayReplay;
            replayToUse = replay;
        }

        if (ValueOf("-cutscene") is { } cutscene) cutsceneIndexOnLoad = int.Parse(cutscene);

        new GameObject { name = "PiperGame" }.AddComponent<PiperGame>().init();
        if (args.Contains("-host")) game.StartHostingDeferred();
    }

    public void ApplyDisplaySettings()
    {
        QualitySettings.vSyncCount = settings.vsyncEnabled ? 1 : 0;
        // The frame limit applies only with vsync off and limiting on; -1 is no limit.
        Application.targetFrameRate = !settings.vsyncEnabled && settings.limitFramerate ? settings.targetFramerate : -1;
        RenderSettings.ambientIntensity = settings.ambientBrightness;
    }
}
