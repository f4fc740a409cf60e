// Stand-in for Unity's static services: Time, Random, Input, Debug, PlayerPrefs (kept in a file),
// Application, Screen, SystemInfo, LayerMask, and the key codes the scripts read.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup;
        public static int frameCount;
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int seed { set { rng = new System.Random(value); } }
        /// <summary>min inclusive, max exclusive (max when equal).</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>Both ends inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }

    /// <summary>
    /// Values here are only positions in this list, unlike Unity, where KeyCode.Space is 32 and
    /// letters follow ASCII; only the names carry over.
    /// </summary>
    public enum KeyCode
    {
        None, Space, Escape, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftArrow, RightArrow, UpArrow, DownArrow, LeftShift, LeftControl, Tab,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        /// <summary>
        /// This is a writable field here, set by the host; in Unity mousePosition is a read-only
        /// property.
        /// </summary>
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButton(int b) { return mouseHeld[b]; }
        public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
        public static bool GetMouseButtonUp(int b) { return mouseUp[b]; }

        /// <summary>The host presses or releases a key; a press counts as "down" for the next frame.</summary>
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed) { if (held.Add(k)) down.Add(k); }
            else if (held.Remove(k)) up.Add(k);
        }
        public static void SetMouseButton(int b, bool pressed)
        {
            if (pressed && !mouseHeld[b]) mouseDown[b] = true;
            if (!pressed && mouseHeld[b]) mouseUp[b] = true;
            mouseHeld[b] = pressed;
        }
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
        }
        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the host may redirect it.</summary>
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { output("Warning: " + message); }
        public static void LogError(object message) { output("Error: " + message); }
        public static void LogException(Exception e)
        {
            Host.exceptions++;
            output("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
        /// <summary>
        /// Both overloads draw nothing here; Unity draws the line in the editor's scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>Kept in PlayerPrefs.txt in the working directory, one "key=type:value" line each.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(path)) return values;
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq < 0 || line.Length < eq + 3) continue;
                    string key = Unescape(line.Substring(0, eq)), v = Unescape(line.Substring(eq + 3));
                    char type = line[eq + 1];
                    values[key] = type == 'i' ? int.Parse(v) : type == 'f' ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e"); }
        static string Unescape(string s) { return s.Replace("\\e", "=").Replace("\\n", "\n").Replace("\\\\", "\\"); }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                char type = pair.Value is int ? 'i' : pair.Value is float ? 'f' : 's';
                string v = pair.Value is float ? ((float)pair.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
                lines.Add(Escape(pair.Key) + "=" + type + ":" + Escape(v));
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>Drops the values read so far, so the file is read again (a new start of the program).</summary>
        public static void Reload() { values = null; }

        /// <summary>
        /// Every set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void SetInt(string key, int v) { Set(key, v); }
        public static void SetFloat(string key, float v) { Set(key, v); }
        public static void SetString(string key, string v) { Set(key, v); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int def) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : def; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float def) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : def; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string def) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : def; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Application
    {
        public static int loadedLevel;
        /// <summary>The addresses opened, printed as they are (a browser is another program).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void LoadLevel(int level) { Host.levelToLoad = level; }
        /// <summary>The game has one scene: loading it by name reloads level 0.</summary>
        public static void LoadLevel(string name) { Host.levelToLoad = 0; }
        public static void Quit() { Host.quit = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 whatever fullScreen says; Unity reports the real window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static bool fullScreen;
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceVersion = "OpenGL 2.1 (stand-in)";
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }
}
