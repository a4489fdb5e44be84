// Stand-in for the Unity engine's player loop: it keeps the live components and runs one frame
// when the host asks: Awake on AddComponent, Start once, FixedUpdate at a fixed step, Update, the
// UI's scheduled items, and OnDestroy on Destroy. A callback that throws is logged, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> live = new();
        internal static readonly List<ScheduledItem> scheduled = new();
        private static readonly HashSet<MonoBehaviour> started = new();
        private static float fixedTime, time;

        internal static void Add(MonoBehaviour component)
        {
            live.Add(component);
            Call(component, "Awake");
        }

        internal static void Destroy(Object obj)
        {
            var components = obj is GameObject go ? go.components.ToArray() : new[] { obj as MonoBehaviour };
            foreach (var component in components)
                if (component != null && live.Remove(component)) Call(component, "OnDestroy");
        }

        public static void DestroyAll()
        {
            foreach (var component in live.ToArray()) Destroy(component);
            scheduled.Clear();
            started.Clear();
        }

        public static void Frame(float deltaTime)
        {
            foreach (var component in live.ToArray())
                if (started.Add(component)) Call(component, "Start");

            Time.inFixedTimeStep = true;
            // Every whole fixed step owed is run here, however large deltaTime is, unlike Unity,
            // which caps the catch-up with Time.maximumDeltaTime.
            for (fixedTime += deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
                foreach (var component in live.ToArray()) Call(component, "FixedUpdate");
            Time.inFixedTimeStep = false;

            Time.deltaTime = deltaTime;
            time += deltaTime;
            foreach (var component in live.ToArray()) Call(component, "Update");
            foreach (var item in scheduled.ToArray()) item.RunIfDue(time * 1000);
            Input.EndFrame();
            Time.frameCount++;
        }

        private static void Call(MonoBehaviour component, string method)
        {
            if (!live.Contains(component) && method != "OnDestroy") return;
            try
            {
                component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"Exception in {component.GetType().Name}.{method}: {e.InnerException}");
            }
        }
    }
}
