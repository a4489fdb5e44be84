using UnityEngine;
using UnityEngine.UIElements;

// The in-game menu, opened and closed by Escape: a Save button and the settings panel.
public class EscapeMenu : MonoBehaviour
{
    public readonly VisualElement root = new();
    public SettingsPanel settingsPanel;

    public void Setup()
    {
        root.Add(new Button(() => PiperMain.p.game.SaveGameDeferred()) { text = "Save" });
        settingsPanel = new SettingsPanel();
        root.Add(settingsPanel);
    }

    public void doUpdate()
    {
        if (!PiperMain.p.input.GetEscapeDown()) return;
        bool open = !root.ClassListContains("visible");
        root.EnableInClassList("visible", open);
        settingsPanel.EnableInClassList("visible", open);
    }
}
