using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DG.Tweening;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;


/**  This component manages the lifecycle of the game.
 *  It is created by the PiperMain object, which is the first-in, last-out bootstrapping object for the game.
 *
 *  It owns a reference to the World object which holds the static data of the level. It owns the network manager,
 *  which is responsible for handling the player input and sending it to the appropriate World object, and sending the
 *  resulting output back to the rendering layer on all clients.
 *
 *  Most game behaviour should belong inside fixed update calls, for networking and consistent determinism reasons.
 *  By convention, bits of game logic behaviour that run in FixedUpdate are denoted with "Logic" in the name. A method
 *  should not have the "Logic" suffix if it only syncs rendering data and causes no changes in state.
 *
 *  Everything you need to start the game or handle the lifecycle of the game should be here. Things that can
 *  belong to PiperMain should be there if possible. That said, PiperGame's job is not to handle most input processing.
 */
public class PiperGame : MonoBehaviour
{
    // The static data of the level. Always exists during gameplay.
    public World world;

    // The sync component, which synchronises the physical world with the rendering/UI/cutscene layers.
    // Only ever sends data from the physics world to the rendering world, and not the other way around.
    public SystemSync syncer;

    // Whether we're in the main menu
    public bool mainMenuMode;

    // The network manager, which handles all the player input and sends it to the appropriate World object
    public NetworkManager networkManager;

    // The input action manager, which handles global user input.
    public InputActionManager inputActionManager;

    // The active replay recorder, if a replay recording is underway.
    public ReplayRecorder replayRecorder;

    // The camera pan cutscene player.
    public CameraPanCutscene cameraPanCutscene;

    // Root game object for components like systems which need to be on a game object but should never be a child of any other components. Not rendered. Live list holds actively simulated objects, free list holds suspended/inactive objects.
    [HideInInspector] public GameObject freeListObject, liveListObject;

    // Special player object, which handles rendering the player, holding the render camera, we sync the runtime player component with this object.
    [HideInInspector] public FirstPersonController playerObject;

    // Primary mouse click mode selector
    [HideInInspector] public InteractionModeSelector interactionModeSelector;

    // UI and overlay renderers
    [HideInInspector] public GameHud hud;

    [HideInInspector] public ScreenEffectsController screenEffects;

    [NonSerialized] public DebugMenu debugMenu;
    [NonSerialized] public MainMenu mainMenu;
    [NonSerialized] public EscapeMenu escapeMenu;

    [HideInInspector] public MusicManager musicManager;
    [HideInInspector] public SoundEffectManager soundEffectManager;

    // Override the player id if the value is non-null, e.g. for playing back replays.
    private NetUid? overridePlayerId;

    // The ID of the current player
    public NetUid playerId => overridePlayerId ?? PiperMain.p.settings.playerId;

    /// <summary>
    /// Steam name first, then the settings name, then "Player N" from this id's slot; an id not in
    /// the list gives index -1, so "Player 0".
    /// </summary>
    public string playerName =>
        !string.IsNullOrEmpty(PiperMain.p.steamPlayerName)
            ? PiperMain.p.steamPlayerName
            : (!string.IsNullOrEmpty(PiperMain.p.settings.playerName)
                ? PiperMain.p.settings.playerName
                : "Player " + (world != null ? world.data.players.indexOf(playerId) + 1 : 1));

    // Only auto-save on these whitelisted scenes, to avoid destructive autosave in e.g. the cutscene editor.
    private bool autoSaveOnThisScene = true;
    private long lastAutosaveTimeMs;
    private Stopwatch autosaveStopwatch = new Stopwatch();
    private int autosaveSlot;

    // The selected cutscene to play, see also cameraPanCutscene
    private int cutsceneIndexToUse = -1;

    // Start recording a replay. Note that this is the game-side recording (all user input as seen by the world), not a raw video recording.
    public void startRecordingReplay()
    {
        // Clients cannot record, and nor can replay playback, because only a world that receives
        // all input can capture it.
        SUtil.ReleaseAssert(!(networkManager is Client));
        SUtil.ReleaseAssert(!(PiperMain.p.gameState == GameState.PlayReplay));
        replayRecorder = new ReplayRecorder(PiperMain.p.game.world);
    }

