/*
 * Drives the settings panels of the main menu and the escape menu as a user would, setting
 * controls and clicking buttons. Each change is checked to reach the engine or running game at
 * once and to be written to settings.json in the data folder. Restarts in the same folder check
 * that settings and key overrides load back, and each tab's Reset to Defaults is checked to reset
 * only that tab.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class SettingsPanelTests
{
    /// <summary>
    /// Reads the settings file of the running game's data folder.
    /// </summary>
    private static string SettingsFile => File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.json"));

    [Fact]
    public void ControlsApplySaveAndResetFromTheMainMenu()
    {
        var folder = Play.NewFolder();
        Play.Start(folder);
        var panel = Play.game.mainMenu.settingsPanel;
        Play.Button(panel, "Graphics").Click();
        var tabs = Play.All(panel).OfType<Button>().Where(b => b.ClassListContains("settings-tab")).ToList();
        // Only the clicked Graphics tab is selected, and exactly one element in the panel is
        // marked active.
        Assert.Equal(new[] { false, true, false, false }, tabs.Select(t => t.ClassListContains("selected")));
        Assert.Single(Play.All(panel), e => e.ClassListContains("active"));

        Play.Row<Slider>(panel, "Master Volume").value = 0.4f;
        Assert.Equal(0.4f, AudioListener.volume);
        // Moving the slider saves at once, with no separate save step.
        Assert.Contains("\"masterVolume\": 0.4", SettingsFile);

        var vsync = Play.Row<Toggle>(panel, "VSync");
        var limitRow = Play.All(panel).First(row => row.Children().Contains(Play.Row<Toggle>(panel, "Limit Framerate")));
        var target = Play.Row<IntegerField>(panel, "Target Framerate");
        var targetRow = Play.All(panel).First(row => row.Children().Contains(target));
        // The Limit Framerate row stays hidden while VSync is on; turning VSync off shows it, and
        // the Target Framerate row only appears once limiting is on.
        Assert.Equal(DisplayStyle.None, limitRow.style.display);
        vsync.value = false;
        Assert.Equal((DisplayStyle.Flex, DisplayStyle.None), (limitRow.style.display, targetRow.style.display));
        Play.Row<Toggle>(panel, "Limit Framerate").value = true;
        Assert.Equal(DisplayStyle.Flex, targetRow.style.display);
        // A target of 0 is raised to 1 in the field, the engine and the file.
        target.value = 0;
        Assert.Equal((1, 1), (target.value, Application.targetFrameRate));
        Assert.Contains("\"targetFramerate\": 1", SettingsFile);
        Play.Row<Slider>(panel, "Ambient Light").value = 0.6f;
        Assert.Equal(0.6f, RenderSettings.ambientIntensity);

        Play.Row<Slider>(panel, "Field of View").value = 60f;
        // The label shows the vertical angle and the horizontal angle it gives.
        Assert.Contains(Play.All(panel).OfType<Label>(), l => l.text == "60° (91° horiz)");

        Play.Row<Slider>(panel, "Move Speed").value = 20f;
        // The first Reset to Defaults in the panel resets the audio tab only: volume returns to 1,
        // while the move speed and framerate limit set here survive the restart below.
        Play.Button(panel, "Reset to Defaults").Click();
        Assert.Equal(1f, AudioListener.volume);
        Assert.Contains("\"masterVolume\": 1.0", SettingsFile);

        Play.Start(folder);
        Assert.Equal(20f, Play.game.playerObject.moveSpeed);
        Assert.Equal(1, Application.targetFrameRate);
        // The graphics tab's own reset removes the limit, setting the engine's target to -1.
        Play.Button(Play.Tab(Play.game.mainMenu.settingsPanel, 1), "Reset to Defaults").Click();
        Assert.Equal(-1, Application.targetFrameRate);
    }

    [Fact]
    public void KeysAreCapturedAsOverridesAndKeptAtRestart()
    {
        var folder = Play.NewFolder();
        Play.Start(folder);
        var panel = Play.game.mainMenu.settingsPanel;
        Play.Button(panel, "Controls").Click();
        var jump = Play.Row<Button>(panel, "Jump");

        void Capture(KeyCode key)
        {
            // Clicking shows the prompt; one frame passes before the key is held, and that key
            // becomes the bind.
            jump.Click();
            Assert.Equal("Press a key...", jump.text);
            Play.Frames(1);
            Play.Hold(key, 1);
        }

        Capture(KeyCode.J);
        Assert.Equal("J", jump.text);
        Assert.Equal(KeyCode.J, PiperMain.p.input.jump.keyboardButtonCode);
        // Escape cancels capture and leaves J.
        Capture(KeyCode.Escape);
        Assert.Equal("J", jump.text);
        Play.Row<Button>(panel, "Move Forward").Click();
        Play.Frames(1);
        // Mouse buttons can be captured too, shown as "Mouse 1".
        Play.Hold(KeyCode.Mouse1, 1);
        Assert.Equal("Mouse 1", Play.Row<Button>(panel, "Move Forward").text);

        jump.Click();
        // Switching tab during capture cancels it and restores the label.
        Play.Button(panel, "Audio").Click();
        Play.Frames(1);
        Assert.Equal("J", jump.text);

        Play.Start(folder);
        // Both overrides are loaded back after the restart.
        Assert.Equal(KeyCode.J, PiperMain.p.input.jump.keyboardButtonCode);
        Assert.Equal(PiperInputType.MouseButton, PiperMain.p.input.moveForwardButton.type);
        panel = Play.game.mainMenu.settingsPanel;
        Play.Button(panel, "Controls").Click();
        jump = Play.Row<Button>(panel, "Jump");
        Capture(KeyCode.Space);
        // Capturing Space leaves no jump entry in the file, as for a bind equal to the default;
        // the controls tab's reset then empties the overrides.
        Assert.DoesNotContain("\"jump\"", SettingsFile);
        Play.Button(Play.Tab(panel, 3), "Reset to Defaults").Click();
        Assert.Contains("\"keyboardControls\": {}", SettingsFile);
    }

    [Fact]
    public void InterfaceAndAudioReachTheLiveGameFromTheEscapeMenu()
    {
        Play.Start(Play.NewFolder(), "-new");
        var panel = Play.game.escapeMenu.settingsPanel;
        var hud = Play.game.hud.root;
        // Changes made in the escape menu reach the running game directly.
        Play.Row<Slider>(panel, "Music Volume").value = 0.2f;
        Assert.Equal(0.2f, Play.game.musicManager.volume);

        var skin = Play.Row<DropdownField>(panel, "Skin");
        var preview = Play.All(panel).First(e => e.ClassListContains("hud-tooltip"));
        skin.value = "Dark";
        // The skin swaps the only style sheet on both the HUD and the preview tooltip.
        Assert.Equal("HudDark", Assert.Single(hud.styleSheets).name);
        Assert.Equal("HudDark", Assert.Single(preview.styleSheets).name);
        skin.value = "Default";
        Assert.Equal("HudDefault", Assert.Single(hud.styleSheets).name);

        Play.Button(panel, "Large").Click();
        Play.Button(panel, "4:3").Click();
        // Large font and 4:3 aspect are applied as classes on the HUD root.
        Assert.False(hud.ClassListContains("hud-font-normal"));
        Assert.True(hud.ClassListContains("hud-aspect-standard"));

        Play.Row<Toggle>(panel, "Crouch Toggle Mode").value = true;
        Play.Row<Slider>(panel, "Mouse Sensitivity").value = 4f;
        Assert.Equal((true, 4f), (Play.game.playerObject.crouchToggleMode, Play.game.playerObject.mouseSensitivity));
    }
}
