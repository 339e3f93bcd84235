// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Time, Screen, Application, Debug, PlayerPrefs,
// Resources, scene loading and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Fixed at a sixtieth of a second each frame, where Unity measures the real frame time.
        /// </summary>
        public static float unscaledDeltaTime => 1f / 60;
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float time => (float)Host.now;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1024x768, where Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, Android }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever the machine runs on, unlike Unity.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Logs.Add(message?.ToString() ?? "Null");
        public static void LogError(object message) => Log(message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only, so Save keeps nothing past the process, unlike Unity's stored
        /// prefs.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
        public static void Save() { }
    }

    public static class Resources
    {
        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            Host.assets.TryGetValue(path, out var asset);
            if (asset is T found) return found;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            // A path with no registered asset gives a blank placeholder instead of null as in
            // Unity; an asset of the wrong type still gives null.
            return asset == null ? (T)Placeholder(path, typeof(T)) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = Host.assets.Where(a => a.Key == path || a.Key.StartsWith(path.TrimEnd('/') + "/"))
                .Select(a => a.Value as T).Where(a => a != null).ToArray();
            if (found.Length > 0) return found;
            // Where Unity returns an empty array for a missing folder, this returns one blank
            // placeholder when the type has one.
            var blank = (T)Placeholder(path, typeof(T));
            return blank == null ? new T[0] : new[] { blank };
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            Host.operations.Add((request, Host.YieldFrame, null));
            return request;
        }

        public static void UnloadUnusedAssets() { }

        // The engine frees the asset and reloads it when it is used again; here it simply stays.
        public static void UnloadAsset(Object assetToUnload) { }

        // A blank stand-in for art and sound, named after its path, one per path and type.
        static Object Placeholder(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (Host.placeholders.TryGetValue(key, out var cached)) return cached;
            Object blank =
                type == typeof(Sprite) ? Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect) :
                type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(4, 4) :
                type == typeof(AudioClip) ? new AudioClip() :
                type == typeof(Material) ? new Material((Shader)null) : null;
            if (blank == null) return null;
            blank.name = path;
            return Host.placeholders[key] = blank;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static string active = "Test";
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void ClearHandlers() => sceneLoaded = null;

        public static Scene GetActiveScene() => new Scene { name = active };

        // Done on the next frame: the old scene's root objects go, `sceneName` becomes active, sceneLoaded is raised.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Host.operations.Add((op, Host.YieldFrame, () =>
            {
                Host.DestroyScene();
                active = sceneName;
                sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
            }));
            return op;
        }
    }
}
