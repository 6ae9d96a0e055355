// Stand-in for the Unity engine's frame loop and services (scene loading, Time, Input, Application,
// PlayerPrefs, JsonUtility, coroutines). Engine itself is the stand-in's own: the start registers its
// scene builders there and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Engine
    {
        public const int FramesPerSecond = 60;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(IEnumerator routine, float resume)> routines = new List<(IEnumerator, float)>();
        static int frames;
        static string sceneToLoad;

        /// <summary>Registers the builder of a scene: it creates the scene's objects and sets their fields</summary>
        public static void Register(string scene, Action build) => builders[scene] = build;

        internal static void Load(string scene) => sceneToLoad = scene;

        /// <summary>Runs one frame: Start, Update, coroutines, then a scene load that was asked for</summary>
        public static void Frame()
        {
            frames++;
            // Game time advances by exactly 1/60 s per frame, unlike Unity, where deltaTime
            // follows the real frame length.
            Time.time = (float)frames / FramesPerSecond;
            Time.deltaTime = 1f / FramesPerSecond;
            StartNew();
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.started && Objects.Contains(behaviour.gameObject)) Call(behaviour, "Update");
            foreach (var entry in routines.ToArray())
                if (Time.time >= entry.resume)
                {
                    routines.Remove(entry);
                    Resume(entry.routine);
                }
            Input.keysDown.Clear();
            if (sceneToLoad != null) LoadNow();
        }

        static void LoadNow()
        {
            string scene = sceneToLoad;
            sceneToLoad = null;
            Objects.Clear();
            routines.Clear();
            // The scene comes from the registered builder instead of a scene file, and a name with
            // no builder throws KeyNotFoundException.
            builders[scene]();
            foreach (GameObject obj in Objects.ToArray()) Awake(obj);
            Console.WriteLine("scene loaded: " + scene);
            StartNew();
        }

        internal static void Awake(GameObject obj)
        {
            if (obj.activeInHierarchy)
                foreach (MonoBehaviour behaviour in obj.GetComponents<MonoBehaviour>()) Call(behaviour, "Awake");
        }

        static void StartNew()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
        }

        static MonoBehaviour[] Behaviours() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();

        static void Call(MonoBehaviour behaviour, string message) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static void StartCoroutine(IEnumerator routine) => Resume(routine);

        static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Game time at a fixed rate of Engine.FramesPerSecond</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>The key goes down in the next frame</summary>
        public static void SetKeyDown(KeyCode key) => keysDown.Add(key);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>There is no browser here: prints the page</summary>
        public static void OpenURL(string url) => Console.WriteLine("page opened: " + url);

        /// <summary>
        /// Only raises the quitting event, so the process keeps running, unlike Unity's Quit in a
        /// built player, which also ends the application.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>Kept in playerprefs.json in the working directory, read and written at each call</summary>
    public static class PlayerPrefs
    {
        const string FilePath = "playerprefs.json";

        static Dictionary<string, string> Read() => System.IO.File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        static void Change(Action<Dictionary<string, string>> change)
        {
            Dictionary<string, string> prefs = Read();
            change(prefs);
            System.IO.File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static void DeleteKey(string key) => Change(prefs => prefs.Remove(key));
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        public static void SetInt(string key, int value) => Change(prefs => prefs[key] = value.ToString());
        public static string GetString(string key) => Read().GetValueOrDefault(key, "");
        public static void SetString(string key, string value) => Change(prefs => prefs[key] = value);
    }

    /// <summary>JSON of an object's public fields</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions fieldsOnly = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { DropProperties } },
        };

        static void DropProperties(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            foreach (JsonPropertyInfo property in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToArray())
                info.Properties.Remove(property);
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), fieldsOnly);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, fieldsOnly);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, unloads every scene object and builds the scene anew</summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}
