/*
 * Pans are picked by their index among the Cutscenes resources; fixedUpdate counts ticks and
 * clears the pan after seconds × 60 of them, and update places the player object along from→to by
 * that count.
 */
using UnityEngine;

// Plays a camera pan: its length is counted in ticks, and the camera moves each rendered frame.
public class CameraPanCutscene
{
    private CameraPan pan;
    private int ticks;

    public bool isPlaying => pan != null;

    public void requestStart(int index)
    {
        var pans = Resources.LoadAll<CameraPan>("Cutscenes");
        if (index < 0 || index >= pans.Length)
        {
            Debug.Log($"Unknown cutscene {index}, ignored");
            return;
        }

        pan = pans[index];
        ticks = 0;
        Debug.Log($"Playing cutscene {pan.name}");
    }

    public void fixedUpdate()
    {
        // A 2-second pan ends when ticks reaches 120.
        if (pan == null || ++ticks < pan.seconds * 60) return;
        Debug.Log($"Cutscene {pan.name} ended");
        pan = null;
    }

    public void update()
    {
        if (pan == null) return;
        PiperMain.p.game.playerObject.transform.position = Vector3.Lerp(pan.from, pan.to, ticks / (pan.seconds * 60));
    }
}