    // Stop recording a replay and discard the recording.
    public void stopRecordingReplay()
    {
        replayRecorder = null;
    }

    // Serialise the current world for writing to a save file, including current replay recording if any.
    private byte[] serializeWorldForDisk()
    {
        var wd = world.save();
        if (replayRecorder != null) return replayRecorder.appendTo(wd, world.data.currentTick);
        return wd;
    }

    // Whether there is a replay recording underway.
    public bool isRecordingReplay()
    {
        return replayRecorder != null;
    }

    // Initialise all the game singletons etc.
    public void init()
    {
        Debug.Log("PiperGame::init");
        // Only one game may exist at a time; doDestroy clears this slot.
        SUtil.ReleaseAssert(PiperMain.p.game == null);
        PiperMain.p.game = this;
        // Reset static stateful stores that should apply to just the new session that's about to be initialised.
        SnapPointStore.ResetForNewGame();
        mainMenuMode = PiperMain.p.gameState == GameState.MainMenu;

        if (PiperMain.p.gameState == GameState.PlayReplay)
        {
            // Replays are watched as the spectator, so no seat in the world is taken by the
            // viewer.
            overridePlayerId = Constants.spectatorGuid;
        }

        Debug.Log($"player name: {playerName}, player id: {playerId}");
        freeListObject = new GameObject();
        freeListObject.name = "FreeList";
        liveListObject = new GameObject();
        liveListObject.name = "LiveList";
        musicManager = new MusicManager();
        soundEffectManager = new SoundEffectManager();
        world = new World();
        inputActionManager = new InputActionManager();
        networkManager = new SingleplayerNetworkManager();
        syncer = new SystemSync(world);
        syncer.movePropsFromSceneToSystem(world);
        PropLogic.recalculateMaxDoorAccessLevels(world);
        LevelStatsLogger.LogStats(world, "after scene bake");

        if (!mainMenuMode)
        {
            autosaveStopwatch.Start();
        }

        // Only these two scene names allow autosaving.
        autoSaveOnThisScene = SceneManager.GetActiveScene().name == "PlayScene" ||
                              SceneManager.GetActiveScene().name == "LoadingScene";

        if (SteamManagerStatic.initialized && !mainMenuMode)
        {
            SteamFriends.SetRichPresence("steam_display", "#Status");
            SteamFriends.SetRichPresence("status", "Waking up");
            _lastRichPresenceStatus = "Waking up";
        }

        cameraPanCutscene = new CameraPanCutscene();
    }

    // Set up singletons that require there to be a Unity Scene loaded to function.
    void Start()
    {
        playerObject = FindFirstObjectByType<FirstPersonController>();
        SUtil.ReleaseAssert(playerObject != null);
        playerObject.Setup();

        interactionModeSelector = FindFirstObjectByType<InteractionModeSelector>();
        SUtil.ReleaseAssert(interactionModeSelector != null);
        if (!mainMenuMode) interactionModeSelector.setupUi();

        hud = FindFirstObjectByType<GameHud>();
        SUtil.ReleaseAssert(hud != null);
        hud.Setup(mainMenuMode);

        screenEffects = FindFirstObjectByType<ScreenEffectsController>();
        SUtil.ReleaseAssert(screenEffects != null);
        if (!mainMenuMode) screenEffects.Setup();

        debugMenu = FindFirstObjectByType<DebugMenu>();
        SUtil.ReleaseAssert(debugMenu != null);
        debugMenu.Setup();

        mainMenu = FindFirstObjectByType<MainMenu>();
        SUtil.ReleaseAssert(mainMenu != null);
        mainMenu.Setup();

        escapeMenu = FindFirstObjectByType<EscapeMenu>();
        SUtil.ReleaseAssert(escapeMenu != null);
        escapeMenu.Setup();

        if (mainMenuMode)
        {
            mainMenu.SetMenuState(true);
        }

        if (PiperMain.p.gameState == GameState.Join && PiperMain.p.serverAddress != "")
        {
            ConnectToAddressDeferred(PiperMain.p.serverAddress);
        }
        else if (PiperMain.p.gameState == GameState.LocalLoad)
        {
            LoadGameDeferred();
        }
        else if (PiperMain.p.gameState == GameState.PlayReplay)
        {
            loadReplayQueued = true;
        }

        if (PiperMain.p.cutsceneIndexOnLoad > -1)
        {
            cutsceneIndexToUse = PiperMain.p.cutsceneIndexOnLoad;
        }
    }

