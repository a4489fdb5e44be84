/*
 * Tick is called with a mode and position to accumulate a segment; CloseSegment writes the totals
 * as one line and starts a fresh segment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// The play log under persistentDataPath: per segment, the ticks spent in each interaction mode
// and the distance moved; a line per save and load.
public class SessionActivity
{
    private readonly string path = Path.Combine(Application.persistentDataPath, "session_activity.log");
    private readonly Dictionary<InteractionMode, int> ticksPerMode = new();
    private float distance;
    private Vector3? lastPosition;

    public void Tick(InteractionMode mode, Vector3 position)
    {
        ticksPerMode[mode] = ticksPerMode.GetValueOrDefault(mode) + 1;
        // Straight-line steps: positions (0,0,0) then (3,4,0) add 5 m; a segment's first tick only
        // sets the start.
        if (lastPosition != null) distance += Vector3.Distance(lastPosition.Value, position);
        lastPosition = position;
    }

    public void WriteSave(string name) => Write($"save {name}");

    public void WriteLoad(string name) => Write($"load {name}");

    public void CloseSegment()
    {
        Write($"segment closed: {string.Join(", ", ticksPerMode.Select(mode => $"{mode.Key} {mode.Value} ticks"))}; moved {distance:F1} m");
        ticksPerMode.Clear();
        distance = 0;
        // Cleared so the next segment's first position adds no jump from this one.
        lastPosition = null;
    }

    private void Write(string line)
    {
        Debug.Log($"Session activity: {line}");
        // AppendAllText creates the file but not its folder.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.AppendAllText(path, $"{DateTime.Now:s} {line}\n");
    }
}
