/*
 * Exercises the app's scene flow against a simulated engine host. The flows covered are launch
 * loading, scene changes with their screen events, saved progress, the map, the story, the ending,
 * the level book, the reward box, the HUD, story talk and sound. AppFlowTest adds helpers on top
 * of GameTest's builders: reading the active scene, counting played sounds, building levels, tools
 * and the confirm popup, and a Scenes hook that fills every later-loaded scene. Each test moves
 * time forward with Run or RunUntil, taps with Host.Click or Host.MouseDown, and checks
 * Host.Sounds, Host.Logs and saved data. AppFlowLevel is a UIController whose Start only runs a
 * callback, so a test chooses when the book or a talk begins.
 */
using System;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Builders for what the app flow's scenes and prefabs hold.</summary>
public abstract class AppFlowTest : GameTest
{
    /// <summary>
    /// Read fresh on every call; the tests compare it with "Test", the scene in place before any
    /// change, and with the target scene names.
    /// </summary>
    protected static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Counts exact matches in the host's played-sound list, so two plays of "UI/button" give 2 and
    /// a prefix match gives 0.
    /// </summary>
    protected static int Count(string sound) => Host.Sounds.Count(s => s == sound);

    /// <summary>
    /// Unity's path lookup returns null when nothing matches, which the asserts use to prove a
    /// popup or a book has gone.
    /// </summary>
    protected static GameObject Find(string path) => GameObject.Find(path);

    /// <summary>
    /// Passes only while text is part way typed: "Prev" against "Previously on…" passes, while an
    /// empty text or the full sentence fails.
    /// </summary>
    protected static void Typing(Text text, string full) => Assert.True(text.text.Length > 0 && text.text.Length < full.Length && full.StartsWith(text.text));

    /// <summary>Every scene loaded from now holds the base objects and its preload (LoadingPage only the base).</summary>
    protected static void Scenes()
    {
        // The SceneLoading prefab is registered once, before any change, so every later scene
        // change has a loading screen to instantiate.
        SceneLoadingPrefab();
        // Each load gets the camera, event system and canvases again, so paths such as
        // "Level/CanvasUI" resolve in the new scene.
        SceneManager.sceneLoaded += (s, m) =>
        {
            BaseScene();
            // LoadingPage is the only scene that gets no PreLoad object.
            if (s.name != "LoadingPage")
                New<PreLoadResourcesManager>(null, "PreLoad");
        };
    }

    protected static GameObject Img(Transform parent, string name) => New<Image>(parent, name).gameObject;

    /// <summary>A level: the controller T, its HUD and a tool plate with the named tools.</summary>
    protected static T Level<T>(out BaseTool[] tools, params string[] names) where T : UIController
    {
        var ui = Controller<T>(BaseScene());
        // Tools are built in the order of names, so tools[0] is the first name; each one sits
        // under the controller's tool plate.
        tools = names.Select(n => Tool<BaseTool>(ui.toolsPlate.transform, n)).ToArray();
        return ui;
    }

    protected static T Tool<T>(Transform parent, string name) where T : BaseTool
    {
        var tool = New<T>(parent, name);
        // The default image is a child named "Img" whose sprite is loaded from "Tools/" plus the
        // tool's name.
        tool.tool_default_Image = New<Image>(tool.transform, "Img");
        tool.tool_default_Image.sprite = Resources.Load<Sprite>("Tools/" + name);
        return tool;
    }

    /// <summary>
    /// Confirm taps "Content/btn_close" or "Content/btn_yes", so those child names must match the
    /// ones made here.
    /// </summary>
    protected static void ConfirmPrefab()
    {
        var p = Host.NewPrefab("ConfirmPopUp");
        var c = p.AddComponent<ConfirmPopUpController>();
        p.AddComponent<ViewEffect>();
        c.txtInfo = New<Text>(p.transform, "Info");
        var content = New<Transform>(p.transform, "Content");
        Img(content, "btn_close");
        Img(content, "btn_yes");
    }

