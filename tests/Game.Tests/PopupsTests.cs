using System.Collections.Generic;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static BasePageManager;

/// <summary>Builders shared by the popup and helper tests (E1–E10).</summary>
public abstract class PopupsTest : GameTest
{
    protected static void Near(float e, float a, float d = 0.01f) => Assert.InRange(a, e - d, e + d);

    protected static void Near(Vector3 e, Vector3 a, float d = 0.01f) => Assert.InRange((a - e).magnitude, 0, d);

    protected static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    protected static GameObject Find(Component c, string path) => c.transform.Find(path).gameObject;

    protected static Asset Res(string path, AssetType type, AssetPath folder = AssetPath.Resources) =>
        new Asset { path = path, type = type, folder = folder };

    /// <summary>A popup prefab: the root with the ViewEffect and a "Content" holding the buttons named.</summary>
    protected static GameObject PopUpPrefab(string path, params string[] buttons)
    {
        GameObject prefab = Host.NewPrefab(path);
        prefab.AddComponent<ViewEffect>();
        Transform content = New<Transform>(prefab.transform, "Content");
        foreach (string b in buttons)
            New<Image>(content, b);
        return prefab;
    }

    /// <summary>A BasePopUp prefab (container above the screen, mask, one button) and the BlockLayer it shows.</summary>
    protected static BasePopUp BasePopUpPrefab(string path)
    {
        Host.NewPrefab("BlockLayer").AddComponent<BlockLayer>();
        GameObject prefab = Host.NewPrefab(path);
        var p = prefab.AddComponent<BasePopUp>();
        p.container = New<RectTransform>(prefab.transform, "Container");
        p.mask = New<Image>(prefab.transform, "Mask");
        p.animDisables = new Graphic[] { New<Image>(p.container, "Buy") };
        return p;
    }

    protected static List<string> Log<T>(T o, params string[] events)
    {
        var log = new List<string>();
        foreach (string e in events)
            typeof(T).GetEvent(e).AddEventHandler(o, (System.Action)(() => log.Add(e)));
        return log;
    }

    protected static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
}

public class PopupsConfirmAlertTests : PopupsTest
{
    [Fact]
    public void E1_ConfirmPopUp_yes_or_no_calls_back_once_after_the_close_effect()
    {
        BaseScene();
        GameObject prefab = PopUpPrefab("ConfirmPopUp", "btn_yes", "btn_close");
        prefab.AddComponent<ConfirmPopUpController>().txtInfo = New<Text>(prefab.transform, "Info");
        foreach (bool yes in new[] { true, false })
        {
            var answers = new List<bool>();
            var popUp = ConfirmPopUpController.CreateAlert();
            popUp.Show("Go home?", answers.Add);
            Run(0.5f);
            Assert.Equal(("Go home?", Vector3.one), (popUp.txtInfo.text, popUp.transform.localScale));
            Assert.Equal(1, PopUpManager.Instance.getViewCount());
            Host.Click(Find(popUp, yes ? "Content/btn_yes" : "Content/btn_close"));
            Host.Click(Find(popUp, yes ? "Content/btn_close" : "Content/btn_yes"));   // second tap: ignored
            Assert.Empty(answers);
            Run(0.5f);
            Assert.Equal(new[] { yes }, answers);
            Assert.True(popUp == null);
            Assert.Equal(0, PopUpManager.Instance.getViewCount());
        }
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close", "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        NoExceptions();
    }

    [Fact]
    public void E2_AlertPopUp_shows_its_text_and_closes_once()
    {
        New<Canvas>(null, "Canvas");
        GameObject prefab = PopUpPrefab("AlertPopUp", "ButtonClose");
        prefab.AddComponent<AlertPopUp>().txtInfo = New<Text>(prefab.transform, "Info");
        var alert = AlertPopUp.CreateAlert();
        alert.Show("Thank you!");
        Run(0.5f);
        Assert.Equal(("Thank you!", Vector3.one), (alert.txtInfo.text, alert.transform.localScale));
        Host.Click(Find(alert, "Content/ButtonClose"));
        Host.Click(Find(alert, "Content/ButtonClose"));
        Run(0.5f);
        Assert.True(alert == null);
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        NoExceptions();
    }
}

