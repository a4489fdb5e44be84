using UnityEngine;
using UnityEngine.UIElements;

// Shows the network role, the counts, readiness and the recording state, logging each change, with
// a button that starts and stops replay recording.
public class DebugMenu : MonoBehaviour
{
    public readonly VisualElement root = new();
    public readonly Label status = new();
    public Button recordButton;

    public void Setup()
    {
        recordButton = new Button(() =>
        {
            var game = PiperMain.p.game;
            if (game.isRecordingReplay()) game.stopRecordingReplay();
            else game.startRecordingReplay();
        });
        root.Add(status);
        root.Add(recordButton);
    }

    public void doUpdate()
    {
        var game = PiperMain.p.game;
        string role = game.IsSinglePlayer() ? "Singleplayer" : game.IsHostingMP() ? "Host" : "Client";
        string text = $"{role}: {game.ConnectedClientCount()} clients, {game.ActivePlayerCount()} players, " +
                      $"network ready {game.isNetworkReady()}, recording {game.isRecordingReplay()}";
        recordButton.text = game.isRecordingReplay() ? "Stop recording" : "Start recording";
        if (text == status.text) return;
        status.text = text;
        Debug.Log(text);
    }
}