    protected static void Confirm(string button)
    {
        // The first second lets the popup open before the tap, and the second lets the chosen
        // answer take effect.
        Run(1);
        // An instantiated prefab carries the "(Clone)" suffix and sits under TopCanvas, which is
        // why the path has that form.
        Host.Click(Find("TopCanvas/ConfirmPopUp(Clone)/Content/" + button));
        Run(1);
    }
}

public class AppFlowStartTests : AppFlowTest
{
    /// <summary>
    /// With next left null, the loading screen has no scene to go to; isLaunchLoading is set on
    /// every instance built here.
    /// </summary>
    static Loading NewLoading(string next)
    {
        var l = New<Loading>(null, "Loading");
        l.canvas = New<Canvas>(l.transform, "Canvas");
        l.block = New<Image>(l.canvas.transform, "Block");
        l.content = New<Transform>(l.transform, "Content").gameObject;
        Img(l.content.transform, "Bg");
        l.nextScene = next;
        l.isLaunchLoading = true;
        return l;
    }

    [Fact]
    public void Launch_loading_goes_through_LoadingPage_to_the_next_scene_then_leaves()
    {
        Scenes();
        BaseScene();
        var idle = NewLoading(null);   // no next scene: it starts and stays
        Run(1);
        // Unity's bool conversion is false for a destroyed object, so this checks that the idle
        // loading screen still exists, that input is marked as on the UI, and that no scene change
        // happened.
        Assert.True(idle && InputUtil.isOnUI && Scene == "Test");

        var loading = NewLoading("MapPage");
        string seen = "";
        // The handlers append in firing order; the expected "start LoadingPage end MapPage
        // removed" shows OnLoading runs while LoadingPage is active and OnLoadEnd runs once
        // MapPage is.
        loading.OnLoadStart += l => seen += "start ";
        loading.OnLoading += l => seen += Scene + " ";
        loading.OnLoadEnd += l => seen += "end " + Scene + " ";
        loading.OnRemoved += l => seen += "removed";
        var kept = new GameObject("Kept");   // outlives the scene change, its listener does not
        UnityEngine.Object.DontDestroyOnLoad(kept);
        // The listener is bound to an object that survives the change. Dispatching false
        // afterwards must leave kept active, which proves the scene change dropped the listener.
        Messenger.AddListener<bool>("event_old", kept.SetActive);
        RunUntil(() => !loading);
        Messenger.DispatchEvent("event_old", false);
        Assert.Equal("start LoadingPage end MapPage removed", seen);
        // Inside Assert.False every term must be false: kept is still active, isOnUI is cleared,
        // no Loading is current, and the "___block" object is gone.
        Assert.False(!kept.activeSelf || InputUtil.isOnUI || Loading.current || Find("Level/CanvasUI/___block"));
    }

    [Fact]
    public void Scene_change_shows_loading_stops_sounds_waits_for_the_preload_and_sends_the_screen_event()
    {
        Scenes();
        // This second sceneLoaded handler runs after the one from Scenes. It switches the new
        // scene's preload off, so the loading screen must wait, and it adds a NextPageTool that
        // leads to StoryPage.
        NextPageTool next = null;
        SceneManager.sceneLoaded += (s, m) =>
        {
            PreLoadResourcesManager.Instance.gameObject.SetActive(false);
            next = Tool<NextPageTool>(Find("Level/CanvasUI").transform, "Next");
            next.nextPageName = "StoryPage";
        };
        var fx = New<UIEffect>(BaseScene(), "Fx");
        bool replaced = false;
        Messenger.AddListener(MySceneManager.EVENT_REPLACE_SCENE, () => replaced = true);
        string song = AudioManager.Instance.PlayMusic("Snd/song", 1, true);
        // With ads bought, the screen event is logged without the cross-promo suffix.
        UnlockManager.instance.isAdsUnlocked = true;
        Run(0.6f);
        MySceneManager.Instance.replaceSceneNoAds("HomePage", true, 0.5f);
        // Traced timing: the replace event has not fired 0.4 s after the call but has fired by 1.1
        // s.
        Run(0.4f);
        Assert.False(replaced);
        Run(0.7f);
        var loading = SceneLoading.current;
        // By then the UIEffect is hidden and the loading content is shown at full alpha.
        Assert.True(replaced && !fx.gameObject.activeSelf && loading.loadingContent.gameObject.activeSelf && loading.group.alpha == 1);
        RunUntil(() => Scene == "HomePage");
        // Music started before the change is stopped by it, so its GUID no longer resolves.
        Assert.Null(AudioManager.Instance.GetMusicByGUID(song));
        Run(3);
        Assert.True(loading);   // waits for the scene's preload
        PreLoadResourcesManager.Instance.gameObject.SetActive(true);
        // Once the preload is active again, the loading screen must go within 2 s.
        RunUntil(() => !loading, 2);
        Assert.Equal("comb1.0_home", ModuleManager.Instance.Modules.Single());
        Assert.Contains("Screen event: comb1.0_home", Host.Logs);   // no cross-promo: ads bought

        Run(0.5f);
        Host.Click(next.gameObject);
        var nextLoading = SceneLoading.current;
        Host.Click(next.gameObject);   // a second tap starts nothing more
        Assert.Same(nextLoading, SceneLoading.current);
        RunUntil(() => Scene == "StoryPage");
    }