public class PopupsViewTests : PopupsTest
{
    [Fact]
    public void E3_BasePopUp_waits_for_the_page_preload_then_animates_in_and_Close_animates_out_and_destroys()
    {
        Transform ui = BaseScene();
        var page = New<PreLoadResourcesManager>(null, "Page");
        page.preLoadTextures = new[] { Res("Map/bg", AssetType.Sprite), Res("map/road.png", AssetType.Texture2D, AssetPath.StreamingAssets) };
        BasePopUp prefab = BasePopUpPrefab("ShopTest");
        prefab.container.anchoredPosition = new Vector2(0, 1200);
        prefab.preLoadTextures = new[] { Res("Shop/icons", AssetType.Sprites) };
        var popUp = BasePopUp.Show<BasePopUp>("ShopTest");
        popUp.checkViewLoaded = page;
        var log = new List<string>();
        popUp.onStartEvent.AddListener(() => log.Add("start"));
        popUp.onShowEvent.AddListener(() => log.Add("show"));
        popUp.onCloseEvent.AddListener(() => log.Add("close"));
        Host.Frame(3);
        Assert.Empty(log);                                  // the page is still loading
        Assert.False(popUp.animDisables[0].raycastTarget);
        Run(1.5f);
        Assert.True(page.loadedSprite.ContainsKey("Map/bg") && cachedTexture2D.ContainsKey("map/road.png"));
        Assert.True(popUp.loadedTexture2D.ContainsKey("Shop/icons"));
        Assert.Equal(new[] { "start", "show" }, log);
        Assert.Equal((0f, true), (popUp.container.anchoredPosition.y, popUp.animDisables[0].raycastTarget));
        Assert.Same(ui, popUp.transform.parent);
        popUp.Close();
        Host.Frame(2);
        Assert.NotNull(Object.FindObjectOfType<BlockLayer>());
        Run(2);
        Assert.True(popUp == null);
        Assert.Null(Object.FindObjectOfType<BlockLayer>());
        Assert.Equal(new[] { "start", "show", "close" }, log);
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        NoExceptions();
    }

    [Fact]
    public void E3_BasePopUp_of_Scale_type_grows_out_of_its_button_and_shrinks_back_into_it()
    {
        BaseScene();
        BasePopUp prefab = BasePopUpPrefab("Mini");
        prefab.animType = BasePopUp.AnimType.Scale;
        prefab.container.localScale = Vector3.zero;
        Transform button = New<Transform>(null, "Lock", new Vector3(3, -2, 0));
        var popUp = BasePopUp.Show<BasePopUp>("Mini", button);
        Vector3 closedAt = Vector3.one, closedScale = Vector3.one;
        popUp.onCloseEvent.AddListener(() => (closedAt, closedScale) = (popUp.container.position, popUp.container.localScale));
        Run(1.2f);
        Near(Vector3.zero, popUp.container.position);
        Near(Vector3.one, popUp.container.localScale);
        popUp.Close();
        Run(2);
        Assert.Equal((button.position, Vector3.zero), (closedAt, closedScale));
    }

    [Fact]
    public void E4_PopView_zooms_in_from_a_point_and_HidePopView_closes_it_on_mouse_up()
    {
        var view = New<PopView>(null, "View");
        view.content = New<Transform>(view.transform, "Content", new Vector3(1, 1, 0));
        New<HidePopView>(view.transform, "Close").popView = view;
        view.gameObject.SetActive(false);
        var log = Log(view, "OnShow", "OnShowEnd", "OnClose", "OnCloseEnd");
        view.show(new Vector3(-3, -2, 0));
        view.show(Vector3.zero);                            // already showing: ignored
        Assert.Equal((new Vector3(-3, -2, 0), Vector3.zero), (view.content.position, view.content.localScale));
        Run(1);
        Assert.True(view.isShow && view.gameObject.activeSelf);
        Assert.Equal((new Vector3(1, 1, 0), Vector3.one), (view.content.position, view.content.localScale));
        Host.MouseUp(Find(view, "Close"));
        Run(1);
        Assert.False(view.isShow || view.gameObject.activeSelf);
        Assert.Equal(new[] { "OnShow", "OnShowEnd", "OnClose", "OnCloseEnd" }, log);
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        NoExceptions();
    }

