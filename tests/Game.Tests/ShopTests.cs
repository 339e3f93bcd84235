/*
 * Builds a small scene with the shop, mini shop, reward video, lock and present prefabs, drives
 * their buttons and the store and ad answers, and asserts which unlocks, events, alerts, sounds
 * and closings follow. Each test calls Scene first, because it sets top and subscribes the events
 * list to the four event_unlock_ messages. Until Pay or a Raise* call runs, nothing is paid and no
 * ad is shown, so the assertions made before them check the locked state. Purchases and Alerts
 * only accumulate during a test, so later assertions compare them against totals that include
 * earlier steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ShopType = MiniShopController.ShopType;
using Time_ = UnlockManager.UnLockTime;

/// <summary>D: shop, locks, rewarded video, rate us, present. The store answers unpaid and no ad is ready:
/// only the test's own Raise* calls on the stand-in pay.</summary>
public class ShopTests : GameTest
{
    static UnlockManager U => UnlockManager.instance;
    static PluginManager P => PluginManager.Instance;
    static List<string> Alerts => P.internalSDk.Alerts;
    /// <summary>
    /// Counts every host log line that starts with PurchaseById, so it rises once per purchase
    /// request and never falls; four pack clicks give 4.
    /// </summary>
    static int Purchases => Host.Logs.Count(l => l.StartsWith("PurchaseById"));
    /// <summary>
    /// True if any pack flag or the ad removal by purchase is set; a false value shows that no
    /// payment has taken effect yet.
    /// </summary>
    static bool AnyPack => U.isFullUnlocked || U.isToolsUnlocked || U.isLevelsUnlocked || U.isAdsUnlocked || P.IsAdRemovedByIAP;
    /// <summary>
    /// Scene's listeners fill this in arrival order with the bare suffix of each event_unlock_
    /// message, such as levels.
    /// </summary>
    readonly List<string> events = new List<string>();
    /// <summary>
    /// Scene sets this from the TopCanvas object; popups and reward videos are shown under it, so
    /// it is unset until Scene runs.
    /// </summary>
    Transform top;

    // What the scene holds, and the shop, lock and ad prefabs.
    Transform Scene()
    {
        Transform ui = BaseScene();
        top = GameObject.Find("TopCanvas").transform;
        New<Transform>(null, "GameLayer");
        Host.NewPrefab("BlockLayer").AddComponent<BlockLayer>();
        Host.NewPrefab("17unlock");
        Host.NewPrefab("RewardAds").AddComponent<RewardAds>();
        Popup<ShopController>("ShopPopUp", "btnClose", "btnFull", "btnTools", "btnLevels", "btnAds", "btnRestore");
        // Both badge images start inactive, so a Tools mini shop can show which of the two the
        // controller turns on.
        var mini = Popup<MiniShopController>("MiniShopPopUp", "btnClose", "btnFull", "btnMainShop", "btnDecorations", "btnLevels", "btnGetFree", "imgDecorations", "imgLevels");
        mini.imgDecorations.SetActive(false);
        mini.imgLevels.SetActive(false);
        // Each lambda captures its own loop value e, so event_unlock_tools adds tools; the
        // listeners are added again on every Scene call.
        foreach (string e in new[] { "full", "tools", "levels", "ads" })
            Messenger.AddListener("event_unlock_" + e, () => events.Add(e));
        return ui;
    }

    // A popup prefab: its script with a ViewEffect, each named GameObject field a child of that name.
    static T Popup<T>(string path, params string[] fields) where T : Component
    {
        GameObject prefab = Host.NewPrefab(path);
        T c = prefab.AddComponent<T>();
        prefab.AddComponent<ViewEffect>();
        // GetField finds only public fields of T, so a name that is not such a field gives null
        // and SetValue throws; each field gets a child Image named like it.
        foreach (string f in fields)
            typeof(T).GetField(f).SetValue(c, New<Image>(prefab.transform, f).gameObject);
        return c;
    }

    /// <summary>
    /// Raises a successful purchase for id, then runs the game by 1 so that closing popups and
    /// delayed handlers settle before the caller asserts.
    /// </summary>
    static void Pay(string id)
    {
        P.RaisePurchaseSuccess(id);
        Run(1);
    }

    /// <summary>
    /// Depends on top from Scene; the run of 1 lets the popup appear before the controller is
    /// looked up.
    /// </summary>
    ShopController OpenShop()
    {
        ShopController.ShowShop(top);
        Run(1);
        return Find<ShopController>();
    }

    [Fact]
    public void Main_shop_unlocks_only_what_the_store_paid_for()
    {
        Scene();
        ShopController shop = OpenShop();
        // All four pack buttons are clicked before any payment: each sends one request, and with
        // nothing paid nothing unlocks and no alert shows.
        foreach (GameObject b in new[] { shop.btnFull, shop.btnTools, shop.btnLevels, shop.btnAds })
            Host.Click(b);
        Run(1);
        Assert.Equal(4, Purchases);
        Assert.False(AnyPack);
        Assert.Empty(events);
        Assert.Empty(Alerts);
        // MaxAvailableId is 1 while unpaid; the levels payment below raises it to 5.
        Assert.Equal(1, GameData.Instance.MaxAvailableId);

        Pay(AppConfigs.Iapid_Levels);
        Assert.True(U.isLevelsUnlocked);
        Assert.False(U.isToolsUnlocked || U.isFullUnlocked);
        Assert.Equal(new[] { "levels" }, events);
        Assert.Equal(5, GameData.Instance.MaxAvailableId);
        // A click on a pack already owned shows the already-purchased alert and sends no request,
        // so Purchases stays 4; the thank-you alert before it came from the levels payment.
        Host.Click(shop.btnLevels);
        Assert.Equal(new[] { "Thank you for your purchase.", "You have already purchased this package!" }, Alerts);
        Assert.Equal(4, Purchases);

        // The full payment also sets ad removal and closes the shop; the destroyed controller
        // equals null under Unity's overloaded ==, and no view is left counted.
        Pay(AppConfigs.Iapid_Full);
        Assert.True(U.isFullUnlocked && P.IsAdRemovedByIAP);
        Assert.Equal(new[] { "levels", "full" }, events);
        Assert.True(shop == null);
        Assert.Equal(0, PopUpManager.Instance.getViewCount());
    }

    [Fact]
    public void Restore_needs_the_network_then_unlocks_each_owned_id()
    {
        Scene();
        ShopController shop = OpenShop();
        // With the network flag off, restore only alerts; with it on, the click alone unlocks
        // nothing until the store answers.
        PluginManager.netAvailable = false;
        Host.Click(shop.btnRestore);
        Assert.Equal(new[] { "Network is NOT available." }, Alerts);
        PluginManager.netAvailable = true;
        Host.Click(shop.btnRestore);
        Assert.False(AnyPack);
        Assert.Empty(events);

        // An unknown id sits among the owned ones: the events show that it is skipped and that the
        // known ids unlock in the order of the answer, with ads also setting ad removal.
        P.RaiseRestoreAnswer(new[] { AppConfigs.Iapid_Tools, "com.other.game", AppConfigs.Iapid_Ads, AppConfigs.Iapid_Levels });
        Assert.Equal(new[] { "tools", "ads", "levels" }, events);
        Assert.True(U.isToolsUnlocked && U.isAdsUnlocked && U.isLevelsUnlocked && P.IsAdRemovedByIAP);
        Assert.False(U.isFullUnlocked);
        // Full was not restored, yet with tools, levels and ads owned the full button alerts as
        // already bought and sends no request.
        Host.Click(shop.btnFull);
        Assert.Equal(0, Purchases);
        Assert.Equal("You have already purchased this package!", Alerts.Last());

        Host.Click(shop.btnClose);
        Run(1);
        Assert.True(shop == null);
        Assert.Contains("UI/pop_up_close", Host.Sounds);
        // With the shop closed, a full payment leaves the full pack locked, while in the first
        // test the same payment unlocked it with the shop open.
        Pay(AppConfigs.Iapid_Full);
        Assert.False(U.isFullUnlocked);
    }

    [Fact]
    public void Mini_shop_buys_its_item_opens_the_main_shop_or_gives_it_free_for_a_video()
    {
        Scene();
        int paid = 0, free = 0;
        // A Tools mini shop turns on the decorations badge only, and its decorations button, not
        // its levels button, sends the one request.
        MiniShopController tools = MiniShopController.ShowMiniShop(top, ShopType.Tools);
        tools.OnPurchaseSuccessAction += () => paid++;
        Run(1);
        Assert.True(tools.imgDecorations.activeSelf);
        Assert.False(tools.imgLevels.activeSelf);
        Host.Click(tools.btnLevels);
        Host.Click(tools.btnDecorations);
        Assert.Equal(1, Purchases);
        Assert.False(U.isToolsUnlocked);
        Assert.Equal(0, paid);
        // Paying for tools unlocks them, fires OnPurchaseSuccessAction once and destroys the mini
        // shop.
        Pay(AppConfigs.Iapid_Tools);
        Assert.True(U.isToolsUnlocked);
        Assert.Equal(1, paid);
        Assert.True(tools == null);

        MiniShopController levels = MiniShopController.ShowMiniShop(top, ShopType.Levels);
        levels.OnGetFree += () => free++;
        Run(1);
        // The first free tap without an ad leaves OnGetFree unfired and the popup open; the second
        // tap, followed by a watched reward (skipped false), fires OnGetFree once and closes it
        // without setting the levels pack.
        Host.Click(levels.btnGetFree);
        Run(1);
        Assert.Equal(0, free);
        Assert.True(levels != null);
        Host.Click(levels.btnGetFree);
        P.RaiseAdReward("level", 1, false);
        Run(1);
        Assert.Equal(1, free);
        Assert.True(levels == null);
        Assert.False(U.isLevelsUnlocked);

        MiniShopController more = MiniShopController.ShowMiniShop(top, ShopType.Levels);
        Run(1);
        // The main shop button closes the mini shop and opens the main shop in its place.
        Host.Click(more.btnMainShop);
        Run(1);
        Assert.True(more == null);
        Assert.NotNull(Find<ShopController>());
    }

    [Fact]
    public void Rewarded_video_closes_with_no_reward_without_an_ad_and_rewards_a_watched_one()
    {
        Scene();
        var rewards = new List<string>();
        // Show instantiates the RewardAds prefab under top and records each reward as item, count
        // and skipped flag joined, so coin, 2, false gives coin2False.
        RewardAds Show()
        {
            RewardAds r = UnityEngine.Object.Instantiate(Resources.Load<RectTransform>("RewardAds")).GetComponent<RewardAds>();
            r.OnReward += (item, n, skipped) => rewards.Add(item + n + skipped);
            r.transform.SetParent(top, false);
            return r;
        }
        // With no ad ready, the video popup destroys itself within 0.1, clears its static instance
        // and gives no reward.
        RewardAds none = Show();
        Run(0.1f);
        Assert.True(none == null);
        Assert.Null(RewardAds.instance);
        Assert.Empty(rewards);

        RewardAds ad = Show();
        // An interstitial shown and then removed leaves the time scale at 1; only a rewarded ad
        // pauses it to 0, and its reward restores it to 1.
        P.RaiseAdShown(AdType.AdTypeInterstitialAds);
        P.RaiseAdRemoved(AdType.AdTypeInterstitialAds);
        Assert.Equal(1, Time.timeScale);
        P.RaiseAdShown(AdType.AdTypeRewardedAds);
        Assert.Equal(0, Time.timeScale);
        P.RaiseAdReward("coin", 2, false);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(new[] { "coin2False" }, rewards);
        Run(0.1f);
        Assert.True(ad == null);
        // A second reward after the popup is gone adds nothing, so its handler does not outlive
        // it.
        P.RaiseAdReward("coin", 2, false);
        Assert.Single(rewards);
    }

    /// <summary>
    /// A draggable tool at x, with an img child as its default image, its own lock id and the lock
    /// sprite; the tests run a short step before calling lockTool.
    /// </summary>
    BaseTool Tool(Transform parent, string id, float x)
    {
        UGUIDrag drag = New<UGUIDrag>(parent, id, new Vector3(x, 0, 0));
        Image img = New<Image>(drag.transform, "img");
        BaseTool tool = drag.gameObject.AddComponent<BaseTool>();
        tool.tool_default_Image = img;
        tool.lockId = id;
        tool.lockSprite = Resources.Load<Sprite>("lock");
        return tool;
    }

    [Fact]
    public void Locked_tool_cannot_be_dragged_and_unlocks_by_video_or_purchase()
    {
        Transform ui = Scene();
        BaseTool a = Tool(ui, "cake_a", -2), b = Tool(ui, "cake_b", 0), c = Tool(ui, "cake_c", 2);
        Run(0.1f);
        // a and b lock as Tools and c as Levels; a drag on locked a leaves it at x -2, and each
        // locked tool gets a lockImg child.
        a.lockTool(ShopType.Tools);
        b.lockTool(ShopType.Tools);
        c.lockTool(ShopType.Levels);
        Host.Drag(a.gameObject, new Vector3(1, 2, 0));
        Assert.Equal(-2, a.transform.position.x);
        Assert.True(a.isToolLocked && b.isToolLocked && c.isToolLocked);
        Assert.NotNull(a.transform.Find("lockImg"));

        // A tap on a locked tool opens a reward video; a skipped reward keeps the lock, and a
        // watched one removes it and its lockImg and saves an in-time unlock for cake_a alone.
        Host.Click(a.gameObject);
        Assert.NotNull(Find<RewardAds>());
        P.RaiseAdReward("tool", 1, true);
        Run(0.1f);
        Assert.True(a.isToolLocked);
        Host.Click(a.gameObject);
        P.RaiseAdReward("tool", 1, false);
        Run(0.1f);
        Assert.False(a.isToolLocked);
        Assert.Null(a.transform.Find("lockImg"));
        Assert.False(U.Islocked(Time_.UnLockInTime, "cake_a", ShopType.Tools));
        Assert.True(U.Islocked(Time_.UnLockInTime, "cake_b", ShopType.Tools));
        Host.BeginDrag(a.gameObject);
        Host.DragTo(a.gameObject, new Vector3(1, 2, 0));
        // Once a is unlocked it follows the drag, checked to two decimals.
        Assert.Equal(1, a.transform.position.x, 2);
        Host.EndDrag(a.gameObject);

        // c, locked as Levels, opens a mini shop whose levels purchase unlocks c but leaves b,
        // which is locked as Tools.
        Host.Click(c.gameObject);
        Run(1);
        Host.Click(Find<MiniShopController>().btnLevels);
        Pay(AppConfigs.Iapid_Levels);
        Assert.False(c.isToolLocked);
        Assert.True(b.isToolLocked);
        Host.Click(OpenShop().btnTools);
        Pay(AppConfigs.Iapid_Tools);
        Assert.False(b.isToolLocked);
        // After the tools purchase, a tool that is locked as Tools for the first time stays
        // unlocked, so an owned pack covers each of its ids.
        BaseTool d = Tool(ui, "cake_d", 1);
        Run(0.1f);
        d.lockTool(ShopType.Tools);
        Assert.False(d.isToolLocked);
    }

    [Fact]
    public void A_video_unlock_lasts_a_day_a_present_gift_for_good()
    {
        Transform ui = Scene();
        BaseTool a = Tool(ui, "cake_a", 0);
        Run(0.1f);
        a.lockTool(ShopType.Tools);
        Host.Click(a.gameObject);
        P.RaiseAdReward("tool", 1, false);
        // cake_g gets a one-time unlock, and the in-time stamp of cake_a is rewritten as UTC ticks
        // from 25 hours ago, so a new cake_a locks again while cake_g stays open.
        U.SaveUnlock(Time_.UnLockOnce, "cake_g");
        PlayerPrefs.SetString("unlock_in_time_cake_a", DateTime.UtcNow.AddHours(-25).Ticks.ToString());
        BaseTool again = Tool(ui, "cake_a", 1), gift = Tool(ui, "cake_g", 2);
        Run(0.1f);
        again.lockTool(ShopType.Tools);
        gift.lockTool(ShopType.Tools);
        Assert.True(again.isToolLocked);
        Assert.False(gift.isToolLocked);
    }

    [Fact]
    public void Scene_lock_stays_until_a_video_or_a_levels_or_full_purchase()
    {
        Scene();
        GameObject prefab = Host.NewPrefab("SceneLocked");
        Image mask = New<Image>(prefab.transform, "mask");
        Button btn = New<Button>(prefab.transform, "btnLock");
        SceneLockedController sc = prefab.AddComponent<SceneLockedController>();
        sc.mask = mask;
        sc.btnLock = btn.transform;
        int removed = 0;
        // Show is called twice for one id and Instance is taken afterwards; removed still rises by
        // one per unlock. The lock button is wired by hand, and the run of 2 lets the lock and its
        // mini shop appear.
        SceneLockedController Show(string id)
        {
            SceneLockedController.Show(id, null, () => removed++);
            SceneLockedController.Show(id, null, () => removed++);
            SceneLockedController c = SceneLockedController.Instance;
            c.btnLock.GetComponent<Button>().onClick.AddListener(c.OnClickLock);
            Run(2);
            return c;
        }
        MiniShopController Mini() => Find<MiniShopController>();

        SceneLockedController l3 = Show("Level_3");
        // The mask appears at alpha 0.7; a skipped reward closes the mini shop but keeps both the
        // lock and the level locked, and a tap on the lock opens the mini shop again.
        Assert.Equal(0.7f, l3.mask.color.a, 2);
        Host.Click(Mini().btnGetFree);
        P.RaiseAdReward("level", 1, true);
        Run(1);
        Assert.Null(Mini());
        Assert.True(l3 != null);
        Assert.True(U.Islocked(Time_.UnLockInTime, "Level_3", ShopType.Levels));
        Host.Click(l3.btnLock.gameObject);
        Run(1);
        Host.Click(Mini().btnGetFree);
        // A watched reward removes the lock once and unlocks Level_3 alone; Level_4 stays locked.
        P.RaiseAdReward("level", 1, false);
        Run(1);
        Assert.Equal(1, removed);
        Assert.True(l3 == null);
        // The KeyUnlock sounds are counted first, so the dispatch below can show that no further
        // sound played.
        int unlocks = Host.Sounds.Count(s => s == "UI/KeyUnlock");
        Messenger.DispatchEvent("event_unlock_level");   // the removed lock listens no more
        Assert.Equal(unlocks, Host.Sounds.Count(s => s == "UI/KeyUnlock"));
        Assert.False(U.Islocked(Time_.UnLockInTime, "Level_3", ShopType.Levels));
        Assert.True(U.Islocked(Time_.UnLockInTime, "Level_4", ShopType.Levels));

        // A levels purchase and then a full purchase each remove the lock currently shown, which
        // brings removed to 2 and then 3.
        Show("Level_4");
        Host.Click(Mini().btnLevels);
        Pay(AppConfigs.Iapid_Levels);
        Assert.Equal(2, removed);
        Show("Level_5");
        Host.Click(Mini().btnFull);
        Pay(AppConfigs.Iapid_Full);
        Assert.Equal(3, removed);
        Assert.Null(SceneLockedController.Instance);
        // A lock shown again, followed by event_unlock_levels after a short step, is removed too,
        // so removed reaches 4.
        SceneLockedController.Show("Level_5", null, () => removed++);
        Run(0.1f);
        Messenger.DispatchEvent("event_unlock_levels");   // e.g. a restore answer while the lock still comes in
        Run(1);
        Assert.Equal(4, removed);
    }

    [Fact]
    public void Rate_us_cancel_on_auto_shows_the_click_variant_whose_OK_rates()
    {
        Scene();
        Popup<RateUS>("list_rateUS_Auto", "btnOk", "btnCancel");
        Popup<RateUS>("list_rateUS_Click", "btnOk", "btnCancel");
        int closed = 0;
        // Cancelling the auto variant opens the click variant in its place, with neither the close
        // callback nor a rating.
        RateUS.ShowRateUS(top, RateUS.RateUSType.ByAuto, () => closed++);
        Run(1);
        Host.Click(Find<RateUS>().btnCancel);
        Run(1);
        RateUS click = Find<RateUS>();
        Assert.Equal("list_rateUS_Click(Clone)", click.name);
        Assert.Equal(0, closed + P.internalSDk.RateUsCount);
        // OK is clicked twice but rates once and calls the callback once, leaving no popup and no
        // counted view.
        Host.Click(click.btnOk);
        Host.Click(click.btnOk);
        Run(1);
        Assert.Equal(1, P.internalSDk.RateUsCount);
        Assert.Equal(1, closed);
        Assert.Null(Find<RateUS>());
        Assert.Equal(0, PopUpManager.Instance.getViewCount());

        // Cancelling the click variant closes it and calls the callback, without rating.
        RateUS.ShowRateUS(top, RateUS.RateUSType.ByClick, () => closed++);
        Run(1);
        Host.Click(Find<RateUS>().btnCancel);
        Run(1);
        Assert.Equal(2, closed);
        Assert.Equal(1, P.internalSDk.RateUsCount);
        Assert.Null(Find<RateUS>());
    }

    [Fact]
    public void Present_opens_one_box_after_the_show_and_keeps_its_reward()
    {
        Transform ui = Scene();
        SceneLoadingPrefab();
        string[] ids = { "gift_a", "gift_b", "gift_c" };
        PresentViewPrefab(ids);
        // Level_2 is inactive when UIController is added, so Unity does not run its Awake before
        // uiCanvas is set.
        GameObject level = new GameObject("Level_2");
        level.SetActive(false);
        UIController controller = level.AddComponent<UIController>();
        controller.uiCanvas = ui;
        GameData.Instance.CurrentLevelId = 2;
        int done = 0;

        // levelDone shows the present view; the box buttons are wired to OnClickBox by hand
        // because the prefab holds no listeners.
        controller.levelDone();
        PresentView view = Find<PresentView>();
        view.OnComplete += () => done++;
        foreach (Image b in new[] { view.box1, view.box2, view.box3 })
            b.GetComponent<Button>().onClick.AddListener(() => view.OnClickBox(b));
        Run(1);
        Assert.Equal(new[] { "Show" }, view.animator.played);
        // A box clicked while Show plays opens nothing; after OnAnimComplete only the first click
        // opens box2, and the box3 click is ignored.
        Host.Click(view.box2.gameObject);
        Assert.All(ids, id => Assert.True(U.Islocked(Time_.UnLockOnce, id, ShopType.Tools)));
        view.OnAnimComplete();
        Host.Click(view.box2.gameObject);
        Host.Click(view.box3.gameObject);
        Run(1);
        Assert.Equal("PresentView/box2_open", view.box2.sprite.name);
        Assert.Equal("box3", view.box3.sprite.name);
        // Exactly one gift id is unlocked for good, and the reward image shows that gift's
        // texture.
        Assert.Single(ids, id => !U.Islocked(Time_.UnLockOnce, id, ShopType.Tools));
        Assert.Contains(ids, id => view.reward.sprite.texture.name == "Rewards/" + id + ".png");
        // OnComplete has not fired 4 after opening but has by 6; by then ToCompleteId is 2 and the
        // view is destroyed.
        Run(3);
        Assert.Equal(0, done);
        Run(2);
        Assert.Equal(1, done);
        Assert.Equal(2, GameData.Instance.ToCompleteId);
        Assert.True(view == null);
    }
}
