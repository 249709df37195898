// Stand-in for Unity's Application, PlayerPrefs and Resources (the engine is not available here). The host sets what
// the player would know (product, platform, version); the OS's part of OpenURL is a line on stdout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        static string dataPath;

        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform;
        public static string companyName = "DefaultCompany";
        public static string productName = "GalraVo";
        public static string absoluteURL = "";
        public static bool QuitRequested;
        public static event Action<string> deepLinkActivated;

        // Like Unity on Linux: ~/.config/unity3d/<company>/<product> unless set; created on demand.
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
            // Unity's property is read-only; here the host may set the folder, and PlayerPrefs
            // rereads its file once the path changes.
            set { dataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "StreamingAssets")).FullName; }
        }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only sets QuitRequested; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { QuitRequested = true; }

        /// <summary>
        /// Not part of Unity's API: it plays the OS's part of opening a link, setting absoluteURL
        /// before the deepLinkActivated listeners run.
        /// </summary>
        public static void RaiseDeepLink(string url)
        {
            absoluteURL = url;
            if (deepLinkActivated != null) deepLinkActivated(url);
        }

        // EngineLoop.Reset: the previous scene's deep-link listeners, link and quit request go.
        internal static void Reset()
        {
            deepLinkActivated = null;
            absoluteURL = "";
            QuitRequested = false;
        }

        /// <summary>
        /// True for any mode here; Unity reports whether the user has granted that permission.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
        /// <summary>
        /// Returns an operation that is already done, with no prompt shown; in Unity it completes
        /// only after the user answers.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { isDone = true }; }
    }

    // Kept in PlayerPrefs.json in the persistent data folder, written at every change.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static Store Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return store;
            }
        }

        static void Write() { File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store)); }

        public static bool HasKey(string key) { return Prefs.ints.ContainsKey(key) || Prefs.strings.ContainsKey(key); }
        public static int GetInt(string key) { int v; return Prefs.ints.TryGetValue(key, out v) ? v : 0; }
        public static string GetString(string key) { string v; return Prefs.strings.TryGetValue(key, out v) ? v : ""; }
        public static void SetInt(string key, int value) { Prefs.strings.Remove(key); Prefs.ints[key] = value; Write(); }
        public static void SetString(string key, string value) { Prefs.ints.Remove(key); Prefs.strings[key] = value; Write(); }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.strings.Remove(key);
            Write();
        }
    }

    // Loads the files of the Resources folder copied beside the program: images as Texture2D (or Sprite), others as TextAsset.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
                Object asset = null;
                if (image && (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Sprite) || typeof(T) == typeof(Object)))
                {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = Path.GetFileName(path);
                    asset = typeof(T) == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                }
                else if (!image && (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object)))
                    asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                if (asset != null) return (T)asset;
            }
            return null;
        }
    }
}
