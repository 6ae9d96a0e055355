// Stand-in for the device and its services: the Android bridge with the sound pool plug-in (prints the
// sounds, there is no speaker here), the ads service (prints the ads, it is not rebuilt), the UI Text,
// audio clips and the inspector attribute.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        readonly List<string> loadedSounds = new List<string>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(className + "." + fieldName);

        /// <summary>The sound pool's loadSound(path): a new id for the path</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            loadedSounds.Add((string)args[0]);
            return (T)(object)loadedSounds.Count;
        }

        /// <summary>The sound pool's playSound(id, volume): prints the clip and its volume</summary>
        public void Call(string methodName, params object[] args) =>
            Console.WriteLine($"sound: {Path.GetFileNameWithoutExtension(loadedSounds[(int)args[0] - 1])} at volume {args[1]}");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AudioClip
    {
        public string name;
    }

    public class AudioSource : Component { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Initialize(string gameId) => Console.WriteLine("ads: service started for " + gameId);
        public static void Show(string placementId) => Console.WriteLine("ad shown: " + placementId);
    }
}
