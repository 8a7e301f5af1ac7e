// Stand-in for the Unity engine (UnityEngine): time, input, application, saved settings, logging, assets and inspector attributes; not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        /// <summary>True in the one frame after Engine.PressKey.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// Integer settings kept in a text file (key=value per line), written on every change. The file is
    /// PLAYERPREFS_FILE when that environment variable is set.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;
        private static string loadedFrom;

        public static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "treasure-bomb", "playerprefs.txt");
            }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? File.ReadAllLines(loadedFrom).Select(x => x.Split('=')).Where(x => x.Length == 2)
                            .ToDictionary(x => x[0], x => int.Parse(x[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        /// <summary>
        /// Only integers are kept here, where Unity's PlayerPrefs also keeps floats and strings.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedFrom ?? FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(loadedFrom ?? FilePath, Values.Select(x => x.Key + "=" + x.Value));
        }
    }

    /// <summary>Logs go to standard error, so that standard output stays the host's screen.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    /// <summary>A named blank placeholder: there is no art here.</summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A named silent placeholder with a length.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>Nothing is heard: Played reports which clip played at which volume.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;

        public static event Action<AudioSource, AudioClip> Played;

        public void Play()
        {
            Played?.Invoke(this, clip);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Played?.Invoke(this, oneShot);
        }
    }

    public class AnimationState
    {
        public float length;
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string clipName]
        {
            get { return states[clipName]; }
        }

        public void AddClip(string clipName, float length)
        {
            states[clipName] = new AnimationState { length = length };
        }

        public bool Play(string clipName)
        {
            // Nothing plays in this stub: the result only tells whether the clip was added, where
            // Unity also starts the clip.
            return states.ContainsKey(clipName);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The trigger set last.</summary>
        public string trigger;

        public void SetTrigger(string name)
        {
            trigger = name;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
