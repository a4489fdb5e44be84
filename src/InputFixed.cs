using System;
using System.Collections.Generic;
using UnityEngine;

// Gathers the presses and scroll of every rendered frame since the last tick, so FixedUpdate sees
// each press exactly once.
public static class InputFixed
{
    private static readonly KeyCode[] allKeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
    private static readonly HashSet<KeyCode> keysDown = new();
    public static Vector2 mouseScrollDelta;

    public static void accumulateUpdate()
    {
        foreach (var key in allKeyCodes)
            if (Input.GetKeyDown(key)) keysDown.Add(key);
        mouseScrollDelta += Input.mouseScrollDelta;
    }

    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

    // Mouse buttons are the key codes from Mouse0 on.
    public static bool GetMouseButtonDown(int button) => keysDown.Contains(KeyCode.Mouse0 + button);

    // Called at the end of each tick.
    public static void update()
    {
        keysDown.Clear();
        mouseScrollDelta = default;
    }
}
