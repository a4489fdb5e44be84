using UnityEngine.UIElements;

public static class TooltipPreview
{
    // A sample HUD tooltip, to show the HUD settings on.
    public static VisualElement Build()
    {
        var tooltip = new VisualElement();
        tooltip.AddToClassList("hud-tooltip");
        tooltip.Add(new Label("Pipe"));
        tooltip.Add(new Label("Carries substrate from machine to machine."));
        return tooltip;
    }
}