    // Set by SaveGameDeferred and handled in FixedUpdate; the callback is invoked once the save completes.
    private bool saveGameQueued;
    private Action saveCompletedCallback;

    private bool loadGameQueued;
    private bool loadReplayQueued;
    private bool hostGameQueued;
    private bool goSingleplayerQueued;
    private string connectGameAddressQueued;
    private bool snapPointsLoaded;

    // Last Steam rich presence status string we pushed. Used to avoid redundant SetRichPresence calls.
    private string _lastRichPresenceStatus = null;

    // Fixed update countdown between attempts to push a new rich presence value, set back to 300 after each attempt.
    private int _richPresenceUpdateCountdown = 0;

    private void UpdateRichPresenceStatus()
    {
        string status;
        if (mainMenuMode)
        {
            status = "In menus";
        }
        else if (PropLogic.getAvailableSubstrates(world) > 0)
        {
            status = "Substrate ready";
        }
        else if (PropLogic.IsSubstrateHalted(world))
        {
            status = "Substrate HALTED";
        }
        else
        {
            status = Utils.FormatSubstrateRichPresenceStatus(PropLogic.GetSecondsUntilNextSubstrate(world));
        }

        // Only sends to Steam when the text changed, avoiding a call every interval.
        if (status == _lastRichPresenceStatus) return;
        _lastRichPresenceStatus = status;
        SteamFriends.SetRichPresence("steam_display", "#Status");
        SteamFriends.SetRichPresence("status", status);
    }

    /// <summary>
    /// Returns FALSE if we are in a multiplayer session, but have not yet finished downloading and initialising the World object on the client.
    /// </summary>
    public bool isNetworkReady()
    {
        // A join that has not yet switched to a Client counts as not ready, covering the ticks
        // before the queued connect runs.
        if (!(networkManager is Client) && PiperMain.p.gameState == GameState.Join && PiperMain.p.serverAddress != "")
            return false;
        if (networkManager is Client client && !client.hasLoadedWorld()) return false;
        return true;
    }

    private bool destroyed;

    // Run destroy logic. Protected against being run twice.
    public void doDestroy()
    {
        // A second call returns early, so OnDestroy after an explicit doDestroy does nothing.
        if (destroyed) return;
        SUtil.ReleaseAssert(!destroyed);

        // Shut down the network manager
        networkManager?.Dispose();
        replayRecorder = null;

        if (SteamManagerStatic.initialized)
        {
            SteamFriends.SetRichPresence("steam_display", null);
            SteamFriends.SetRichPresence("status", null);
        }

        // Close out the current session activity segment
        PiperMain.p.sessionActivity?.CloseSegment();
        // Cleared last so teardown steps above can still reach the game through PiperMain.
        PiperMain.p.game = null;
        destroyed = true;
    }

    private void OnDestroy()
    {
        doDestroy();
    }

    private void Update()
    {
        InputFixed.accumulateUpdate();
        // Do camera pan using FPS frame rate to maintain smoothness
        cameraPanCutscene.update();
    }

