using System;
using UnityEngine;
using UnityEngine.UIElements;

// The HUD root: the chosen skin's sheets with the font size and aspect classes, applied again
// whenever the settings panel changes them.
public class GameHud : MonoBehaviour
{
    public readonly VisualElement root = new();

    public void Setup(bool mainMenuMode)
    {
        root.AddToClassList("hud");
        root.style.display = mainMenuMode ? DisplayStyle.None : DisplayStyle.Flex;
        ApplySettings();
        UiSettings.changed += ApplySettings;
    }

    private void ApplySettings()
    {
        var settings = PiperMain.p.settings;
        root.styleSheets.Clear();
        root.styleSheets.AddRange((UiSkins.Chosen(UiSurface.Hud) ?? UiSkins.LoadDefault(UiSurface.Hud)).sheets);
        root.EnableInClassList("hud-font-normal", settings.hudFontSize == HudFontSize.Normal);
        foreach (var aspect in Enum.GetValues<HudAspect>())
            root.EnableInClassList($"hud-aspect-{aspect.ToString().ToLowerInvariant()}", aspect == settings.hudAspect);
    }

    public void doUpdate()
    {
    }

    private void OnDestroy() => UiSettings.changed -= ApplySettings;
}
