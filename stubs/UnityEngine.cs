// Stand-in for the Unity engine's core types: only the members the game calls. Settings the game
// writes (vsync, frame limit, ambient light) are kept here for the host and nothing renders them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>().FirstOrDefault();

        /// <summary>
        /// Only live components are found here, never GameObjects, which Unity's search also
        /// returns.
        /// </summary>
        public static T[] FindObjectsByType<T>() where T : Object => Engine.live.OfType<T>().ToArray();

        /// <summary>
        /// Destruction, OnDestroy included, happens at once in this stub, while Unity waits until
        /// after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
    }

    public class ScriptableObject : Object
    {
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new();
        internal readonly List<MonoBehaviour> components = new();

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Add(component);
            return component;
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static bool inFixedTimeStep { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Defaults to 1/60 s here, while Unity's default is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime = 1f / 60;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
    }

    public static class Application
    {
        // A folder under the working directory, so copies run from two folders keep their own data.
        public static string persistentDataPath = Path.Combine(Environment.CurrentDirectory, "PiperData");
        public static int targetFrameRate = -1;
    }

    public static class Resources
    {
        private static readonly JsonSerializerOptions options = new()
            { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        // Each JSON file in Resources/<path> beside the program is one asset, named after the file.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder)) return Array.Empty<T>();
            return Directory.GetFiles(folder, "*.json").Order().Select(file =>
            {
                var asset = JsonSerializer.Deserialize<T>(File.ReadAllText(file), options);
                asset.name = Path.GetFileNameWithoutExtension(file);
                return asset;
            }).ToArray();
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI;
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Atan(float f) => MathF.Atan(f);
        public static float Tan(float f) => MathF.Tan(f);
    }
}
