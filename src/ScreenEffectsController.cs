using UnityEngine;
using UnityEngine.UIElements;

// Screen overlays: the map (pipe vision) overlay, which its bind toggles.
public class ScreenEffectsController : MonoBehaviour
{
    public readonly VisualElement pipeVisionOverlay = new();

    public void Setup() => pipeVisionOverlay.AddToClassList("pipe-vision-overlay");

    public void doUpdate()
    {
        if (PiperMain.p.input.GetTogglePipeVisionDown())
            pipeVisionOverlay.EnableInClassList("visible", !pipeVisionOverlay.ClassListContains("visible"));
    }
}