    [Fact]
    public void E4_PopView_with_a_preload_zooms_in_once_loaded_and_hides_through_its_hide_start_scale()
    {
        var view = New<PopView>(null, "Cake");
        view.content = New<Transform>(view.transform, "Content");
        view.preload = view.gameObject.AddComponent<PreLoadResourcesManager>();
        view.preload.preLoadTextures = new[] { Res("Cake/cream", AssetType.Sprite) };
        view.hideStartScale = Vector3.one * 1.2f;
        view.gameObject.SetActive(false);
        var log = Log(view, "OnShow", "OnCloseEnd");
        view.show(Vector3.zero);
        Host.Frame(3);
        Assert.Empty(log);
        Run(1);
        Assert.True(view.preload.isAllready && view.preload.loadedSprite.ContainsKey("Cake/cream"));
        view.hide();
        Run(0.2f);
        Near(1.2f, view.content.localScale.x);
        Run(0.6f);
        Assert.Equal(new[] { "OnShow", "OnCloseEnd" }, log);
    }
}

public class PopupsEffectTests : PopupsTest
{
    [Fact]
    public void E5_ScaleEffect_enters_loops_or_enters_then_loops_after_its_delay()
    {
        var fx = new List<ScaleEffect>();
        for (var type = ScaleEffect.ScaleType.None; type <= ScaleEffect.ScaleType.EnterAndLoop; type++)
        {
            fx.Add(New<ScaleEffect>(null, type.ToString()));
            (fx[(int)type].scaleType, fx[(int)type].scaleFrom, fx[(int)type].delay) = (type, 0.5f, 0.2f);
        }
        Run(0.1f);
        Assert.All(fx, e => Assert.Equal(Vector3.zero, e.transform.localScale));
        foreach (float[] at in new[] { new[] { 1.1f, 0, 1, 0.5f, 1 }, new[] { 0.5f, 0, 1, 1, 0.5f } })
        {
            Run(at[0]);                                     // 1.2 s and 1.7 s
            for (int i = 0; i < 4; i++)
                Near(at[i + 1], fx[i].transform.localScale.x, 0.06f);
        }
    }

    [Fact]
    public void E5_ViewEffect_and_UIEffect_show_and_disappear_with_their_events_on_event_ui_disappear_effect()
    {
        var log = new List<string>();
        Effect[] fx = { New<ViewEffect>(null, "View"), New<UIEffect>(null, "UI"), New<ViewEffect>(null, "Kept") };
        fx[1].delay = 0.4f;
        fx[2].showDisAppearEffect = false;
        string[] events = { "OnShowStart", "OnShowEnd", "OnDisAppearStart", "OnDisAppearEnd" };
        foreach (Effect e in fx)
            for (int i = 0; i < 4; i++)
            {
                string n = e.name + i;
                typeof(Effect).GetEvent(events[i]).AddEventHandler(e, (System.Action)(() => log.Add(n)));
            }
        Run(1.2f);
        Assert.All(fx, e => Assert.Equal(Vector3.one, e.transform.localScale));
        Effect.DisAppearUI();
        Run(1);
        Assert.True(fx[0] == null);                         // a popup's effect removes the popup
        Assert.False(fx[1].gameObject.activeSelf);          // a scene UI's effect hides it
        Assert.True(fx[2].gameObject.activeSelf);
        fx[1].show();
        Run(1);
        Assert.True(fx[1].gameObject.activeSelf && fx[1].transform.localScale == Vector3.one);
        Assert.Equal("View0 Kept0 View1 Kept1 UI0 UI1 View2 UI2 View3 UI3 UI0 UI1", string.Join(" ", log));
    }
}

