using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, fresh saved data and fresh game singletons, as when the game starts;
/// and the builders for what scenes and prefabs would hold.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. The assembly
    /// attribute above stops tests from running at once, because everything reset here is static or
    /// engine-wide.
    /// </summary>
    protected GameTest()
    {
        Host.Reset();
        // Saved data goes first. The next statement empties Messenger's static listener table,
        // since handlers left by an earlier test's objects would otherwise still be called.
        PlayerPrefs.DeleteAll();
        ((System.Collections.IDictionary)typeof(Messenger).GetField("m_listeners", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        // With these backing fields nulled, neither singleton carries state over from an earlier
        // test.
        ResetStatic(typeof(GameData), "m_instance");
        ResetStatic(typeof(PopUpManager), "m_instance");
        InputUtil.isOnUI = false;
        BaseTool.currentTool = null;
        PluginManager.netAvailable = true;
        // PluginManager.Instance itself is kept, so each of its private delegate fields is nulled
        // instead, dropping callbacks hooked in by an earlier test.
        foreach (FieldInfo f in typeof(PluginManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                f.SetValue(PluginManager.Instance, null);
        PluginManager.Instance.internalSDk.Alerts.Clear();
        PluginManager.Instance.internalSDk.RateUsCount = 0;
        PluginManager.Instance.IsAdRemovedByIAP = false;
        ModuleManager.Instance.Modules.Clear();
        // The time scale is engine-wide and outlives a test.
        Time.timeScale = 1;
    }

    /// <summary>
    /// Public or not, the field is found. A wrong or renamed name makes GetField return null, which
    /// throws NullReferenceException here instead of passing silently.
    /// </summary>
    protected static void ResetStatic(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }

    /// <summary>A new GameObject with component T under parent (parented before the component is added).</summary>
    protected static T New<T>(Transform parent = null, string name = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        // With worldPositionStays false, the new object keeps a zero local position, at its
        // parent's origin.
        if (parent != null)
            go.transform.SetParent(parent, false);
        // Every GameObject already has its Transform and cannot take a second one, so a Transform
        // is fetched, not added.
        return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    protected static T New<T>(Transform parent, string name, Vector3 position) where T : Component
    {
        T c = New<T>(parent, name);
        // This is a world position set after parenting, so it does not depend on where the parent
        // is.
        c.transform.position = position;
        return c;
    }

    /// <summary>What every scene holds: main camera, event system, "Level/CanvasUI" and "TopCanvas".</summary>
    protected static Transform BaseScene()
    {
        // Back at z -10, so objects built at z 0 lie in front of it.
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

    /// <summary>Serialized fields by name (private and inherited ones too), as a scene or prefab holds them: Set(o, "a b", 1, 2).</summary>
    protected static void Set(object o, string fields, params object[] values)
    {
        // Names split on whitespace and pair with values by position, so counts and order must
        // match; more names than values throws. Use single spaces: two in a row give an empty name
        // that still takes a value and shifts every later pair. A name that no field has is
        // skipped and its value dropped.
        string[] names = fields.Split();
        // Walks from the runtime type up through its bases with DeclaredOnly, because GetField on
        // a derived type does not return a base class's private fields.
        for (int i = 0; i < names.Length; i++)
            for (Type t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetField(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    f.SetValue(o, values[i]);
                    // Stops at the most derived type that declares the name, so a base field
                    // hidden by a same-named one is left alone.
                    break;
                }
    }

    /// <summary>
    /// FindObjectOfType sees only active objects and returns null when none is there.
    /// </summary>
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static Vector3 V(float x, float y) => new Vector3(x, y, 0);

    protected static AtlasAsset Atlas() => new AtlasAsset { materials = new[] { new Material((Shader)null) } };

    /// <summary>What every level scene holds (camera, canvases, preload, indicators) and the prefabs a level loads.</summary>
    protected static Transform LevelScene(int level)
    {
        GameData.Instance.CurrentLevelId = level;
        Transform ui = BaseScene();
        New<PreLoadResourcesManager>(null, "PreLoad");
        New<Indicators>(null, "Indicators");
        SceneLoadingPrefab();
        Host.NewPrefab("1toolstar");
        Host.NewPrefab("18stepfinish");
        Host.NewPrefab("fingerTips").AddComponent<FingerTips>();
        BookPrefab();
        PresentViewPrefab("gift");
        return ui;
    }

    /// <summary>The "book" prefab a level opens with, closed by its BookCloseBtn.</summary>
    protected static void BookPrefab()
    {
        LevelBook book = Host.NewPrefab("book").AddComponent<LevelBook>();
        book.gameObject.AddComponent<ViewEffect>();
        book.story1AtlasAsset = Atlas();
        book.story2AtlasAsset = Atlas();
        book.skeletonAnimation = New<SkeletonAnimation>(book.transform, "Spine");
        New<BookCloseBtn>(book.transform, "Close").levelBook = book;
    }

    /// <summary>The "PresentView" prefab of a finished level: three boxes (buttons, off until its show animation ends), the gifts.</summary>
    protected static void PresentViewPrefab(params string[] gifts)
    {
        PresentView pv = Host.NewPrefab("PresentView").AddComponent<PresentView>();
        pv.gameObject.AddComponent<ViewEffect>();
        pv.animator = pv.gameObject.AddComponent<Animator>();
        pv.mask = New<Image>(pv.transform, "mask");
        pv.reward = New<Image>(pv.transform, "reward");
        Image[] boxes = Enumerable.Range(1, 3).Select(i => New<Image>(pv.transform, "box" + i)).ToArray();
        foreach (Image box in boxes)
        {
            box.sprite = Resources.Load<Sprite>(box.name);
            box.gameObject.AddComponent<Button>().interactable = false;
        }
        (pv.box1, pv.box2, pv.box3) = (boxes[0], boxes[1], boxes[2]);
        // Id and image share one name. LevelScene passes "gift", which OpenPresent then checks is
        // unlocked.
        pv.datas = gifts.Select(id => new PresentView.Data { id = id, img = id }).ToArray();
    }

    /// <summary>The in-level HUD: shop, home, check and skip buttons.</summary>
    protected static PublicBtnListController Hud(Transform canvas)
    {
        var hud = New<PublicBtnListController>(canvas, "Hud");
        hud.btnShop = New<Image>(hud.transform, "Shop").gameObject;
        hud.btnHome = New<Image>(hud.transform, "Home").gameObject;
        hud.btnCheck = New<Image>(hud.transform, "Check").gameObject;
        hud.btnSkip = New<Image>(hud.transform, "Skip").gameObject;
        return hud;
    }

    /// <summary>A level's controller T with its canvas, HUD and tool bar (on the left), made after them: it starts last.</summary>
    protected static T Controller<T>(Transform ui) where T : UIController
    {
        PublicBtnListController hud = Hud(ui);
        ToolsPlate plate = New<ToolsPlate>(ui, "Tools", V(-4, 0));
        T c = New<T>(null, typeof(T).Name);
        (c.uiCanvas, c.publicBtnListController, c.toolsPlate) = (ui, hud, plate);
        return c;
    }

    /// <summary>A dragged tool as a level's prefab holds it: the tool, its image, a UGUIDrag (trigger point at its centre), the zones it aims at.</summary>
    protected static T Tool<T>(Transform parent, string name, Vector3 pos, params Collider2D[] zones) where T : BaseTool
    {
        T t = New<T>(parent, name, pos);
        t.tool_default_Image = New<Image>(t.transform, "Img");
        t.gameObject.AddComponent<UGUIDrag>().triggerPos = New<Transform>(t.transform, "Trigger");
        // Only collision trigger tools keep the zones; other tools ignore them.
        if (t is CollisionTriggerTool c)
            c.colliders = zones;
        return t;
    }

    /// <summary>The level's start: its preload, the book with its voice, closed by its button.</summary>
    protected static void CloseBook()
    {
        Run(1.5f);
        Host.MouseDown(Find<BookCloseBtn>().gameObject);
        RunUntil(() => Find<LevelBook>() == null, 3);
    }

    protected static void Run(float seconds) => Host.Run(seconds);

    /// <summary>
    /// This asserts, so a wait that runs out fails the test at this point. The default cap is 30 s.
    /// </summary>
    protected static void RunUntil(Func<bool> done, float maxSeconds = 30) => Assert.True(Host.RunUntil(done, maxSeconds));
}