    [Theory]
    [InlineData("MapPage", "comb1.0_map with cross-promo", 0)]
    [InlineData("MapPage", "comb1.0_map", 1)]
    [InlineData("MapPage", "comb1.0_map", 2)]
    [InlineData("Level_4", "comb1.0_core_design_dress", 0)]
    [InlineData("Nowhere", null, 0)]
    public void Screen_event_by_scene_with_cross_promo_only_when_nothing_is_bought(string scene, string log, int bought)
    {
        // bought 1 means full unlock, bought 2 means current level 0, and bought 0 means neither
        // (level 1); only case 0 expects the cross-promo suffix on MapPage.
        UnlockManager.instance.isFullUnlocked = bought == 1;
        GameData.Instance.CurrentLevelId = bought == 2 ? 0 : 1;
        EventHelper.sendEventByScene(scene);
        // Substring(14) drops the 14-character "Screen event: " prefix. SingleOrDefault gives null
        // when no event was sent ("Nowhere") and throws if two were sent.
        Assert.Equal(log, Host.Logs.Where(l => l.StartsWith("Screen event: ")).Select(l => l.Substring(14)).SingleOrDefault());
    }

    [Fact]
    public void Progress_is_saved_and_read_again_when_the_game_starts()
    {
        var data = GameData.Instance;
        data.completeLevel(2, 1);
        data.setMaxAvailableId(3);
        data.setAudioOn(false);
        data.MaxScore = 7;
        // Both ids are out of range and return false; they must not change the maximum of 3.
        Assert.False(data.setMaxAvailableId(6) || data.setMaxAvailableId(0));
        data.completeLevel(6, 1);   // no such level: ignored
        // Listeners are cleared before the singleton is dropped, so the next GameData.Instance
        // reads everything back from PlayerPrefs.
        Messenger.Cleanup();
        ResetStatic(typeof(GameData), "m_instance");   // the game starts again
        data = GameData.Instance;
        // Read back: max 3, level 1 not done, level 2 done, audio off, score 7 and one completion;
        // the call with id 6 left no trace.
        Assert.Equal((3, false, true, false, 7, 1), (data.MaxAvailableId, data.isLevelComplete(1), data.isLevelComplete(2), data.AudioOn, data.MaxScore, data.LevelCompleteTimes));
        Messenger.Cleanup();   // a scene change: GameData lives on and still hears the unlock
        // The unlock event raises the maximum to 5 and marks levels 1–5 complete, and both survive
        // a reload.
        Messenger.DispatchEvent("event_unlock_levels");
        Assert.Equal(5, data.MaxAvailableId);
        ResetStatic(typeof(GameData), "m_instance");
        data = GameData.Instance;
        Assert.Equal(5, data.MaxAvailableId);
        Assert.All(Enumerable.Range(1, 5), i => Assert.True(data.isLevelComplete(i)));
    }
}