public class PopupsBlockReplayTests : PopupsTest
{
    [Fact]
    public void E6_BlockLayer_Show_Remove_after_a_delay_and_PopUpManager_add_remove_count()
    {
        Host.NewPrefab("BlockLayer").AddComponent<BlockLayer>();
        BlockLayer.Remove();                                // nothing shown yet: nothing happens
        BlockLayer.Show();
        Host.Frame();
        BlockLayer.Remove(0.5f);
        Run(0.4f);
        Assert.NotNull(Object.FindObjectOfType<BlockLayer>());
        Run(0.2f);
        Assert.Null(Object.FindObjectOfType<BlockLayer>());

        var log = new List<string>();
        PopUpManager m = PopUpManager.Instance;
        m.OnAdded += v => log.Add("+" + v.name);
        m.OnRemoved += v => log.Add("-" + v.name);
        Transform a = New<Transform>(null, "a"), b = New<Transform>(null, "b");
        m.addView(a);
        m.addView(b);
        m.removeView(a);
        m.removeView(a);                                    // not there any more: no event
        Assert.Equal(1, m.getViewCount());
        m.removeAll();
        Assert.Equal(0, m.getViewCount());
        Assert.Equal(new[] { "+a", "+b", "-a" }, log);
    }

    [Fact]
    public void E6_ReplayController_tap_hides_the_button_and_Replay_reloads_the_level()
    {
        Host.Reset("Level_2");
        BaseScene();
        SceneLoadingPrefab();
        var button = New<Image>(null, "Replay").gameObject.AddComponent<ReplayController>();
        int replays = 0;
        button.OnClickReplay += () => replays++;
        button.showReplayBtn();
        Run(0.7f);
        Near(0, button.transform.localPosition.y);
        Host.Click(button.gameObject);
        button.replay();                                    // hidden already: nothing more
        Assert.Equal((1, false), (replays, button.gameObject.activeSelf));
        Assert.Equal(new[] { "UI/button36" }, Host.Sounds);
        var level = New<UIController>(null, "Level_2");
        level.enabled = false;
        New<Replay>(null, "ReplayLevel").uiController = level;
        var loaded = new List<string>();
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (s, _) => loaded.Add(s.name);
        Host.MouseDown(GameObject.Find("ReplayLevel"));
        RunUntil(() => loaded.Count > 0, 6);
        Assert.Equal(new[] { "Level_2" }, loaded);
        Assert.True(button == null && level == null);
        NoExceptions();
    }
}

public class PopupsPlateProgressTests : PopupsTest
{
    static Sprite Art(float w) => Sprite.Create(new Texture2D((int)(w * 100), 100), new Rect(0, 0, w * 100, 100), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);

    [Fact]
    public void E7_Plate_slides_in_takes_sprites_up_to_its_capacity_and_slides_out_empty()
    {
        BaseScene();
        var bg = New<SpriteRenderer>(null, "Plate", new Vector3(-6.12f, -3, 0));
        bg.sprite = Art(2);                                 // 2 units wide: in at -5.12 + 1 + 0.5, out at -6.12
        var plate = bg.gameObject.AddComponent<Plate>();
        plate.emptySprite = New<SpriteRenderer>(plate.transform, "Empty").transform;
        plate.spritesLayer = New<Transform>(plate.transform, "Sprites");
        plate.capacy = 2;
        plate.showSetSpriteEffect = true;
        int shows = 0, set = 0;
        plate.OnShowPlate.AddListener(() => shows++);
        Host.Frame();
        plate.showPlate();
        plate.showPlate();
        Run(1);
        Assert.True(plate.isShowEnd);
        Near(-3.62f, plate.transform.position.x);
        Sprite[] art = { Art(0.5f), Art(0.6f), Art(0.7f) };
        foreach (Sprite a in art)                           // the third is one too many
        {
            plate.setSpriteInPlate(a, () => set++);
            Run(0.6f);
        }
        Assert.Equal((2, 2, 1), (set, plate.spritesLayer.childCount, shows));
        Transform second = plate.spritesLayer.GetChild(1);
        Assert.Same(art[1], second.GetComponent<SpriteRenderer>().sprite);
        Near(new Vector3(-3.62f - 1 + 4 / 3f, -3, 0), second.position);
        Near(0, second.localEulerAngles.z);
        Assert.Contains("more than plate capacy--->", Host.Logs);
        plate.hidePlate();
        Run(1.1f);
        Near(-6.12f, plate.transform.position.x);
        Assert.Equal(0, plate.spritesLayer.childCount);
    }

