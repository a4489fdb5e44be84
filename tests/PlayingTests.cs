/*
 * Checks, through frames driven by Play, that tapped and held keys, mouse axes and scroll reach
 * the player, HUD and menus via the binds, that bind capture skips joystick buttons, that Steam
 * presence follows the world's substrate state, and that a cutscene holds back a due autosave
 * until it ends. Each test starts its own game in a new folder. Input set on the static Input
 * stays set until a test clears it, so keys pressed by hand are released again.
 */
using System;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlayingTests
{
    [Fact]
    public void InputReachesThePlayerHudAndMenusThroughTheBinds()
    {
        Play.Start(Play.NewFolder(), "-new");
        var game = Play.game;
        var player = game.playerObject;

        // A press and release between two ticks is seen once.
        Input.SetKey(KeyCode.M, true);
        Input.SetKey(KeyCode.M, false);
        // Three frames pass after the tap and the overlay is expected visible, so a press too
        // short to last over any frame still counts.
        Play.Frames(3);
        Assert.True(game.screenEffects.pipeVisionOverlay.ClassListContains("visible"));
        Play.Hold(KeyCode.Escape, 2);
        Play.Frames(1);
        Assert.True(game.escapeMenu.settingsPanel.ClassListContains("visible"));

        // Sixty frames of 1/60 s make one second, so ending at z = 10 means ten units of z per
        // second going forward.
        Play.Hold(KeyCode.W, 60);
        Assert.Equal(10f, player.transform.position.z, 3);
        Input.SetKey(KeyCode.D, true);
        // With D also down the player again ends exactly 10 units from (0, 0, 10), so diagonal
        // input moves no faster than straight input.
        Play.Hold(KeyCode.W, 60);
        Input.SetKey(KeyCode.D, false);
        Assert.Equal(10f, Vector3.Distance(player.transform.position, new Vector3(0, 0, 10)), 3);

        Input.SetAxis("Mouse X", 45f);
        Play.Frames(2);
        Assert.Equal(1f, player.lookDirection.x, 3);

        Input.mouseScrollDelta = new Vector2(0, -1);
        Play.Frames(2);
        Assert.Equal(InteractionMode.Remove, game.interactionModeSelector.CurrentMode);

        Input.SetKey(KeyCode.LeftControl, true);
        Play.Frames(1);
        Assert.True(player.crouching);
        Input.SetKey(KeyCode.LeftControl, false);
        // Switching to toggle mode with the key already released keeps the crouch, and only a
        // fresh press through Hold ends it.
        player.crouchToggleMode = true;
        Play.Frames(1);
        Assert.True(player.crouching);
        Play.Hold(KeyCode.LeftControl, 1);
        Assert.False(player.crouching);

        var input = PiperMain.p.input;
        // Jump bound to the scroll input makes GetJump throw rather than read it as a button.
        input.jump = input.scroll;
        Assert.Throws<Exception>(() => input.GetJump());
    }

    [Fact]
    public void CapturedBindsAreTheFirstKeyOrMouseButtonAndSkipJoysticks()
    {
        Play.Start(Play.NewFolder());
        var input = PiperMain.p.input;
        Input.SetKey(KeyCode.JoystickButton0, true);
        // A joystick button alone gives no bind.
        Assert.False(input.TryCaptureBind(out _));
        Input.SetKey(KeyCode.Mouse2, true);
        Assert.True(input.TryCaptureBind(out var bind));
        Assert.Equal((PiperInputType.MouseButton, 2), (bind.type, bind.mouseButtonIndex));
        Input.SetKey(KeyCode.Z, true);
        // Z is returned while Mouse2 is still held, so a keyboard key wins over a held mouse
        // button.
        Assert.True(input.TryCaptureBind(out bind));
        Assert.Equal(KeyCode.Z, bind.keyboardButtonCode);
        // Releases all three so none stays down in the static Input state.
        foreach (var key in new[] { KeyCode.JoystickButton0, KeyCode.Mouse2, KeyCode.Z }) Input.SetKey(key, false);
    }

    [Fact]
    public void SteamPresenceIsPushedOnChangeAndClearedAtTeardown()
    {
        var folder = Play.NewFolder();
        // The player name is taken from this variable while the game starts; the finally block
        // clears it even if Start throws, so the later restart falls back to "Player 1".
        Environment.SetEnvironmentVariable("STEAM_USER", "Alice");
        try
        {
            Play.Start(folder, "-new");
        }
        finally
        {
            Environment.SetEnvironmentVariable("STEAM_USER", null);
        }

        Assert.Equal("Alice", Play.game.playerName);
        Play.game.world.data.nextSubstrateTick = 3600;
        Play.Frames(300);
        Assert.Equal("Next substrate in 0:00:54", SteamFriends.richPresence["status"]);
        Play.game.world.data.availableSubstrates = 1;
        Play.Frames(600);
        Assert.Equal("Substrate ready", SteamFriends.richPresence["status"]);
        // Presence is pushed only when the status text changes: 600 frames with a substrate ready
        // log the new value once.
        Assert.Single(Play.log.ToString().Split('\n'), line => line.Contains("= Substrate ready"));
        Engine.DestroyAll();
        // Tearing the engine down clears the status key.
        Assert.Null(SteamFriends.richPresence["status"]);

        Play.Start(folder);
        Assert.Equal("Player 1", Play.game.playerName);
        // Without a Steam user the name follows the settings live, with no restart.
        PiperMain.p.settings.playerName = "Bob";
        Assert.Equal("Bob", Play.game.playerName);
    }

    [Fact]
    public void CutscenePansTheCameraWithoutAutosaving()
    {
        Play.Start(Play.NewFolder(), "-new", "-cutscene", "0");
        var game = Play.game;
        Assert.True(game.cameraPanCutscene.isPlaying);
        // Sets the private last-autosave time far in the past so an autosave is due at once; the
        // log then shows it is held back while the cutscene plays and runs right after.
        typeof(PiperGame).GetField("lastAutosaveTimeMs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, -200_000L);
        Play.Frames(120);
        // After two seconds the camera pan has lifted the player to between 12 and 13 in y.
        Assert.InRange(game.playerObject.transform.position.y, 12f, 13f);
        Assert.DoesNotContain("Autosaving", Play.log.ToString());
        Play.Frames(120);
        Assert.False(game.cameraPanCutscene.isPlaying);
        Assert.Contains("Autosaving", Play.log.ToString());

        // An unknown cutscene index is reported in the log.
        Play.Start(Play.NewFolder(), "-new", "-cutscene", "7");
        Play.Frames(1);
        Assert.Contains("Unknown cutscene 7", Play.log.ToString());
    }
}
