using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LifecycleTests
{
    private static string SaveFolder => Path.Combine(Application.persistentDataPath, "saves");

    [Fact]
    public void StartsInMenuOrNewGameAndTearsDownOnce()
    {
        var folder = Play.NewFolder();
        // With no arguments the game opens in main menu mode, with the menu root marked visible.
        Play.Start(folder);
        Assert.Contains("PiperGame::init", Play.log.ToString());
        Assert.True(Play.game.mainMenuMode);
        Assert.True(Play.game.mainMenu.root.ClassListContains("visible"));

        Play.Start(folder, "-new");
        var game = Play.game;
        long tick = game.world.data.currentTick;
        // Ten frames must add exactly ten ticks, so each frame runs one world tick in this
        // session.
        Play.Frames(10);
        Assert.Equal(tick + 10, game.world.data.currentTick);
        Assert.Equal(3, game.world.data.props.Count);
        Assert.Equal(2, game.world.data.maxDoorAccessLevel);

        // DestroyAll must clear PiperMain.p.game, and the second teardown through doDestroy must
        // not close the segment again, which Assert.Single checks.
        Engine.DestroyAll();
        Assert.Null(PiperMain.p.game);
        game.doDestroy();
        var activity = File.ReadAllLines(Path.Combine(folder, "session_activity.log"));
        Assert.Single(activity, line => line.Contains("segment closed: Build 11 ticks"));
    }

    [Fact]
    public void SavesNumberedFilesAndLoadsNewestNamedOrFullPath()
    {
        var folder = Play.NewFolder();
        Play.Start(folder, "-new");
        // The button's save is expected to be written within the frame that follows, as
        // save0001.bin.
        Play.Button(Play.game.escapeMenu.root, "Save").Click();
        Play.Frames(1);
        Play.game.playerObject.transform.position = new Vector3(3, 0, 4);
        Play.Frames(1);
        // File times are coarse: the second save must be seen as the newer.
        System.Threading.Thread.Sleep(50);
        int callbacks = 0;
        // A suffix goes after the next number, giving save0002_b.bin, and the callback must run
        // exactly once.
        Play.game.SaveGameDeferred(() => callbacks++, "_b");
        Play.Frames(2);
        // GetFiles does not descend, so the snap point file in its subfolder stays out of this
        // list.
        Assert.Equal(new[] { "save0001.bin", "save0002_b.bin" },
            Directory.GetFiles(SaveFolder).Select(Path.GetFileName).Order());
        Assert.Equal(1, callbacks);
        Assert.Equal(12, Play.game.world.data.pipeMetres);
        Assert.True(File.Exists(Path.Combine(SaveFolder, "snappoints", "snappoints.json")));
        Assert.Contains("save save0002_b.bin", File.ReadAllText(Path.Combine(folder, "session_activity.log")));

        // -load alone takes the newest save, a bare file name is found in the save folder and a
        // full path is used as given.
        Play.Start(folder, "-load");
        Assert.Equal(new Vector3(3, 0, 4), Play.game.playerObject.transform.position);
        Play.Start(folder, "-load", "save0001.bin");
        Assert.Equal(default, Play.game.playerObject.transform.position);
        Play.Start(folder, "-load", Path.Combine(SaveFolder, "save0002_b.bin"));
        Assert.Equal(new Vector3(3, 0, 4), Play.game.playerObject.transform.position);
    }

    [Fact]
    public void LoadFallsBackToFirstSlotAndGoesOnWithoutSaves()
    {
        var folder = Play.NewFolder();
        // With no saves the load logs a message and the game goes on ticking.
        Play.Start(folder, "-load");
        Assert.Contains("Cannot load save file, no saves available", Play.log.ToString());
        long tick = Play.game.world.data.currentTick;
        Play.Frames(3);
        Assert.Equal(tick + 3, Play.game.world.data.currentTick);

        // A save made by another player puts this one at that player's place.
        Play.game.playerObject.transform.position = new Vector3(7, 1, 7);
        Play.Frames(1);
        Play.game.SaveGameDeferred();
        Play.Frames(1);
        File.Delete(Path.Combine(folder, "settings.json"));
        Play.Start(folder, "-load");
        Assert.Equal(new Vector3(7, 1, 7), Play.game.playerObject.transform.position);
    }

    [Fact]
    public void LoadDropsDuplicatePropsAndDerivesDoorLevelAndMigrates()
    {
        var folder = Play.NewFolder();
        Play.Start(folder, "-new");
        var props = Play.game.world.data.props;
        // A with expression copies the record: the first copy changes only the access level of
        // props[1], and the second turns a copy of props[0] into a door at level 9.
        props.Add(props[1] with { accessLevel = 5 });
        props.Add(props[0] with { accessLevel = 9, kind = PropKind.Door });
        Play.game.startRecordingReplay();
        Play.game.SaveGameDeferred(null, "_dup");
        Play.Frames(1);

        Play.Start(folder, "-load", "save0001_dup.bin", "-migrate");
        var data = Play.game.world.data;
        // Five props were saved and four come back, so one is dropped on load, and the level of 9
        // shows the door copy is kept.
        Assert.Equal(4, data.props.Count);
        Assert.Equal(9, data.maxDoorAccessLevel);
        // Loading ends any replay recording, and the migrated copy written beside the save carries
        // no replay.
        Assert.False(Play.game.isRecordingReplay());
        var migrated = File.ReadAllBytes(Path.Combine(SaveFolder, "save0001_dup__migrated.bin"));
        Assert.False(ReplayData.tryRead(migrated, out _));
    }

    [Fact]
    public void AutosavesRotateThroughFiveSlots()
    {
        var folder = Play.NewFolder();
        Play.Start(folder, "-new");
        var fields = typeof(PiperGame).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
        var lastAutosave = fields.First(f => f.Name == "lastAutosaveTimeMs");
        for (int i = 0; i < 6; i++)
        {
            // Sets the private last-autosave time to -180001 ms, more than three minutes before
            // zero, so each of the six frames is due an autosave.
            lastAutosave.SetValue(Play.game, -3 * 60 * 1000L - 1);
            Play.Frames(1);
        }

        // Six autosaves fill only five files, so the sixth reuses a slot, while the log still
        // records all six.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => $"autosave{i}.bin"),
            Directory.GetFiles(SaveFolder).Select(Path.GetFileName).Order());
        Assert.Equal(6, File.ReadAllLines(Path.Combine(folder, "session_activity.log")).Count(l => l.Contains("save autosave")));
    }
}