    [Fact]
    public void E8_Progressor_fills_clamped_to_0_100_horizontally_or_vertically()
    {
        var progressor = New<Progressor>(null, "Progressor");
        Transform bar = progressor.progressBar = New<Transform>(progressor.transform, "Bar");
        progressor.reset();
        Assert.Equal(new Vector3(0, 1, 1), bar.localScale);
        progressor.setProgress(40);
        Run(0.6f);
        Near(0.4f, bar.localScale.x);
        progressor.setProgress(150);
        Run(0.6f);
        Near(1, bar.localScale.x);
        progressor.progressorType = Progressor.ProgressorType.Vertical;
        progressor.reset();
        progressor.setProgress(-10);
        Run(0.6f);
        Assert.Equal(new Vector3(1, 0, 1), bar.localScale);
    }

    [Fact]
    public void E8_ProgressBar_Lv1_and_Lv2_fill_step_by_step_and_finish_once()
    {
        var lv1 = New<ProgressBar_Lv1>(null, "Lv1");
        var mask1 = New<RectTransform>(lv1.transform, "Mask");
        Set(lv1, "mask", mask1);
        var lv2 = New<ProgressBar_Lv2>(null, "Lv2");
        Transform mask2 = New<Transform>(lv2.transform, "Mask");
        Set(lv2, "mask", mask2);
        int done1 = 0, done2 = 0;
        lv1.OnFinish += () => done1++;
        lv2.OnFinish += () => done2++;
        lv1.InitBar(3);
        lv2.InitBar(2);
        Assert.Equal(new Vector2(-720, -54), mask1.anchoredPosition);
        lv2.UpdateBar(false);                               // a bomb at 0 stays at 0
        for (int i = 1; i <= 4; i++)                        // the fourth is past the end
        {
            lv1.UpdateBar();
            Run(0.4f);
            Near(-720 + 160 * System.Math.Min(i, 3), mask1.anchoredPosition.x);
        }
        Assert.Equal((-2.6f, 0), (mask2.localPosition.y, lv2.curPregressNum));
        lv2.UpdateBar(true);                                // two quick hits: full, the bomb after is too late
        lv2.UpdateBar(true);
        lv2.UpdateBar(false);
        Run(0.4f);
        Near(2.6f, mask2.localPosition.y);
        Assert.Equal((true, 1, 1), (lv2.isFinished, done1, done2));
        Assert.Equal(3, Host.Sounds.FindAll(s => s == "Lv2/mouseclick").Count);
    }
}

public class PopupsHintTests : PopupsTest
{
    [Fact]
    public void E9_FingerTips_moves_along_its_tips_path_or_scale_and_goes_after_its_loops()
    {
        Transform ui = BaseScene();
        Host.NewPrefab("fingerTips").AddComponent<FingerTips>();
        FingerTips tip = FingerTips.Create(), path = FingerTips.Create(ui), scale = FingerTips.Create(), still = FingerTips.Create();
        tip.showTips(new Vector3(-1, 0, 0), new Vector3(1, 0, 0), 0.5f, 2);
        path.showTips(new[] { Vector3.zero, Vector3.right, new Vector3(1, 1, 0) }, 1, 1);
        scale.showScale(new Vector3(2, 2, 0), Vector3.one, Vector3.one * 0.7f, 0.3f);
        still.showTips(new[] { Vector3.one }, 1, 1);        // a path needs two points: nothing
        Assert.Same(ui, tip.transform.parent);
        Run(0.5f);
        Near(Vector3.right, path.transform.localPosition, 0.06f);
        Run(0.55f);
        Assert.True(tip == null && path == null);
        Assert.Equal(new Vector3(2, 2, 0), scale.transform.position);
        Assert.InRange(scale.transform.localScale.x, 0.69f, 1.01f);
        Run(1);
        Assert.True(scale != null && still != null);
    }