public class AppFlowPageTests : AppFlowTest
{
    static LevelInfo[] Map()
    {
        Scenes();
        ConfirmPrefab();
        Host.NewPrefab("5clickLevel");
        Transform canvas = BaseScene();
        // The current scene was not loaded through SceneManager, so the Scenes handler has not run
        // for it and the preload is added by hand.
        New<PreLoadResourcesManager>(null, "PreLoad");
        New<MapManager>(null, "MapManager");
        var map = New<MapUIController>(null, "MapUI");
        map.publicBtnListController = Hud(canvas);
        map.storyBtn = Img(canvas, "StoryBtn");
        map.levelBtns = New<Transform>(canvas, "LevelBtns");
        // Returned in id order, so levels[i] has levelId i + 1.
        return Enumerable.Range(1, 5).Select(i =>
        {
            var level = New<LevelInfo>(map.levelBtns, "Level" + i);
            level.gameObject.AddComponent<Image>();
            level.levelId = i;
            return level;
        }).ToArray();
    }

    [Theory]
    [InlineData("LevelBtns/Level2", "Level_2")]
    [InlineData("Hud/Home", "HomePage")]
    [InlineData("StoryBtn", "StoryPage")]
    public void Map_opens_unlocked_levels_home_and_story(string tap, string scene)
    {
        GameData.Instance.setMaxAvailableId(2);
        var levels = Map();
        Run(1.5f);
        // With a maximum of 2, levels 1 and 2 are open and 3–5 are locked.
        Assert.Equal(new[] { false, false, true, true, true }, levels.Select(l => l.Locked));
        // Tapping locked level 4 must neither change the scene nor play "LvMap/4btn".
        Host.Click(levels[3].gameObject);   // locked
        Host.Click(Find("Level/CanvasUI/Hud/Home"));
        Confirm("btn_close");
        Run(2);
        Assert.Equal("Test", Scene);
        Assert.Null(Find("TopCanvas/ConfirmPopUp(Clone)"));
        // Time stops while an interstitial ad is shown and resumes when it is removed.
        PluginManager.Instance.RaiseAdShown(AdType.AdTypeInterstitialAds);
        Assert.Equal(0, Time.timeScale);
        PluginManager.Instance.RaiseAdRemoved(AdType.AdTypeInterstitialAds);
        Assert.Equal(1, Time.timeScale);

        Host.Click(Find("Level/CanvasUI/" + tap));
        if (tap == "Hud/Home")
            Confirm("btn_yes");
        RunUntil(() => Scene == scene);
        // Only the Level_2 tap sets level 2 and plays "LvMap/2btn" once; the other taps expect 1
        // and no such sound.
        Assert.Equal(scene == "Level_2" ? 2 : 1, GameData.Instance.CurrentLevelId);
        Assert.Equal(scene == "Level_2" ? 1 : 0, Count("LvMap/2btn"));
        Assert.Equal(0, Count("LvMap/4btn"));
    }

    [Theory]
    [InlineData(2, 2, 0, 3)]   // first level finished: the next one opens
    [InlineData(3, 3, 2, 4)]   // every third completion: rate us first
    [InlineData(3, 1, 0, 3)]   // an old level again: nothing more opens
    public void Back_from_a_finished_level_completes_it_and_unlocks_the_next(int max, int done, int before, int newMax)
    {
        var data = GameData.Instance;
        data.setMaxAvailableId(max);
        for (int i = 1; i <= before; i++)
            data.completeLevel(i, 1);
        // ToCompleteId marks the level just finished, and the map reads it when it starts.
        data.ToCompleteId = done;
        var rate = Host.NewPrefab("list_rateUS_Auto").AddComponent<RateUS>();
        rate.gameObject.AddComponent<ViewEffect>();
        rate.btnOk = Img(rate.transform, "Ok");
        rate.btnCancel = Img(rate.transform, "Cancel");
        var levels = Map();
        Run(1);
        // With two levels done before, finishing level 3 is the third completion. The rate popup
        // appears and the map keeps even level 1 locked until Ok is tapped.
        bool rated = before == 2;
        if (rated)
        {
            Assert.True(levels[0].Locked);   // the map waits for the rating
            Host.Click(Find("TopCanvas/list_rateUS_Auto(Clone)/Ok"));
        }
        Run(2);
        Assert.Equal(rated ? 1 : 0, PluginManager.Instance.internalSDk.RateUsCount);
        // Example: a maximum of 2 and done 2 give a new maximum of 3. ToCompleteId is cleared and
        // the finished level is saved as complete.
        Assert.Equal((newMax, 0, true), (data.MaxAvailableId, data.ToCompleteId, data.isLevelComplete(done)));
        Assert.Equal(newMax, levels.Count(l => !l.Locked));
        // The wand sound plays only when a new level actually opens.
        Assert.Equal(newMax > max ? 1 : 0, Count("UI/MagicWand"));
    }