    private void FixedUpdate()
    {
        // Queued operations run here rather than in the caller so they happen at a tick boundary,
        // in a fixed order: save, load, snap points, replay, host, singleplayer, connect.
        if (saveGameQueued)
        {
            SaveGame(saveFileSuffix);
            // The suffix and callback are consumed and cleared before the callback runs so a callback
            // that queues another save keeps its own suffix and callback.
            saveGameQueued = false;
            saveFileSuffix = "";
            Action completed = saveCompletedCallback;
            saveCompletedCallback = null;
            completed?.Invoke();
        }

        if (loadGameQueued)
        {
            LoadGame();
            loadGameQueued = false;
        }

        // Waits until any queued load has run, so snap points load against the loaded world;
        // replays never load them.
        if (!mainMenuMode && !snapPointsLoaded && !loadGameQueued && PiperMain.p.gameState != GameState.PlayReplay)
        {
            // Load snap points once, after any queued load has been handled.
            SnapPointStore.Load();
            snapPointsLoaded = true;
        }

        if (loadReplayQueued)
        {
            LoadReplay();
            loadReplayQueued = false;
        }

        if (hostGameQueued)
        {
            StartHosting();
            hostGameQueued = false;
        }

        if (goSingleplayerQueued)
        {
            GoSingleplayer();
            goSingleplayerQueued = false;
        }

        if (!string.IsNullOrEmpty(connectGameAddressQueued))
        {
            ConnectToAddress(connectGameAddressQueued);
            connectGameAddressQueued = null;
        }

        if (SteamManagerStatic.initialized)
        {
            // Process all steamworks callbacks from in the game
            SteamAPI.RunCallbacks();
        }

        NetworkingBackend.gns.runCallbacks();

        // Before net system, handle queued cutscenes to ensure it plays as close as possible to the time that the replayrecorder expects it
        if (cutsceneIndexToUse != -1)
        {
            cameraPanCutscene.requestStart(cutsceneIndexToUse);
            cutsceneIndexToUse = -1;
        }

        cameraPanCutscene.fixedUpdate();

        // Process the network system
        networkManager.update(world, inputActionManager);

        if (SteamManagerStatic.initialized)
        {
            // Steam is polled only every 300 fixed updates; at 60 ticks per second that is every 5
            // seconds.
            if (--_richPresenceUpdateCountdown <= 0)
            {
                _richPresenceUpdateCountdown = 300;
                UpdateRichPresenceStatus();
            }
        }

        // Update the menus, then sync state to the rendering/UI/cutscene components.
        if (!mainMenuMode) debugMenu.doUpdate();
        if (!mainMenuMode) escapeMenu.doUpdate();
        if (mainMenuMode) mainMenu.doUpdate();
        // Runs after the network update so rendering reflects this tick's simulation.
        syncer.sync();

        // Handle all the top-level game logic
        if (!mainMenuMode) playerObject.updateRaycast();
        if (!mainMenuMode) interactionModeSelector.doUpdate();
        if (!mainMenuMode)
            PiperMain.p.sessionActivity.Tick(interactionModeSelector.CurrentMode,
                playerObject.transform.position);
        if (!mainMenuMode) hud.doUpdate();
        if (!mainMenuMode) screenEffects.doUpdate();
        musicManager.doUpdate();
        soundEffectManager.doUpdate();

        // Mark input state as ready for next FixedUpdate cycle
        InputFixed.update();

        // Auto-save every 3 minutes, but only on the game scenes (avoid destructive saves in e.g. the cutscene editor).
        if (autoSaveOnThisScene && PiperMain.p.gameState != GameState.PlayReplay && !cameraPanCutscene.isPlaying &&
            !world.data.goalData.endSequenceStarted &&
            autosaveStopwatch.ElapsedMilliseconds - lastAutosaveTimeMs > 3 * 60 * 1000)
        {
            // Autosaves rotate through five files, autosave0.bin to autosave4.bin, so the oldest
            // is overwritten first and a bad autosave can be rolled back past.
            var savePath = Path.Join(Constants.saveGameFolder, $"autosave{autosaveSlot}.bin");
            Debug.Log($"Autosaving to {savePath}");
            Directory.CreateDirectory(Constants.saveGameFolder);
            world.data.pipeMetres = Mathf.FloorToInt(LevelStatsLogger.CalculatePipeMetres(world));
            File.WriteAllBytes(savePath, serializeWorldForDisk());
            PiperMain.p.sessionActivity.WriteSave(Path.GetFileName(savePath));
            SnapPointStore.Save();
            // Measured from the stopwatch rather than wall time, so the 3 minute interval only
            // counts time since init in a non-menu session.
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
            // Advances the slot only after a successful write; for example slot 4 wraps to (4 + 1)
            // % 5 = 0.
            autosaveSlot = (autosaveSlot + 1) % 5;
        }
    }

    public void ConnectToAddressDeferred(string addr)
    {
        // Joining and hosting are ignored during replay playback so the replay input is not
        // replaced.
        if (PiperMain.p.gameState == GameState.PlayReplay) return;
        connectGameAddressQueued = addr;
    }

