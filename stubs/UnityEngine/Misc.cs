// Stand-in for the Unity engine: time, saved preferences, logging, application, audio, physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Kept in a text file in the working directory, one key=value a line.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> prefs;

        static Dictionary<string, int> Prefs
        {
            get
            {
                return prefs = prefs ?? (File.Exists(FileName)
                    ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>());
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            // Each change is written to the file at once; Unity keeps changes in memory and writes
            // them on quit or on PlayerPrefs.Save.
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        /// <summary>
        /// Only prints the address; Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }
        /// <summary>
        /// Only sets a flag; Unity closes a built player and ignores the call in the editor.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class ExecuteInEditMode : Attribute { }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Camera : Behaviour { }
    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Prints the clip's name, or the object's name when there is no clip, instead of playing
        /// audio as Unity does.
        /// </summary>
        public void Play() { Console.WriteLine("Sound: " + (clip != null ? clip.name : name)); }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    // A box of the given size around its transform.
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        internal bool Contains(Vector3 point)
        {
            var d = point - transform.position;
            return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2 && Math.Abs(d.z) <= size.z / 2;
        }

        // How far along the ray the box begins, or float.MaxValue when the ray misses it.
        internal float Distance(Vector3 origin, Vector3 direction)
        {
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] c = { transform.position.x, transform.position.y, transform.position.z }, s = { size.x, size.y, size.z };
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float lo = (c[i] - s[i] / 2 - o[i]) / d[i], hi = (c[i] + s[i] / 2 - o[i]) / d[i];
                if (float.IsNaN(lo) || float.IsNaN(hi)) return float.MaxValue;
                near = Math.Max(near, Math.Min(lo, hi));
                far = Math.Min(far, Math.Max(lo, hi));
            }
            return near <= far ? near : float.MaxValue;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Engine.Raycast(origin, direction, out hitInfo);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }
    }
}
