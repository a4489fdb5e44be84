/*
 * Scrolling up or down moves one mode forward or back, wrapping at both ends, and relabels.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

// Picks what the primary action does; scrolling steps through the modes.
public class InteractionModeSelector : MonoBehaviour
{
    public InteractionMode CurrentMode;
    public readonly Label label = new();

    public void setupUi()
    {
        label.AddToClassList("interaction-mode");
        label.text = CurrentMode.ToString();
    }

    public void doUpdate()
    {
        float scroll = PiperMain.p.input.GetScroll();
        if (scroll == 0) return;
        int count = Enum.GetValues<InteractionMode>().Length;
        // Adding count − 1 steps back without a negative remainder: from Build, (0 + 2) % 3 gives
        // Remove.
        CurrentMode = (InteractionMode)(((int)CurrentMode + (scroll > 0 ? 1 : count - 1)) % count);
        label.text = CurrentMode.ToString();
    }
}