    private void ConnectToAddress(string addr)
    {
        PiperMain.p.settings.lastServerAddress = addr;
        PiperMain.p.settings.save();
        // The client receives a fresh world from the server, so the syncer must rebuild from it
        // and any local recording is discarded.
        world.resetSyncerOnNextLoad = true;
        stopRecordingReplay();
        networkManager.Dispose();
        networkManager = new Client(addr);
    }

    public void GoSingleplayerDeferred()
    {
        goSingleplayerQueued = true;
    }

    private void GoSingleplayer()
    {
        networkManager.Dispose();
        networkManager = new SingleplayerNetworkManager();
    }

    public void StartHostingDeferred()
    {
        if (PiperMain.p.gameState == GameState.PlayReplay) return;
        hostGameQueued = true;
    }

    private void StartHosting()
    {
        networkManager.Dispose();
        networkManager = new Server();
    }

    public void LoadGameDeferred()
    {
        loadGameQueued = true;
    }

    private void LoadGame()
    {
        string saveGamePath = null;

        // Use the override file if set, otherwise the most recently written file
        try
        {
            if (PiperMain.p.saveFileOverride != null)
            {
                if (Path.IsPathFullyQualified(PiperMain.p.saveFileOverride))
                    saveGamePath = PiperMain.p.saveFileOverride;
                else
                    saveGamePath = Path.Join(Constants.saveGameFolder, PiperMain.p.saveFileOverride);
            }
            else
            {
                // Picks the newest file of any kind in the folder, autosaves included; an empty or
                // missing folder throws and is caught below, leaving no path.
                saveGamePath = new DirectoryInfo(Constants.saveGameFolder).GetFiles()
                    .OrderByDescending(info => info.LastWriteTime).First().FullName;
            }
        }
        catch (Exception)
        {
            // Ignore.
        }

        // Cleared whether or not the load succeeds, so an override applies to one load only.
        PiperMain.p.saveFileOverride = null;

        // Read and cleared up front so the flag cannot leak into a later load.
        bool migrate = PiperMain.p.migrateOnLoad;
        PiperMain.p.migrateOnLoad = false;

        if (saveGamePath != null)
        {
            Debug.Log($"Loading save file {saveGamePath}");
            PiperMain.p.sessionActivity.WriteLoad(Path.GetFileName(saveGamePath));
            var saveData = File.ReadAllBytes(saveGamePath);
            world.resetSyncerOnNextLoad = true;
            world.load(saveData, migrate);
            // A migrated save drops its replay, since the recorded input was captured against the
            // old format.
            replayRecorder = !migrate && ReplayData.tryRead(saveData, out var replayData) ? new ReplayRecorder(replayData) : null;
            // Remove duplicate props left over from older saves.
            SystemSync.removeDuplicateProps(world);
            // Re-establish state derived from the loaded serialized fields.
            IAfterWorldLoad.RunAll(world);

            if (migrate)
            {
                // Writes next to the source with a __migrated suffix, e.g. level.bin becomes
                // level__migrated.bin, leaving the original untouched.
                string migratedPath = Path.Combine(Path.GetDirectoryName(saveGamePath),
                    Path.GetFileNameWithoutExtension(saveGamePath) + "__migrated" + Path.GetExtension(saveGamePath));
                // Saves without replay data, matching the recorder cleared above.
                File.WriteAllBytes(migratedPath, world.save());
                Debug.Log($"SaveMigration: wrote migrated save to {migratedPath}");
            }
            world.data.dirty = true;
            LevelStatsLogger.LogStats(world, "on load");

            // Move player to their saved location
            bool playerFound = false;
            // Scans all 32 player slots for this player's saved position.
            for (int i = 0; i < PlayerList.capacity; i++)
            {
                var playerData = world.data.players.get(i);
                if (playerData.id == playerId)
                {
                    playerObject.setPosition(playerData.position, playerData.rotation);
                    playerFound = true;
                    break;
                }
            }

            // Move player to first player position we can find instead
            if (!playerFound)
            {
                // Falls back to slot 0 only if it holds a real player; an empty slot leaves the
                // player where the scene put them.
                var playerData = world.data.players.get(0);
                if (playerData.id != NetUid.Empty)
                {
                    playerObject.setPosition(playerData.position, playerData.rotation);
                }
            }

            // Restarts the autosave interval so a fresh load is not immediately overwritten by an
            // autosave.
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
            // Ticks are divided by 60 to give seconds, so the fixed step is assumed to be 60 per
            // second.
            Debug.Log($"Current playtime on save: {Utils.formatSecondsAsTime(world.data.currentTick / 60)}");
        }
        else
        {
            Debug.Log("Cannot load save file, no saves available");
        }

        // Always reset cutscene to zero upon load if it was not already used
        PiperMain.p.cutsceneIndexOnLoad = -1;
    }

