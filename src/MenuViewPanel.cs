using UnityEngine.UIElements;

// The base of the menus' panels.
public class MenuViewPanel : VisualElement
{
    public MenuViewPanel()
    {
        AddToClassList("menu-view-panel");
    }
}
