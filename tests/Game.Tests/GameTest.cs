using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, fresh saved data and fresh game singletons, as when the game starts;
/// and the builders for what scenes and prefabs would hold.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Messenger.Cleanup();
        ResetStatic(typeof(GameData), "m_instance");
        ResetStatic(typeof(PopUpManager), "m_instance");
        InputUtil.isOnUI = false;
        BaseTool.currentTool = null;
        PluginManager.netAvailable = true;
        foreach (FieldInfo f in typeof(PluginManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                f.SetValue(PluginManager.Instance, null);
        PluginManager.Instance.internalSDk.Alerts.Clear();
        PluginManager.Instance.internalSDk.RateUsCount = 0;
        PluginManager.Instance.IsAdRemovedByIAP = false;
        ModuleManager.Instance.Modules.Clear();
        Time.timeScale = 1;
    }

    protected static void ResetStatic(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }

    /// <summary>A new GameObject with component T under parent (parented before the component is added).</summary>
    protected static T New<T>(Transform parent = null, string name = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    protected static T New<T>(Transform parent, string name, Vector3 position) where T : Component
    {
        T c = New<T>(parent, name);
        c.transform.position = position;
        return c;
    }

    /// <summary>What every scene holds: main camera, event system, "Level/CanvasUI" and "TopCanvas".</summary>
    protected static Transform BaseScene()
    {
        New<Camera>(null, "Main Camera").transform.position = new Vector3(0, 0, -10);
        New<EventSystem>(null, "EventSystem");
        New<Canvas>(null, "TopCanvas");
        return New<Canvas>(New<Transform>(null, "Level"), "CanvasUI").transform;
    }

    /// <summary>The SceneLoading prefab that scene changes show.</summary>
    protected static void SceneLoadingPrefab()
    {
        GameObject prefab = Host.NewPrefab("SceneLoading");
        SceneLoading loading = prefab.AddComponent<SceneLoading>();
        loading.group = prefab.AddComponent<CanvasGroup>();
        loading.loadingContent = New<Transform>(prefab.transform, "Content");
    }

    protected static void Run(float seconds) => Host.Run(seconds);

    protected static void RunUntil(Func<bool> done, float maxSeconds = 30) => Assert.True(Host.RunUntil(done, maxSeconds));
}
