// Stand-in for Unity's Application, Debug, Screen, Input (with the location device), PlayerPrefs and Random.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application {
        static string _persistentDataPath;

        /// <summary>The app's writable folder; a run or test may set it before anything reads it.</summary>
        public static string persistentDataPath {
            get {
                if (_persistentDataPath == null) {
                    persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");
                }
                return _persistentDataPath;
            }
            set {
                Directory.CreateDirectory(value);
                _persistentDataPath = value;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static event LogCallback logMessageReceived;

        internal static void Log(LogType type, string text, string stackTrace) {
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(text);
            logMessageReceived?.Invoke(text, stackTrace, type);
        }
    }

    public static class Debug {
        public static void Log(object message) { Application.Log(LogType.Log, message?.ToString(), string.Empty); }
        public static void LogWarning(object message) { Application.Log(LogType.Warning, message?.ToString(), string.Empty); }
        public static void LogError(object message) { Application.Log(LogType.Error, message?.ToString(), Environment.StackTrace); }
        public static void LogException(Exception exception) { Application.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

    public static class Screen {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo {
        public float latitude;
        public float longitude;
    }

    /// <summary>The location device: a run sets whether it is enabled, the status it reaches and its last fix.</summary>
    public class LocationService {
        public bool isEnabledByUser = true;
        public LocationServiceStatus status = LocationServiceStatus.Stopped;
        public LocationInfo lastData;

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) {
            if (status == LocationServiceStatus.Stopped) {
                status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
            }
        }

        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input {
        public static bool multiTouchEnabled { get; set; } = true;
        public static LocationService location { get; } = new LocationService();
    }

    /// <summary>Kept in a file under persistentDataPath, a key and value a line.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> _values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values {
            get {
                if (_values == null) {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FilePath)) {
                        foreach (string line in File.ReadAllLines(FilePath)) {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) _values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }

        public static void Save() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "\t" + kv.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public static class Random {
        static readonly System.Random _random = new System.Random();
        public static int Range(int min, int max) { return _random.Next(min, max); }
    }
}
