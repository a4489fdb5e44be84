using UnityEngine;
using UnityEngine.UIElements;

// The menu shown when the game starts with no launch option; it holds the settings panel.
public class MainMenu : MonoBehaviour
{
    public readonly VisualElement root = new();
    public SettingsPanel settingsPanel;

    public void Setup()
    {
        settingsPanel = new SettingsPanel();
        root.Add(settingsPanel);
    }

    public void SetMenuState(bool open)
    {
        root.EnableInClassList("visible", open);
        settingsPanel.EnableInClassList("visible", open);
    }

    public void doUpdate()
    {
    }
}