    [Fact]
    public void Story_types_the_intro_turns_the_pages_then_goes_to_the_map()
    {
        Scenes();
        Transform canvas = BaseScene();
        var story = New<SkeletonAnimation>(null, "Story").gameObject.AddComponent<StoryAnimation>();
        story.storyCount = 3;
        story.story1AtlasAsset = Atlas();
        story.story2AtlasAsset = Atlas();
        story.nextStoryBtn = Img(canvas, "Next");
        var ui = New<StoryUIController>(null, "StoryUI");
        ui.storyAnimation = story;
        ui.shade = New<Image>(canvas, "Shade");
        ui.msg = New<Text>(canvas, "Msg");
        GameData.Instance.CurrentLevelId = 2;
        Run(1);
        // One second in, the intro sentence is still being typed.
        Typing(ui.msg, "Previously on Cheerleader's Revenge");
        Run(3);
        Assert.Equal("Previously on Cheerleader's Revenge", ui.msg.text);
        Assert.Equal(new[] { "LvStory/previouslycheerleader", "UI/typing", "LvStory/story1" }, Host.Sounds);
        for (int page = 2; page <= 3; page++)
        {
            // The second tap lands mid-turn and is ignored, so each page adds exactly one
            // "LvStory/book" and ends on its own story sound.
            Host.Click(story.nextStoryBtn);
            Host.Click(story.nextStoryBtn);   // the page is still turning
            Run(1.5f);
            Assert.Equal(page - 1, Count("LvStory/book"));
            Assert.Equal("LvStory/story" + page, Host.Sounds.Last());
        }
        // A tap on the last page goes to the map and resets both the current and to-complete ids
        // to 0.
        Host.Click(story.nextStoryBtn);
        RunUntil(() => Scene == "MapPage");
        Assert.Equal((0, 0), (GameData.Instance.CurrentLevelId, GameData.Instance.ToCompleteId));
    }

    [Fact]
    public void Ending_types_the_messages_with_voices_then_THE_END_then_the_map()
    {
        Scenes();
        Transform canvas = BaseScene();
        var end = New<NextAppControll>(canvas, "NextApp");
        end.msg = New<Text>(canvas, "Msg");
        // Each message is typed with "UI/typing" and then voiced by its clip, in order, before
        // "------THE END------" appears.
        end.voices = new[] { Resources.Load<AudioClip>("Voice/end1"), Resources.Load<AudioClip>("Voice/end2") };
        GameData.Instance.CurrentLevelId = 5;
        Run(1.5f);
        Typing(end.msg, "What is the best way to get revenge on an ex?");
        RunUntil(() => end.msg.text == "------THE END------");
        Assert.Equal(new[] { "UI/typing", "Voice/end1", "UI/typing", "Voice/end2" }, Host.Sounds);
        float shown = Time.time;
        RunUntil(() => SceneLoading.current != null);
        Assert.InRange(Time.time - shown, 3.9f, 4.2f);   // fades in for 1 s, stays 3 s
        RunUntil(() => Scene == "MapPage");
        Assert.Equal(0, GameData.Instance.ToCompleteId);
    }
}

/// <summary>A level whose start shows the book (as every level's Start does) and that talks on demand.</summary>
public class AppFlowLevel : UIController
{
    /// <summary>
    /// log records "init " from InitLevel and "start" from StartGame, so a test can tell whether
    /// and in what order the level started.
    /// </summary>
    public string log = "";
    public Action onStart;

    /// <summary>
    /// Base Start is not called; nothing runs at start except the supplied callback.
    /// </summary>
    protected override void Start() => onStart?.Invoke();