    [Fact]
    public void E9_Indicators_show_ToolTips_arrows_in_8_directions_and_remove_them()
    {
        BaseScene();
        var indicators = New<Indicators>(null, "Indicators");
        Transform t = indicators.transform;
        indicators.showIndicator(Vector3.zero, "none");     // no arrow prefab yet: nothing
        indicators.tipsPrefab = Host.NewPrefab("tips").AddComponent<ToolTips>();
        for (var d = ToolTips.Direction.FACE_TOP; d <= ToolTips.Direction.FACE_TOP_LEFT; d++)
            indicators.showIndicator(Vector3.zero, d.ToString(), d);
        // by position: far left middle, far top right, near the centre below left
        foreach (Vector3 p in new[] { new Vector3(-4, 0, 0), new Vector3(4, 3, 0), new Vector3(-0.5f, -0.5f, 0) })
            indicators.showIndicator(p, "auto");
        float[] angles = { 180, 0, 270, 90, 135, 45, 315, 225, 270, 135, 135 };
        Assert.Equal(angles.Length, t.childCount);
        for (int i = 0; i < angles.Length; i++)
            Near(angles[i], (t.GetChild(i).eulerAngles().z + 360) % 360);
        indicators.removeIndicator("FACE_LEFT");
        Host.Frame();
        Assert.Equal((10, null), (t.childCount, t.Find("FACE_LEFT")));
        indicators.removeIndicators();
        Host.Frame();
        Assert.Equal(0, t.childCount);
    }
}

public class PopupsHelperTests : PopupsTest
{
    [Fact]
    public void E10_FadeLayer_changeView_fades_in_then_out_blocking_taps_meanwhile()
    {
        var image = New<Image>(null, "Fade");
        image.color = new Color(0, 0, 0, 0);
        var fade = image.gameObject.AddComponent<FadeLayer>();
        var log = Log(fade, "onFadeEnd", "onShowEnd");
        Host.Frame();
        Assert.False(image.raycastTarget);
        fade.changeView();
        Run(0.75f);
        Near(0.5f, image.color.a, 0.06f);
        Assert.True(image.raycastTarget);
        Run(0.3f);
        Assert.Equal(new[] { "onFadeEnd" }, log);
        Run(0.5f);
        Assert.Equal((0f, false, 2), (image.color.a, image.raycastTarget, log.Count));
    }

    [Fact]
    public void E10_PhotoCard_shows_its_picture_flies_to_its_place_and_goes()
    {
        New<Canvas>(null, "Canvas");
        GameObject prefab = Host.NewPrefab("photoCard");
        prefab.AddComponent<Image>();
        prefab.AddComponent<PhotoCard>();
        PhotoCard card = PhotoCard.createCard();
        Vector3 end = Vector3.zero;
        card.OnShowEnd += () => end = card.transform.position;
        card.showCard(2, new Vector3(-3, 0, 0), new Vector3(3, 1, 0), 1);
        Host.Frame();
        Assert.Equal(("photoCard2", "Canvas"), (card.GetComponent<Image>().sprite.name, card.transform.parent.name));
        Run(1.1f);
        Assert.Equal(new Vector3(3, 1, 0), end);
        Assert.True(card == null);
    }

    [Fact]
    public void E10_MapCloud_drifts_across_the_top_from_right_to_left_again_and_again()
    {
        BaseScene();
        Transform cloud = New<MapCloud>(null, "Cloud", new Vector3(0, 0, 5)).transform;
        Run(0.9f);
        Assert.Equal(new Vector3(0, 0, 5), cloud.position);
        for (int i = 0; i < 2; i++)
        {
            Run(0.3f);
            Assert.InRange(cloud.position.x, 5.5f, 6.12f);
            Assert.InRange(cloud.position.y, 0, 3);
            Run(10);
            Near(-6.32f, cloud.position.x);
            Run(2.7f);
        }
        Assert.Equal(5, cloud.position.z);
    }

