/*
 * Records player positions into a save, replays them as a spectator one tick per frame, and goes
 * on recording when that save is loaded normally. Saves land in the data folder's saves directory
 * as save0001.bin, then save0002.bin. A save without replay data, and a missing file, are both
 * refused as a replay with the same log message.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReplayTests
{
    [Fact]
    public void RecordedMovementPlaysBackTickByTickAsSpectator()
    {
        var folder = Play.NewFolder();
        Play.Start(folder, "-new");
        Play.Frames(5);
        Play.game.debugMenu.recordButton.Click();
        var id = Play.game.playerId;
        long startTick = Play.game.world.data.currentTick;
        var recorded = new List<Vector3>();
        for (int i = 1; i <= 20; i++)
        {
            // Each position is set just before a frame, so each frame's tick carries one of the
            // twenty positions.
            Play.game.playerObject.transform.position = new Vector3(i, 0, 2 * i);
            recorded.Add(Play.game.playerObject.transform.position);
            Play.Frames(1);
        }

        Play.game.SaveGameDeferred();
        Play.Frames(1);
        var save = Path.Combine(folder, "saves", "save0001.bin");

        // Replay runs as the spectator; Start already runs one frame, so the first recorded
        // position is applied at startTick + 1.
        Play.Start(folder, "-replay", save);
        var world = Play.game.world;
        Assert.Equal(Constants.spectatorGuid, Play.game.playerId);
        int slot = world.data.players.indexOf(id);
        Assert.Equal(recorded[0], world.data.players.get(slot).position);
        Assert.Equal(startTick + 1, world.data.currentTick);
        foreach (var position in recorded.Skip(1))
        {
            Play.Frames(1);
            Assert.Equal(position, world.data.players.get(slot).position);
        }

        // Once the recorded ticks are used up the tick stops advancing, and the spectator is never
        // added to the world's players.
        long endTick = world.data.currentTick;
        Play.Frames(5);
        Assert.Equal(endTick, world.data.currentTick);
        Assert.Equal(1, Play.game.ActivePlayerCount());
        Assert.Equal(-1, world.data.players.indexOf(Constants.spectatorGuid));
        // Recording cannot start while a replay plays.
        Assert.Throws<System.Exception>(() => Play.game.startRecordingReplay());

        // Loading the save goes on recording into the next one.
        Play.Start(folder, "-load", save);
        Assert.True(Play.game.isRecordingReplay());
        Play.Frames(3);
        Play.game.SaveGameDeferred();
        Play.Frames(1);
        Assert.True(ReplayData.tryRead(File.ReadAllBytes(Path.Combine(folder, "saves", "save0002.bin")), out var replay));
        Assert.Equal(recorded.Count + 4, replay.ticks.Count);
    }

    [Fact]
    public void SaveWithoutReplayOrMissingFileIsRefused()
    {
        var folder = Play.NewFolder();
        Play.Start(folder, "-new");
        // Recording was never started, so this save holds no replay data.
        Play.game.SaveGameDeferred();
        Play.Frames(1);
        foreach (var file in new[] { Path.Combine(folder, "saves", "save0001.bin"), Path.Combine(folder, "none.bin") })
        {
            Play.Start(folder, "-replay", file);
            Assert.Contains("Cannot load replay, save file missing or has no replay data", Play.log.ToString());
        }
    }
}
