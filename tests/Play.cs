using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the example host does, in a fresh data folder, one frame at a time.
public static class Play
{
    public static StringWriter log;

    public static PiperGame game => PiperMain.p.game;

    public static string NewFolder() => Directory.CreateTempSubdirectory("piper").FullName;

    // Starts the game with these launch options; a folder given again keeps its settings and saves.
    public static void Start(string folder, params string[] args)
    {
        Engine.DestroyAll();
        Console.SetOut(log = new StringWriter());
        Application.persistentDataPath = folder;
        Host.Start(args);
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(1f / 60);
    }

    // Holds the key over these frames, then lets it go.
    public static void Hold(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Frames(frames);
        Input.SetKey(key, false);
    }

    public static IEnumerable<VisualElement> All(VisualElement root) => root.Children().SelectMany(All).Prepend(root);

    public static Button Button(VisualElement root, string text) => All(root).OfType<Button>().First(b => b.text == text);

    // The settings panel's content of tab i (audio, graphics, interface, controls).
    public static VisualElement Tab(VisualElement panel, int i) => All(panel).Where(e => e.ClassListContains("settings-content")).ElementAt(i);

    // The control of type T in the row labelled so.
    public static T Row<T>(VisualElement root, string label) where T : VisualElement => All(root)
        .First(row => row.Children().OfType<Label>().Any(l => l.text == label && l is not UnityEngine.UIElements.Button))
        .Children().OfType<T>().First();
}