    // Load a saved game that contains replay data, and play it back instead
    private void LoadReplay()
    {
        var replayPath = PiperMain.p.replayToUse;
        PiperMain.p.replayToUse = null;

        ReplayData replayData = null;
        if (replayPath != null)
        {
            if (File.Exists(replayPath))
            {
                ReplayData.tryRead(File.ReadAllBytes(replayPath), out replayData);
            }
        }

        // Play replay from file if it holds replay data
        if (replayData != null)
        {
            Debug.Log($"Loading replay from save file {replayPath}");
            world.resetSyncerOnNextLoad = true;
            (networkManager as SingleplayerNetworkManager).startPlayingReplay(replayData);
            // Remove duplicate props left over from older saves.
            SystemSync.removeDuplicateProps(world);
            // Re-establish state derived from the loaded serialized fields.
            IAfterWorldLoad.RunAll(world);
            world.data.dirty = true;
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
            Debug.Log($"Current playtime on save: {Utils.formatSecondsAsTime(world.data.currentTick / 60)}");
        }
        else
        {
            Debug.Log("Cannot load replay, save file missing or has no replay data");
        }
    }

    private string saveFileSuffix = "";

    public void SaveGameDeferred(Action onCompleted = null, string fileSuffix = "")
    {
        saveGameQueued = true;
        saveCompletedCallback = onCompleted;
        saveFileSuffix = fileSuffix;
    }

    private void SaveGame(string fileSuffix)
    {
        Directory.CreateDirectory(Constants.saveGameFolder);
        // Starts at 1, so the first save in an empty folder is save0001.bin.
        int savenum = 1;
        // avoid overwriting savegames by incrementing number
        foreach (var existing in Directory.GetFiles(Constants.saveGameFolder, "save????*.bin"))
        {
            var nm = Path.GetFileNameWithoutExtension(existing);
            // Only names whose characters 4 to 7 parse as a number count; for "save0007_foo" n is
            // 7 and the next save becomes save0008, even with a suffix.
            if (nm.Length >= 8 && int.TryParse(nm.Substring(4, 4), out int n) && n >= savenum) savenum = n + 1;
        }

        // D4 pads to four digits; past 9999 the name grows longer but still parses, since only
        // four digits are read back.
        var savePath = Path.Join(Constants.saveGameFolder, $"save{savenum:D4}{fileSuffix}.bin");

        Debug.Log($"Saving to {savePath}");
        world.data.pipeMetres = Mathf.FloorToInt(LevelStatsLogger.CalculatePipeMetres(world));
        File.WriteAllBytes(savePath, serializeWorldForDisk());
        PiperMain.p.sessionActivity.WriteSave(Path.GetFileName(savePath));
        SnapPointStore.Save();
    }


    /// <summary>
    /// Get the number of connected clients, only makes sense to call this if the server is running.
    /// </summary>
    public int ConnectedClientCount()
    {
        return (networkManager as Server)?.connectedClientCount ?? 0;
    }

    public int ActivePlayerCount()
    {
        var activeCount = 0;
        for (int i = 0; i < PlayerList.capacity; i++)
        {
            var playerData = world.data.players.get(i);
            // Empty slots and the spectator are not counted as active players.
            if (playerData.id.Equals(NetUid.Empty)) continue;
            if (playerData.id.Equals(Constants.spectatorGuid)) continue;
            ++activeCount;
        }

        return activeCount;
    }

    public bool IsSinglePlayer()
    {
        return networkManager is SingleplayerNetworkManager;
    }

    public bool IsHostingMP()
    {
        return networkManager is Server;
    }

    public bool IsClientInMP()
    {
        return networkManager is Client;
    }
}
