// Stand-in for the engine's services that reach outside the game: the keyboard (Input, KeyCode),
// PlayerPrefs (kept in a file), SceneManager (scenes built by the host's registered builders) and
// Application.Quit. Press/Release, PlayerPrefs.Path and SceneManager.Register are the host's side.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary> A normal subset of the engine's key codes, with the engine's values. </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary> Pressed this frame: true through the frame's fixed steps and Updates. </summary>
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary> Host side: the key goes down (and counts as pressed for the next frame). </summary>
        public static void Press(KeyCode key)
        {
            if (held.Add(key))
            {
                down.Add(key);
            }
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void ReleaseAll()
        {
            held.Clear();
            down.Clear();
        }
    }

    /// <summary> Kept in the file Path: read when first needed, written on each set and on Save. </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        public static string Path { get; set; } = "player.prefs";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != Path)
                {
                    loadedFrom = Path;
                    values = new Dictionary<string, string>();
                    if (File.Exists(Path))
                    {
                        foreach (var line in File.ReadAllLines(Path).Where(l => l.Contains(' ')))
                        {
                            var parts = line.Split(' ');
                            values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }

        public static void Save()
        {
            File.WriteAllLines(Path, Values.Select(p => Uri.EscapeDataString(p.Key) + " " + Uri.EscapeDataString(p.Value)));
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quitting = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are built by the host's registered builders. Loading destroys every object not kept
    /// by DontDestroyOnLoad (prefab assets stay), resets the level time and runs the builder: at
    /// the end of the frame when called during one, else at once.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string active = "";

        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
            }
            else if (Loop.inFrame)
            {
                Loop.pendingScene = sceneName;
            }
            else
            {
                Load(sceneName);
            }
        }

        internal static void Load(string sceneName)
        {
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go.destroyed && go.transform.parent is null && !go.keep && !go.asset)
                {
                    Loop.Kill(go, true);
                }
            }
            Time.level = 0;
            active = sceneName;
            scenes[sceneName]();
        }
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