    [Fact]
    public void E10_MapAnimation_tap_plays_the_click_once_then_back_to_default()
    {
        var skeleton = New<SkeletonAnimation>(null, "House");
        skeleton.gameObject.AddComponent<MapAnimation>();
        Host.Frame();
        Host.MouseDown(skeleton.gameObject);
        Run(0.5f);
        Host.MouseDown(skeleton.gameObject);                // still playing the click: ignored
        Assert.Equal("click", skeleton.state.GetCurrent(0).Animation.Name);
        Run(0.6f);
        Assert.Equal(new[] { "default", "click", "default" }, skeleton.state.Played);
        Host.MouseDown(skeleton.gameObject);
        Assert.Equal("click", skeleton.state.GetCurrent(0).Animation.Name);
    }

    [Fact]
    public void E10_MoreGameAnim_bounces_with_a_sound_when_tapped_on_it_only()
    {
        BaseScene();
        var more = New<BoxCollider2D>(null, "MoreGame", new Vector3(2, 2, 0)).gameObject.AddComponent<MoreGameAnim>();
        foreach (Vector3 p in new[] { Vector3.zero, new Vector3(2, 2, 0) })   // a tap beside it, then on it
        {
            Host.SetPointer(p, true);
            Host.Frame();
            Host.SetPointer(p, false);
        }
        Run(0.2f);
        Near(1.07f, more.transform.localScale.x);
        Run(0.3f);
        Assert.Equal(Vector3.one, more.transform.localScale);
        Assert.Equal(new[] { "UI/button_common" }, Host.Sounds);
    }

    [Fact]
    public void E10_ScrollBtn_scrolls_its_view_while_held()
    {
        Transform view = New<Transform>(null, "Map");
        var button = New<Image>(null, "Right").gameObject.AddComponent<ScrollBtn>();
        button.SetScrollView(view);
        button._speed = new Vector2(-2, 0);
        var e = new PointerEventData(null);
        ExecuteEvents.Execute(button.gameObject, e, ExecuteEvents.pointerDownHandler);
        Run(1);
        ExecuteEvents.Execute(button.gameObject, e, ExecuteEvents.pointerUpHandler);
        Run(1);
        Near(-2, view.position.x, 0.06f);
    }

    [Fact]
    public void E10_CharacterIcon_walks_point_by_point_to_an_index()
    {
        var icon = New<CharacterIcon>(null, "Icon");
        Vector3[] points = { Vector3.zero, Vector3.right, new Vector3(1, 1, 0), new Vector3(2, 1, 0) };
        icon.keyPoints = points;
        int ends = 0;
        icon.OnMoveEnd += () => ends++;
        icon.moveToIndex(0, true);
        icon.moveToIndex(9, false);                         // no such point: stays
        Assert.False(icon.Moving);
        icon.moveToIndex(3, false);
        Run(0.3f);
        Assert.Equal((true, 1), (icon.Moving, icon.CurrentIndex));
        Run(0.4f);
        Assert.Equal((3, false, 1, points[3]), (icon.CurrentIndex, icon.Moving, ends, icon.transform.position));
        icon.moveToIndex(1, false);
        Run(0.5f);
        Assert.Equal((1, 2, points[1]), (icon.CurrentIndex, ends, icon.transform.position));
    }

    [Fact]
    public void E10_JoyStick_tells_8_directions_within_its_radius_and_springs_back()
    {
        BaseScene();
        var centre = new Vector3(2, -1, 0);
        var stick = New<Image>(null, "Stick", centre).gameObject.AddComponent<JoyStick>();
        var said = new List<int>();
        var seen = new List<int>();
        stick.OnDirectionChange += d => said.Add((int)d);
        Host.BeginDrag(stick.gameObject);
        for (int i = 0; i < 8; i++)
        {
            double a = (i * 45 + 10) * System.Math.PI / 180;
            Host.DragTo(stick.gameObject, centre + new Vector3((float)System.Math.Cos(a), (float)System.Math.Sin(a)) * 2, 1);
            seen.Add(said[^1]);
            Near(1, (stick.transform.position - centre).magnitude);
        }
        Host.EndDrag(stick.gameObject);
        Assert.Equal(new[] { 4, 7, 1, 5, 3, 6, 2, 8 }, seen);   // right, right-up, up ... right-down
        Assert.Equal(0, said[^1]);
        Run(0.3f);
        Assert.Equal(centre, stick.transform.position);
        Assert.True(stick.enabled && stick.GetComponent<Image>().raycastTarget);
    }