    protected override void InitLevel()
    {
        log += "init ";
        base.InitLevel();
    }

    /// <summary>
    /// Base StartGame is not called; this only marks that the level started.
    /// </summary>
    public override void StartGame() => log += "start";

    public void Book() => showBook(2, "Lv2/lv2story", 3, 0.5f);

    public void Talk(Action done, Action skip = null)
    {
        // Three queued entries: a right-side line, a sound-only laugh and a left-side line, played
        // in that order by PlayStoryTalk.
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Hi!", "Talk/hi", null, null, 0.5f, 1));
        storyTalk.Add(new StoryAnimationTalk("Talk/laugh", 0, 0.5f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Bye", "Talk/bye", null, null, 0, 1));
        PlayStoryTalk(true, done);
        if (skip != null)
            ShowSkip(skip);
    }
}

public class AppFlowLevelTests : AppFlowTest
{
    [Fact]
    public void Level_book_opens_with_its_voice_and_closing_it_starts_the_level()
    {
        BookPrefab();
        var level = Level<AppFlowLevel>(out _);
        level.onStart = level.Book;
        bool shown = false;
        // The book is made on the level's start, so the first 0.1 s must pass before LevelBook can
        // be found and subscribed.
        Run(0.1f);
        Find<LevelBook>().OnBookShow += () => shown = true;
        var events = Find<EventSystem>();
        Run(0.3f);
        // The voice has not started 0.4 s in, but by 1.9 s the sounds are the popup, the book and
        // then the voice.
        Assert.DoesNotContain("Lv2/lv2story", Host.Sounds);
        Run(1.5f);
        Assert.Equal(new[] { "UI/pop_up_open", "LvStory/book", "Lv2/lv2story" }, Host.Sounds);
        // While the book is open, the EventSystem is off and the level has neither been
        // initialised nor started.
        Assert.True(shown && !events.enabled && level.log == "");
        Host.MouseDown(Find("book(Clone)/Close"));
        Host.MouseDown(Find("book(Clone)/Close"));   // a second tap is not a second close
        Run(1.5f);
        Assert.Equal("init start", level.log);
        // The two presses give one button sound, and the close then runs InitLevel before
        // StartGame.
        Assert.Equal(1, Count("UI/button"));
        Assert.True(events.enabled && Find<LevelBook>() == null);
    }

    [Theory]
    [InlineData(2, "MapPage", 2)]
    [InlineData(5, "NextApp", 0)]
    public void All_tools_done_gives_a_reward_box_then_goes_on(int levelId, string next, int toComplete)
    {
        // Level 2 returns to the map with 2 to complete, while level 5 goes to NextApp with
        // nothing to complete.
        GameData.Instance.CurrentLevelId = levelId;
        Scenes();
        PresentViewPrefab("dress7");
        var level = Level<UIController>(out var tools, "Brush", "Comb");
        var stray = Tool<BaseTool>(null, "Stray");
        Run(0.1f);
        // A repeated finish of the same tool and a finish from an outside tool both count for
        // nothing: after 2 s there is no box and "UI/shiny" has played once.
        tools[0].finishTool();
        tools[0].finishTool();
        stray.finishTool();   // not one of the level's tools
        Run(2);
        Assert.Null(Find<PresentView>());
        Assert.Equal(1, Count("UI/shiny"));
        tools[1].finishTool();
        Run(1.5f);
        var present = Find<PresentView>();
        Assert.Same(level.uiCanvas, present.transform.parent);
        // The box view is parented to the level's canvas and plays "Show" exactly once.
        Assert.Equal("Show", present.animator.played.Single());
        // The builders give the boxes bare Buttons, so the click handlers are wired here as the
        // prefab's would be.
        foreach (var box in new[] { present.box1, present.box2, present.box3 })
            box.GetComponent<Button>().onClick.AddListener(() => present.OnClickBox(box));
        // The boxes stay non-interactable until the show animation ends, so this tap leaves
        // "dress7" locked.
        Host.Click(present.box1.gameObject);   // before the boxes are shown
        Assert.True(UnlockManager.instance.Islocked(UnlockManager.UnLockTime.UnLockOnce, "dress7", MiniShopController.ShopType.Tools));
        present.OnAnimComplete();   // the show animation's event
        Host.Click(present.box2.gameObject);
        Assert.False(UnlockManager.instance.Islocked(UnlockManager.UnLockTime.UnLockOnce, "dress7", MiniShopController.ShopType.Tools));
        // After 5 s the scene is still "Test"; the move to the next scene comes later.
        Run(5);
        Assert.Equal("Test", Scene);
        RunUntil(() => Scene == next);
        Assert.Equal(toComplete, GameData.Instance.ToCompleteId);
    }

    [Fact]
    public void HUD_opens_the_shop_and_the_checklist_skips_once_and_goes_home()
    {
        Scenes();
        Host.NewPrefab("ShopPopUp");
        var list = Host.NewPrefab("CheckListView").AddComponent<CheckListView>();
        list.content = list.transform;
        list.btnClose = Img(list.transform, "Close");
        list.checkItems = new[] { "A", "B" }.Select(n =>
        {
            var item = New<CheckListItem>(list.transform, n);
            item.item = New<Image>(item.transform, "Item");
            item.done = Img(item.transform, "Done");
            return item;
        }).ToList();
        var level = Level<UIController>(out var tools, "Brush", "Comb");
        var hud = level.publicBtnListController;
        Run(0.1f);
        // Only the second tool is finished, so the checklist shows [false, true].
        tools[1].finishTool();
        Host.Click(hud.btnShop);
        Assert.NotNull(Find("TopCanvas/ShopPopUp(Clone)"));
        Host.Click(hud.btnCheck);
        var view = CheckListView.instance;
        // A second tap while the list is open keeps the same instance.
        Host.Click(hud.btnCheck);   // one checklist at a time
        Run(1.5f);
        Assert.Same(view, CheckListView.instance);
        Assert.Equal(new[] { false, true }, view.checkItems.Select(i => i.done.activeSelf));
        Host.Click(view.btnClose);
        Run(1);
        Assert.Null(CheckListView.instance);
        // When InitCheckList runs on a HUD before its Start, the second tool's item keeps full
        // alpha.
        var early = Hud(level.uiCanvas);                    // filled before its Start: keeps its items
        early.InitCheckList(new System.Collections.Generic.List<BaseTool[]> { tools });
        Run(0.1f);
        Host.Click(early.btnCheck);
        Run(1.5f);
        Assert.Equal(1, CheckListView.instance.checkItems[1].item.color.a);
        Host.Click(CheckListView.instance.btnClose);
        Run(1);

        int skips = 0;
        hud.OnSkip += () => skips++;
        hud.ShowSkip();
        Run(1);
        // Two taps raise OnSkip only once.
        Host.Click(hud.btnSkip);
        Host.Click(hud.btnSkip);
        Assert.Equal(1, skips);
        Run(1);
        // From the HUD, Home goes to the map with no confirmation and clears ToCompleteId.
        Host.Click(hud.btnHome);
        RunUntil(() => Scene == "MapPage");
        Assert.Equal(0, GameData.Instance.ToCompleteId);
    }

    [Fact]
    public void Story_talk_plays_each_line_then_calls_back_and_skip_ends_it_once()
    {
        var level = Level<AppFlowLevel>(out _);
        level.leftTalkText = New<Text>(level.uiCanvas, "Left");
        level.rightTalkText = New<Text>(level.uiCanvas, "Right");
        int done = 0, skipped = 0;
        Run(0.1f);
        level.Talk(() => done++);
        // Traced timing: nothing plays by 0.4 s, "Hi!" shows on the right by 0.6 s, the laugh
        // comes by 1.6 s with both texts hidden, and "Bye" shows on the left by 2.2 s.
        Run(0.4f);
        Assert.Empty(Host.Sounds);
        Run(0.2f);
        Assert.Equal(("Talk/hi", "Hi!", true), (Host.Sounds.Last(), level.rightTalkText.text, level.rightTalkText.gameObject.activeSelf));
        Run(1);
        Assert.Equal("Talk/laugh", Host.Sounds.Last());
        Assert.False(level.rightTalkText.gameObject.activeSelf || level.leftTalkText.gameObject.activeSelf);
        Run(0.6f);
        Assert.Equal(("Talk/bye", "Bye", true), (Host.Sounds.Last(), level.leftTalkText.text, level.leftTalkText.gameObject.activeSelf));
        Assert.Equal(0, done);
        Run(1);
        // The done callback fires once, after the last line, and hides the left text.
        Assert.Equal(1, done);
        Assert.False(level.leftTalkText.gameObject.activeSelf);

        level.Talk(() => done++, () => skipped++);
        Run(1);
        Host.Click(level.publicBtnListController.btnSkip);
        Host.Click(level.publicBtnListController.btnSkip);
        Run(3);
        // A skip after 1 s calls only the skip callback (done stays 1). The laugh never plays a
        // second time, while "Talk/hi" has played once per talk.
        Assert.Equal((1, 1, 2, 1), (done, skipped, Count("Talk/hi"), Count("Talk/laugh")));
        Assert.False(level.rightTalkText.gameObject.activeSelf);
    }

    [Fact]
    public void Sound_plays_effects_music_and_background_and_nothing_while_off()
    {
        var audio = AudioManager.Instance;
        var clip = Resources.Load<AudioClip>("Snd/clip");
        // The second AudioSource on the AudioManager object is the one treated as background
        // music.
        var bg = audio.gameObject.GetComponents<AudioSource>()[1];
        // The clip effect is heard only after 0.6 s, and the empty path plays nothing.
        audio.PlaySoundEffect("Snd/a", 0.5f);
        audio.PlaySoundEffect(clip, 1, 0.5f);
        audio.PlaySoundEffect("");
        Assert.Equal(new[] { "Snd/a" }, Host.Sounds);
        Run(0.6f);
        Assert.Equal("Snd/clip", Host.Sounds.Last());
        // After 1.2 s the looping track still plays, while the one-shot has ended and its GUID
        // resolves to null.
        string loop = audio.PlayMusic("Snd/loop", 1, true), once = audio.PlayMusic(clip);
        audio.PlayBgMusic(clip);
        Run(1.2f);
        Assert.True(audio.GetMusicByGUID(loop).loop && audio.GetMusicByGUID(loop).isPlaying);
        Assert.Null(audio.GetMusicByGUID(once));   // ended
        // Stopping by path stops both tracks started from that path.
        string song = audio.PlayMusic("Snd/song"), song2 = audio.PlayMusic("Snd/song");
        audio.StopMusicByPath("Snd/song");
        Assert.Null(audio.GetMusicByGUID(song) ?? audio.GetMusicByGUID(song2));
        audio.StopMusicByGUID(loop);
        Assert.Null(audio.GetMusicByGUID(loop));
        loop = audio.PlayMusic("Snd/loop", 1, true);
        // StopAll(false) stops the tracked music but leaves the background source playing.
        audio.StopAll(false);
        Assert.Null(audio.GetMusicByGUID(loop));
        Assert.True(bg.isPlaying);   // background music goes on

        audio.PlaySoundEffect(clip, 1, 0.5f);
        GameData.Instance.setAudioOn(false);
        Host.Sounds.Clear();
        audio.PlaySoundEffect("Snd/a");
        loop = audio.PlayMusic("Snd/loop", 1, true);
        audio.PlayBgMusic(clip);
        Run(1);
        // Host.Sounds was cleared after the delayed effect was queued, and Run(1) spans its delay,
        // so the empty list also shows that the queued effect stays silent with audio off.
        Assert.Empty(Host.Sounds);
        Assert.False(audio.GetMusicByGUID(loop).isPlaying || bg.isPlaying);

        GameData.Instance.setAudioOn(true);
        BaseScene();
        ConfirmPrefab();
        bool? result = null;
        // The alert plays its open and close sounds and passes true to the callback when "btn_yes"
        // is tapped.
        ConfirmPopUpController.CreateAlert().Show("Sure?", r => result = r);
        Confirm("btn_yes");
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        Assert.True(result);
    }
}
