// The host's part, what Unity does for the game: makes the scene's objects, then the PiperMain
// object, runs frames at 60 per second, passes terminal key presses to the input stand-in, and on
// Ctrl+C destroys the objects so their OnDestroy runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    // The scene: one of each component PiperGame looks for, and a few props.
    public static void MakeScene()
    {
        SceneManager.LoadScene("PlayScene");
        new GameObject { name = "Player" }.AddComponent<FirstPersonController>();
        new GameObject { name = "InteractionModeSelector" }.AddComponent<InteractionModeSelector>();
        new GameObject { name = "Hud" }.AddComponent<GameHud>();
        new GameObject { name = "ScreenEffects" }.AddComponent<ScreenEffectsController>();
        new GameObject { name = "DebugMenu" }.AddComponent<DebugMenu>();
        new GameObject { name = "MainMenu" }.AddComponent<MainMenu>();
        new GameObject { name = "EscapeMenu" }.AddComponent<EscapeMenu>();
        MakeProp(PropKind.Pipe, new Vector3(0, 0, 5), new Vector3(12, 0, 5), 0);
        MakeProp(PropKind.Door, new Vector3(-4, 0, 8), default, 2);
        MakeProp(PropKind.Substrate, new Vector3(4, 0, -6), default, 0);
    }

    public static void MakeProp(PropKind kind, Vector3 position, Vector3 end, int accessLevel)
    {
        var obj = new GameObject { name = kind.ToString() };
        obj.transform.position = position;
        var prop = obj.AddComponent<Prop>();
        prop.kind = kind;
        prop.end = end;
        prop.accessLevel = accessLevel;
    }

    public static void Start(string[] args)
    {
        PiperMain.commandLine = args;
        MakeScene();
        new GameObject { name = "PiperMain" }.AddComponent<PiperMain>();
    }

    public static void Main(string[] args)
    {
        bool running = true;
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            running = false;
        };
        Start(args);

        // A terminal sends presses and no releases: a key is held until 30 frames after its last
        // press, which the terminal's key repeat renews.
        var held = new Dictionary<KeyCode, int>();
        var clock = Stopwatch.StartNew();
        var last = clock.Elapsed;
        while (running)
        {
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                var key = ToKeyCode(Console.ReadKey(true).Key);
                if (key == KeyCode.None) continue;
                Input.SetKey(key, true);
                held[key] = 30;
            }

            foreach (var key in held.Keys.ToArray())
            {
                if (--held[key] > 0) continue;
                Input.SetKey(key, false);
                held.Remove(key);
            }

            var now = clock.Elapsed;
            Engine.Frame((float)(now - last).TotalSeconds);
            last = now;
            var wait = TimeSpan.FromSeconds(1.0 / 60) - (clock.Elapsed - now);
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }

        Engine.DestroyAll();
    }

    private static KeyCode ToKeyCode(ConsoleKey key) => key switch
    {
        >= ConsoleKey.A and <= ConsoleKey.Z => KeyCode.A + (key - ConsoleKey.A),
        ConsoleKey.Spacebar => KeyCode.Space,
        ConsoleKey.Escape => KeyCode.Escape,
        _ => KeyCode.None,
    };
}
