using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

// The game's snap points, kept in a folder of their own in the save folder, since a load with no
// file named takes the newest file in the save folder itself.
public static class SnapPointStore
{
    private static readonly List<Vector3> points = new();

    private static string path => Path.Join(Constants.saveGameFolder, "snappoints", "snappoints.json");

    public static void ResetForNewGame() => points.Clear();

    public static void Load()
    {
        points.Clear();
        if (File.Exists(path)) points.AddRange(JsonConvert.DeserializeObject<List<Vector3>>(File.ReadAllText(path)));
    }

    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(points));
    }
}
