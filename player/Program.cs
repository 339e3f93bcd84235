// The start: Unity is the host of the game's scripts and cannot be had here, so this short program does the
// host's part on the stand-in engine (stubs/Unity): it builds what the scenes and prefabs would hold, runs frames,
// taps the first unlocked level on the map (or the level given as argument) and prints what the game does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Counts of Host.Sounds and ModuleManager.Instance.Modules entries already printed, so Print
    /// writes only entries added since its last call.
    /// </summary>
    static int s_sounds, s_screens;

    static int Main(string[] args)
    {
        Host.Reset(MySceneManager.LaunchScene);
        // Each scene loaded from here on is printed and then filled by BuildScene; the launch
        // scene is built by hand below because it is already active.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("scene: " + scene.name);
            BuildScene(scene.name);
        };
        // Prefabs are registered before any frame runs, so the game finds them the first time it
        // loads one.
        RegisterPrefabs();

        // LaunchPage: its Loading goes on to the map.
        BuildScene(MySceneManager.LaunchScene);
        // The launch Loading is put together piece by piece, with its canvas, block image and
        // content, before any frame runs; isLaunchLoading with nextScene set to the map scene
        // makes it go on to the map.
        Loading loading = NewChild<Loading>(null, "Loading");
        loading.canvas = NewChild<Canvas>(loading.transform, "Canvas");
        loading.block = NewChild<Image>(loading.canvas.transform, "Block");
        loading.content = NewChild<Transform>(loading.transform, "Content").gameObject;
        NewChild<Image>(loading.content.transform, "Bg");
        loading.isLaunchLoading = true;
        loading.nextScene = MySceneManager.MapScene;
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);

        // Runs frames for up to 20 seconds until the map scene is active, no Loading remains and
        // input is not over UI; otherwise exits with code 1.
        if (!Run(() => SceneManager.GetActiveScene().name == MySceneManager.MapScene && Loading.current == null && !InputUtil.isOnUI, 20))
            return Fail("the map did not open");
        // The path matches what BuildScene makes: LevelBtns under CanvasUI under Level. The
        // buttons come back in child order Level1, Level2 and so on, so index i holds levelId i +
        // 1.
        LevelInfo[] levels = GameObject.Find("Level/CanvasUI/LevelBtns").GetComponentsInChildren<LevelInfo>();
        // Runs 1.5 seconds of frames whatever happens, printing sounds and screen events, before
        // Locked is read.
        Run(() => false, 1.5f);
        LevelInfo target = null;
        foreach (LevelInfo level in levels)
        {
            Console.WriteLine("level " + level.levelId + (level.Locked ? ": locked" : ": unlocked"));
            // With no argument this takes the first unlocked level; with one, only an unlocked
            // level whose id equals it.
            if (target == null && !level.Locked && (args.Length == 0 || args[0] == level.levelId.ToString()))
                target = level;
        }
        // If the chosen level is locked, it is taken by index anyway. With argument 3 and level 3
        // locked, levels[2] is tapped and the failure reads "level 3 is locked".
        if (target == null)
            target = levels[int.Parse(args[0]) - 1];
        Console.WriteLine("tap level " + target.levelId);
        Host.Click(target.gameObject);
        // LevelScenes is indexed from zero, so level 1 opens LevelScenes[0].
        string levelScene = MySceneManager.LevelScenes[target.levelId - 1];
        if (!Run(() => SceneManager.GetActiveScene().name == levelScene && SceneLoading.current == null, 20))
            return Fail(target.Locked ? "level " + target.levelId + " is locked" : "the level did not open");
        Console.WriteLine("current level: " + GameData.Instance.CurrentLevelId);
        return 0;
    }

    /// <summary>
    /// Prints before each check of done and once more at the end, so output from the last frame is
    /// shown too. It returns whatever Host.RunUntil returns.
    /// </summary>
    static bool Run(Func<bool> done, float seconds)
    {
        bool result = Host.RunUntil(() => { Print(); return done(); }, seconds);
        Print();
        return result;
    }

    static void Print()
    {
        // Both loops go on from the saved counts, which assumes the two lists only grow.
        for (; s_sounds < Host.Sounds.Count; s_sounds++)
            Console.WriteLine("sound: " + Host.Sounds[s_sounds]);
        for (; s_screens < ModuleManager.Instance.Modules.Count; s_screens++)
            Console.WriteLine("screen event: " + ModuleManager.Instance.Modules[s_screens]);
    }

    static int Fail(string why)
    {
        // The 1 returned here becomes the process exit code through Main.
        Console.WriteLine("stopped: " + why);
        return 1;
    }

    // What the prefabs that the game loads from Resources hold.
    static void RegisterPrefabs()
    {
        // The SceneLoading prefab gets a CanvasGroup and a Content child; the second prefab is
        // registered with nothing on it.
        GameObject sceneLoading = Host.NewPrefab("SceneLoading");
        SceneLoading loading = sceneLoading.AddComponent<SceneLoading>();
        loading.group = sceneLoading.AddComponent<CanvasGroup>();
        loading.loadingContent = NewChild<Transform>(sceneLoading.transform, "Content");
        Host.NewPrefab("5clickLevel");
    }

    // What each scene holds for the map to open and a level to start: camera, canvases, the map's objects.
    static void BuildScene(string name)
    {
        // Every scene gets a camera at z -10, Level/CanvasUI and TopCanvas. The launch scene and
        // LoadingPage need nothing more.
        NewChild<Camera>(null, "Main Camera").transform.position = new Vector3(0, 0, -10);
        Transform canvasUI = NewChild<Canvas>(NewChild<Transform>(null, "Level"), "CanvasUI").transform;
        NewChild<Canvas>(null, "TopCanvas");
        if (name == MySceneManager.LaunchScene || name == "LoadingPage")
            return;
        Transform page = NewChild<Transform>(null, "Page");
        // Page stays inactive while its components are added and wired. Components on an inactive
        // object get Awake only when it is activated, so their fields are set by then.
        page.gameObject.SetActive(false);
        NewChild<PreLoadResourcesManager>(page, "PreLoad");
        if (name != MySceneManager.MapScene)
        {
            page.gameObject.SetActive(true);
            return;
        }
        NewChild<MapManager>(page, "MapManager");
        PublicBtnListController buttons = NewChild<PublicBtnListController>(canvasUI, "PublicBtnList");
        buttons.btnShop = NewChild<Image>(buttons.transform, "Shop").gameObject;
        buttons.btnHome = NewChild<Image>(buttons.transform, "Home").gameObject;
        MapUIController map = NewChild<MapUIController>(page, "MapUI");
        map.publicBtnListController = buttons;
        map.storyBtn = NewChild<Image>(canvasUI, "StoryBtn").gameObject;
        map.levelBtns = NewChild<Transform>(canvasUI, "LevelBtns");
        for (int i = 1; i <= MySceneManager.LevelScenes.Length; i++)
        {
            // Buttons are placed 1.5 apart from x = -3: level 1 at -3, level 2 at -1.5, level 3 at
            // 0.
            LevelInfo level = NewChild<LevelInfo>(map.levelBtns, "Level" + i);
            level.gameObject.AddComponent<Image>();
            level.levelId = i;
            level.transform.position = new Vector3(-3 + 1.5f * (i - 1), 0, 0);
        }
        page.gameObject.SetActive(true);
    }

    static T NewChild<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        // A GameObject always has a Transform and one cannot be added, so for T = Transform the
        // existing one is returned. SetParent with false keeps the new object's local values.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}