    [Fact]
    public void E10_EyeFollowMouse_looks_toward_the_held_pointer_within_its_radius_and_back()
    {
        BaseScene();
        var eye = New<EyeFollowMouse>(New<Transform>(null, "Face", Vector3.one), "Eye");
        eye.radiusX = eye.radiusY = 0.2f;
        Host.Frame();
        Host.SetPointer(new Vector3(5, 1, 0), true);
        Run(2);
        Near(new Vector3(0.2f, 0, 0), eye.transform.localPosition);
        Host.SetPointer(new Vector3(5, 1, 0), false);
        Run(1);
        Near(Vector3.zero, eye.transform.localPosition, 0.001f);
    }

    [Fact]
    public void E10_Viewport_fits_its_camera_to_the_corners_seen_by_the_main_camera()
    {
        BaseScene();
        var zoom = New<Camera>(null, "Zoom");
        var viewport = zoom.gameObject.AddComponent<Viewport>();
        viewport.topLeft = New<Transform>(null, "TopLeft", new Vector3(-2.56f, 1.92f, 0));
        viewport.bottomRight = New<Transform>(null, "BottomRight", new Vector3(2.56f, -1.92f, 0));
        viewport.fullSize = 3.84f;
        Host.Frame();
        Rect r = zoom.rect;
        Near(new Vector3(0.25f, 0.25f, 0), new Vector3(r.x, r.y), 0.001f);
        Near(new Vector3(0.5f, 0.5f, 1.92f), new Vector3(r.width, r.height, zoom.orthographicSize), 0.001f);
    }

    [Fact]
    public void E10_Native2dAnchorOffset_sets_its_object_at_a_screen_anchor_plus_the_scaled_offset()
    {
        BaseScene();
        Transform parent = New<Transform>(null, "Parent");
        parent.localScale = Vector3.one * 2;
        var topLeft = New<Native2dAnchorOffset>(parent, "TopLeft");
        topLeft.position = Native2dAnchorOffset.Position.TOP_LEFT;
        topLeft.offset = new Vector2(0.5f, -0.5f);
        var bottomRight = New<Native2dAnchorOffset>(null, "BottomRight", new Vector3(9, 9, 3));
        bottomRight.position = Native2dAnchorOffset.Position.BOTTOM_RIGHT;
        Host.Frame();
        Near(new Vector3(-4.12f, 2.84f, 0), topLeft.transform.position);
        Near(new Vector3(5.12f, -3.84f, 3), bottomRight.transform.position);
    }

    [Fact]
    public void E10_ParticleAutoDestruction_removes_the_effect_when_all_its_particles_stopped()
    {
        var stars = New<ParticleAutoDestruction>(null, "1toolstar");
        ParticleSystem[] systems = { New<ParticleSystem>(stars.transform, "Stars"), New<ParticleSystem>(stars.transform, "Glow") };
        foreach (ParticleSystem p in systems)
            p.Play();                                       // play on awake, as the engine does for this prefab
        var idle = New<ParticleAutoDestruction>(null, "Idle");
        New<ParticleSystem>(idle.transform, "Off");         // never played: nothing to wait for
        Host.Frame(2);
        Assert.True(idle == null);
        systems[0].Stop();
        Host.Frame(2);
        Assert.True(stars != null);
        systems[1].Stop();
        Host.Frame();
        Assert.True(stars == null);
    }
}

static class PopupsExtensions
{
    public static Vector3 eulerAngles(this Transform t) => t.rotation.eulerAngles;
}
