/*
 * Tests for popups, view and scale effects, the block layer, replay, plates and progress bars,
 * finger hints and indicators, and small helper components. Each test builds only the objects a
 * component reads, then steps frames and simulated time. PopupsTest gives them shared helpers:
 * tolerance comparisons, child lookup by path, Asset records, a popup prefab with a ViewEffect and
 * named buttons under Content, an event recorder and a check that no exception was logged. Prefabs
 * are registered on Host by name before the code under test creates them. Host.Sounds and
 * Host.Logs show what played and what was logged.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static BasePageManager;

// Popups, effects and small helpers, with the builders their prefabs and scenes need.
public abstract class PopupsTest : GameTest
{
    /// <summary>
    /// Passes when a lies within d of e on either side.
    /// </summary>
    protected static void Near(float e, float a, float d = 0.01f) => Assert.InRange(a, e - d, e + d);

    /// <summary>
    /// Compares the length of the difference, so d bounds the straight-line distance rather than
    /// each axis separately.
    /// </summary>
    protected static void Near(Vector3 e, Vector3 a, float d = 0.01f) => Assert.InRange((a - e).magnitude, 0, d);

    protected static GameObject Find(Component c, string path) => c.transform.Find(path).gameObject;

    /// <summary>
    /// Describes one asset to preload, taken from the Resources folder unless another folder is
    /// given.
    /// </summary>
    protected static Asset Res(string path, AssetType type, AssetPath folder = AssetPath.Resources) =>
        new Asset { path = path, type = type, folder = folder };

    /// <summary>
    /// Registers a prefab under path with a ViewEffect and one Image per button name under a child
    /// Content. That is where the tests look them up, as in Content/btn_yes.
    /// </summary>
    protected static GameObject PopUpPrefab(string path, params string[] buttons)
    {
        GameObject prefab = Host.NewPrefab(path);
        prefab.AddComponent<ViewEffect>();
        Transform content = New<Transform>(prefab.transform, "Content");
        foreach (string b in buttons)
            New<Image>(content, b);
        return prefab;
    }

    // Records tag + index of each event raised.
    protected static List<string> Log(List<string> log, object o, string tag, params string[] events)
    {
        for (int i = 0; i < events.Length; i++)
        {
            // n is built inside the loop, so each handler keeps its own tag and index: tag View
            // with i = 2 records View2. Each named event must accept a System.Action handler, or
            // AddEventHandler rejects it.
            string n = tag + i;
            o.GetType().GetEvent(events[i]).AddEventHandler(o, (System.Action)(() => log.Add(n)));
        }
        return log;
    }

    /// <summary>
    /// Fails if any log entry starts with Exception.
    /// </summary>
    protected static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
}

public class PopupsConfirmAlertTests : PopupsTest
{
    [Fact]
    public void ConfirmPopUp_yes_or_no_calls_back_after_closing()
    {
        BaseScene();
        GameObject prefab = PopUpPrefab("ConfirmPopUp", "btn_yes", "btn_close");
        prefab.AddComponent<ConfirmPopUpController>().txtInfo = New<Text>(prefab.transform, "Info");
        // The same popup flow runs twice, first answering yes, then closing.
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
            // No answer arrives while the popup is still closing. It arrives once the close has
            // run.
            Assert.Empty(answers);
            Run(0.5f);
            Assert.Equal(new[] { yes }, answers);
            Assert.True(popUp == null);
            Assert.Equal(0, PopUpManager.Instance.getViewCount());
        }
        // Each round plays one open sound and one close sound, despite the second tap.
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close", "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        NoExceptions();
    }

    [Fact]
    public void AlertPopUp_shows_text_and_closes()
    {
        New<Canvas>(null, "Canvas");
        GameObject prefab = PopUpPrefab("AlertPopUp", "ButtonClose");
        prefab.AddComponent<AlertPopUp>().txtInfo = New<Text>(prefab.transform, "Info");
        var alert = AlertPopUp.CreateAlert();
        alert.Show("Thank you!");
        Run(0.5f);
        Assert.Equal(("Thank you!", Vector3.one), (alert.txtInfo.text, alert.transform.localScale));
        Host.Click(Find(alert, "Content/ButtonClose"));
        // A second click on close. The sound list below shows only one close.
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
    public void BasePopUp_preloads_animates_in_and_Close_destroys()
    {
        BaseScene();
        var page = New<PreLoadResourcesManager>(null, "Page");
        page.preLoadTextures = new[] { Res("Map/bg", AssetType.Sprite), Res("map/road.png", AssetType.Texture2D, AssetPath.StreamingAssets) };
        Host.NewPrefab("BlockLayer").AddComponent<BlockLayer>();
        GameObject go = Host.NewPrefab("ShopTest");
        var prefab = go.AddComponent<BasePopUp>();
        prefab.container = New<RectTransform>(go.transform, "Container");
        // The container starts 1200 units up. After the show, the test expects it at y 0.
        prefab.container.anchoredPosition = new Vector2(0, 1200);
        prefab.mask = New<Image>(go.transform, "Mask");
        prefab.animDisables = new Graphic[] { New<Image>(prefab.container, "Buy") };
        prefab.preLoadTextures = new[] { Res("Shop/icons", AssetType.Sprites) };
        var popUp = BasePopUp.Show<BasePopUp>("ShopTest");
        // The popup is tied to the page's loader. The page preloads a Resources sprite and a
        // StreamingAssets texture.
        popUp.checkViewLoaded = page;
        var log = new List<string>();
        popUp.onStartEvent.AddListener(() => log.Add("start"));
        popUp.onShowEvent.AddListener(() => log.Add("show"));
        popUp.onCloseEvent.AddListener(() => log.Add("close"));
        Host.Frame(3);
        Assert.Empty(log);                                  // the page is still loading
        Assert.False(popUp.animDisables[0].raycastTarget);
        Run(1.5f);
        // cachedTexture2D comes in through using static BasePageManager. The StreamingAssets
        // texture lands there, while the sprite lands in the page's own loadedSprite.
        Assert.True(page.loadedSprite.ContainsKey("Map/bg") && cachedTexture2D.ContainsKey("map/road.png"));
        Assert.True(popUp.loadedTexture2D.ContainsKey("Shop/icons"));
        Assert.Equal(new[] { "start", "show" }, log);
        Assert.Equal((0f, true), (popUp.container.anchoredPosition.y, popUp.animDisables[0].raycastTarget));
        popUp.Close();
        Host.Frame(2);
        // The block layer is up while the popup closes, and it is gone once the close is done.
        Assert.NotNull(Object.FindObjectOfType<BlockLayer>());
        Run(2);
        Assert.True(popUp == null);
        Assert.DoesNotContain("Destroying assets is not permitted to avoid data loss.", Host.Logs);   // Resources art is unloaded
        Assert.Null(Object.FindObjectOfType<BlockLayer>());
        Assert.Equal(new[] { "start", "show", "close" }, log);
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        popUp = BasePopUp.Show<BasePopUp>("ShopTest");   // again: the art it loads is still whole
        Run(1.5f);
        Assert.True(popUp.loadedTexture2D["Shop/icons"] != null);
        NoExceptions();
    }

    [Fact]
    public void PopView_zooms_in_once_preloaded_and_HidePopView_closes_it()
    {
        var view = New<PopView>(null, "View");
        view.content = New<Transform>(view.transform, "Content", new Vector3(1, 1, 0));
        New<HidePopView>(view.transform, "Close").popView = view;
        view.preload = view.gameObject.AddComponent<PreLoadResourcesManager>();
        view.preload.preLoadTextures = new[] { Res("Cake/cream", AssetType.Sprite) };
        view.hideStartScale = Vector3.one * 1.2f;
        view.gameObject.SetActive(false);
        var log = Log(new List<string>(), view, "", "OnShow", "OnShowEnd", "OnClose", "OnCloseEnd");
        view.show(new Vector3(-3, -2, 0));
        view.show(Vector3.zero);                            // already showing: ignored
        Host.Frame(3);
        Assert.Empty(log);                                  // still preloading
        // After the first show, the content sits at the position given to that call with scale
        // zero, until preloading ends.
        Assert.Equal((new Vector3(-3, -2, 0), Vector3.zero), (view.content.position, view.content.localScale));
        Run(1);
        Assert.True(view.isShow && view.preload.loadedSprite.ContainsKey("Cake/cream"));
        // Once shown, the content is back at its own place (1, 1, 0) at full scale.
        Assert.Equal((new Vector3(1, 1, 0), Vector3.one), (view.content.position, view.content.localScale));
        Host.MouseUp(Find(view, "Close"));
        Run(0.2f);
        Near(1.2f, view.content.localScale.x);              // through its hide start scale
        Run(0.6f);
        Assert.False(view.isShow || view.gameObject.activeSelf);
        // Log uses an empty tag, so the events record only their index: "0123" means OnShow,
        // OnShowEnd, OnClose and OnCloseEnd, in that order.
        Assert.Equal("0123", string.Concat(log));
        Assert.Equal(new[] { "UI/pop_up_open", "UI/pop_up_close" }, Host.Sounds);
        var bare = New<PopView>(null, "Bare");               // no content: the view itself zooms
        bare.gameObject.SetActive(false);
        bare.show(Vector3.zero);
        Run(0.6f);
        Assert.True(bare.isShow && bare.transform.localScale == Vector3.one);
        NoExceptions();
    }
}

public class PopupsEffectTests : PopupsTest
{
    [Fact]
    public void ScaleEffect_enter_loop_enter_and_loop()
    {
        var fx = new List<ScaleEffect>();
        // fx[(int)type] reads the entry just added. That needs the enum to count up from 0 in
        // steps of one, from None to EnterAndLoop.
        for (var type = ScaleEffect.ScaleType.None; type <= ScaleEffect.ScaleType.EnterAndLoop; type++)
        {
            fx.Add(New<ScaleEffect>(null, type.ToString()));
            (fx[(int)type].scaleType, fx[(int)type].scaleFrom, fx[(int)type].delay) = (type, 0.5f, 0.2f);
        }
        Run(0.1f);
        // At 0.1 s, still within the 0.2 s delay, every object is at scale zero.
        Assert.All(fx, e => Assert.Equal(Vector3.zero, e.transform.localScale));
        // Each row gives the time to run, then the expected x scale for None, Enter, Loop and
        // EnterAndLoop. At 1.2 s that is 0, 1, 0.5 and 1; at 1.7 s it is 0, 1, 1 and 0.5. The
        // tolerance is 0.06.
        foreach (float[] at in new[] { new[] { 1.1f, 0, 1, 0.5f, 1 }, new[] { 0.5f, 0, 1, 1, 0.5f } })
        {
            Run(at[0]);                                     // 1.2 s and 1.7 s
            for (int i = 0; i < 4; i++)
                Near(at[i + 1], fx[i].transform.localScale.x, 0.06f);
        }
    }

    [Fact]
    public void ViewEffect_UIEffect_show_and_disappear_on_the_event()
    {
        var log = new List<string>();
        Effect[] fx = { New<ViewEffect>(null, "View"), New<UIEffect>(null, "UI"), New<ViewEffect>(null, "Kept") };
        fx[1].delay = 0.4f;
        fx[2].showDisAppearEffect = false;
        foreach (Effect e in fx)
            Log(log, e, e.name, "OnShowStart", "OnShowEnd", "OnDisAppearStart", "OnDisAppearEnd");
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
        // View and Kept show at once and finish before UI starts, 0.4 s later. Kept has its
        // disappear effect off and raises no disappear events. The last UI0 UI1 come from the
        // later show call.
        Assert.Equal("View0 Kept0 View1 Kept1 UI0 UI1 View2 UI2 View3 UI3 UI0 UI1", string.Join(" ", log));
    }
}

public class PopupsBlockReplayTests : PopupsTest
{
    [Fact]
    public void BlockLayer_Show_then_Remove_after_its_delay()
    {
        Host.NewPrefab("BlockLayer").AddComponent<BlockLayer>();
        BlockLayer.Remove();                                // nothing shown yet: nothing happens
        BlockLayer.Show();
        Host.Frame();
        // A removal delayed by 0.5 s: the layer is still there at 0.4 s and gone by 0.6 s.
        BlockLayer.Remove(0.5f);
        Run(0.4f);
        Assert.NotNull(Object.FindObjectOfType<BlockLayer>());
        Run(0.2f);
        Assert.Null(Object.FindObjectOfType<BlockLayer>());
        BlockLayer.Show();
        BlockLayer.Remove();                                // in the frame it shows: removed all the same
        Host.Frame();
        Assert.Null(Object.FindObjectOfType<BlockLayer>());
    }

    [Fact]
    public void ReplayController_hides_and_Replay_reloads_the_level()
    {
        Host.Reset("Level_2");
        BaseScene();
        SceneLoadingPrefab();
        var button = New<Image>(null, "Replay").gameObject.AddComponent<ReplayController>();
        int replays = 0;
        button.OnClickReplay += () => replays++;
        button.showReplayBtn();
        Run(0.7f);
        // Within 0.7 s the replay button slides to local y 0.
        Near(0, button.transform.localPosition.y);
        Host.Click(button.gameObject);
        button.replay();                                    // hidden already: nothing more
        // One click counts one replay, plays one button sound and hides the button.
        Assert.Equal((1, false), (replays, button.gameObject.activeSelf));
        Assert.Equal(new[] { "UI/button36" }, Host.Sounds);
        var level = New<UIController>(null, "Level_2");
        level.enabled = false;
        New<Replay>(null, "ReplayLevel").uiController = level;
        var loaded = new List<string>();
        // Records every scene loaded, to check that the replay reloads exactly Level_2.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (s, _) => loaded.Add(s.name);
        Host.MouseDown(GameObject.Find("ReplayLevel"));
        RunUntil(() => loaded.Count > 0, 6);
        Assert.Equal(new[] { "Level_2" }, loaded);
        // The reload destroys both the button and the level object.
        Assert.True(button == null && level == null);
        NoExceptions();
    }
}

public class PopupsPlateProgressTests : PopupsTest
{
    /// <summary>
    /// A sprite w units wide and 1 unit high at 100 pixels per unit, pivoted at its centre.
    /// </summary>
    static Sprite Art(float w) => Sprite.Create(new Texture2D((int)(w * 100), 100), new Rect(0, 0, w * 100, 100), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);

    [Fact]
    public void Plate_slides_in_takes_sprites_and_slides_out_empty()
    {
        BaseScene();
        var bg = New<SpriteRenderer>(null, "Plate", new Vector3(-6.12f, -3, 0));
        bg.sprite = Art(2);                                 // 2 units wide: in at -5.12 + 1 + 0.5, out at -6.12
        var plate = bg.gameObject.AddComponent<Plate>();
        plate.emptySprite = New<SpriteRenderer>(plate.transform, "Empty").transform;
        plate.spritesLayer = New<Transform>(plate.transform, "Sprites");
        // capacy 2 is why the third sprite is refused and logged.
        plate.capacy = 2;
        plate.showSetSpriteEffect = true;
        int set = 0;
        Host.Frame();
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
        Assert.Equal((2, 2), (set, plate.spritesLayer.childCount));
        Transform second = plate.spritesLayer.GetChild(1);
        Assert.Same(art[1], second.GetComponent<SpriteRenderer>().sprite);
        // The expected x puts the second sprite two thirds across the 2-unit plate: the left edge
        // is -3.62 - 1 = -4.62, plus 4/3, giving about -3.29.
        Near(new Vector3(-3.62f - 1 + 4 / 3f, -3, 0), second.position);
        Near(0, second.localEulerAngles.z);
        Assert.Contains("more than plate capacy--->", Host.Logs);
        plate.hidePlate();
        Run(1.1f);
        Near(-6.12f, plate.transform.position.x);
        // Hiding the plate also removes every sprite it took.
        Assert.Equal(0, plate.spritesLayer.childCount);
    }

    [Fact]
    public void Progressor_fills_clamped_and_ProgressBar_Lv1_Lv2_finish_once()
    {
        var progressor = New<Progressor>(null, "Progressor");
        Transform bar = progressor.progressBar = New<Transform>(progressor.transform, "Bar");
        progressor.reset();
        // reset zeroes only the axis that grows, here x for a horizontal bar.
        Assert.Equal(new Vector3(0, 1, 1), bar.localScale);
        progressor.setProgress(40);
        Run(0.6f);
        Near(0.4f, bar.localScale.x);
        // 40 gives x 0.4, and 150 is clamped to 1.
        progressor.setProgress(150);
        Run(0.6f);
        Near(1, bar.localScale.x);
        progressor.progressorType = Progressor.ProgressorType.Vertical;
        progressor.reset();
        // For a vertical bar, reset and the clamp act on y, so -10 leaves y at 0.
        progressor.setProgress(-10);
        Run(0.6f);
        Assert.Equal(new Vector3(1, 0, 1), bar.localScale);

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
        // After InitBar(3), the Lv1 mask starts at x -720.
        Assert.Equal(new Vector2(-720, -54), mask1.anchoredPosition);
        lv2.UpdateBar(false);                               // a bomb at 0 stays at 0
        for (int i = 1; i <= 4; i++)                        // the fourth is past the end
        {
            lv1.UpdateBar();
            Run(0.4f);
            // Each update moves the mask 160 to the right, up to 3 steps: -720 + 160 * 3 = -240.
            // The fourth update leaves it there.
            Near(-720 + 160 * System.Math.Min(i, 3), mask1.anchoredPosition.x);
        }
        // Lv2 starts at y -2.6 with a count of 0, unchanged by the bomb.
        Assert.Equal((-2.6f, 0), (mask2.localPosition.y, lv2.curPregressNum));
        lv2.UpdateBar(true);                                // two quick hits: full, the bomb after is too late
        lv2.UpdateBar(true);
        lv2.UpdateBar(false);
        Run(0.4f);
        Near(2.6f, mask2.localPosition.y);
        // Each OnFinish is raised exactly once.
        Assert.Equal((true, 1, 1), (lv2.isFinished, done1, done2));
        Assert.Equal(3, Host.Sounds.FindAll(s => s == "Lv2/mouseclick").Count);
    }
}

public class PopupsHintTests : PopupsTest
{
    [Fact]
    public void FingerTips_tips_path_scale_and_Indicators_arrows_in_8_directions()
    {
        Transform ui = BaseScene();
        Host.NewPrefab("fingerTips").AddComponent<FingerTips>();
        // Four tips. Only path gets ui as its parent, and the check below shows tip, made without
        // one, also ends up under ui.
        FingerTips tip = FingerTips.Create(), path = FingerTips.Create(ui), scale = FingerTips.Create(), still = FingerTips.Create();
        tip.showTips(new Vector3(-1, 0, 0), new Vector3(1, 0, 0), 0.5f, 2);
        path.showTips(new[] { Vector3.zero, Vector3.right, new Vector3(1, 1, 0) }, 1, 1);
        scale.showScale(new Vector3(2, 2, 0), Vector3.one, Vector3.one * 0.7f, 0.3f);
        still.showTips(new[] { Vector3.one }, 1, 1);        // a path needs two points: nothing
        Assert.Same(ui, tip.transform.parent);
        Run(0.5f);
        // Half a second in, the path tip is at its second point, (1, 0, 0).
        Near(Vector3.right, path.transform.localPosition, 0.06f);
        Run(0.55f);
        // By 1.05 s, both moving tips are destroyed.
        Assert.True(tip == null && path == null);
        Assert.Equal(new Vector3(2, 2, 0), scale.transform.position);
        // The scale tip stays at its position while its scale moves between about 0.7 and 1, and
        // it is still there later, like the single-point one.
        Assert.InRange(scale.transform.localScale.x, 0.69f, 1.01f);
        Run(1);
        Assert.True(scale != null && still != null);

        var indicators = New<Indicators>(null, "Indicators");
        Transform t = indicators.transform;
        indicators.showIndicator(Vector3.zero, "none");     // no arrow prefab yet: nothing
        indicators.tipsPrefab = Host.NewPrefab("tips").AddComponent<ToolTips>();
        // Eight arrows, one per direction from FACE_TOP to FACE_TOP_LEFT, each named by its
        // string. Children keep their creation order.
        for (var d = ToolTips.Direction.FACE_TOP; d <= ToolTips.Direction.FACE_TOP_LEFT; d++)
            indicators.showIndicator(Vector3.zero, d.ToString(), d);
        // by position: far left middle, far top right, near the centre below left
        foreach (Vector3 p in new[] { new Vector3(-4, 0, 0), new Vector3(4, 3, 0), new Vector3(-0.5f, -0.5f, 0) })
            indicators.showIndicator(p, "auto");
        // The first eight angles belong to the named directions in enum order; the last three
        // belong to the three auto positions, in the order they are listed.
        float[] angles = { 180, 0, 270, 90, 135, 45, 315, 225, 270, 135, 135 };
        Assert.Equal(angles.Length, t.childCount);
        for (int i = 0; i < angles.Length; i++)
            Near(angles[i], t.GetChild(i).rotation.eulerAngles.z);
        indicators.removeIndicator("FACE_LEFT");
        Host.Frame();
        // removeIndicator finds the arrow by the name it was given, leaving ten. removeIndicators
        // clears the rest.
        Assert.Equal((10, null), (t.childCount, t.Find("FACE_LEFT")));
        indicators.removeIndicators();
        Host.Frame();
        Assert.Equal(0, t.childCount);
    }
}

public class PopupsHelperTests : PopupsTest
{
    [Fact]
    public void FadeLayer_fades_in_then_out()
    {
        var image = New<Image>(null, "Fade");
        image.color = new Color(0, 0, 0, 0);
        var fade = image.gameObject.AddComponent<FadeLayer>();
        var log = Log(new List<string>(), fade, "", "onFadeEnd", "onShowEnd");
        Host.Frame();
        // Before changeView, the image lets clicks through.
        Assert.False(image.raycastTarget);
        fade.changeView();
        Run(0.75f);
        // At 0.75 s, alpha is about halfway up and the image blocks clicks.
        Near(0.5f, image.color.a, 0.06f);
        Assert.True(image.raycastTarget);
        Run(0.3f);
        // onFadeEnd, recorded as 0, comes by 1.05 s. By 1.55 s, onShowEnd has followed, alpha is
        // back to 0 and clicks pass again.
        Assert.Equal(new[] { "0" }, log);
        Run(0.5f);
        Assert.Equal((0f, false, 2), (image.color.a, image.raycastTarget, log.Count));
    }

    [Fact]
    public void PhotoCard_flies_to_its_place_and_goes()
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
        // The card's sprite is named after index 2, and the card is placed under the Canvas.
        Assert.Equal(("photoCard2", "Canvas"), (card.GetComponent<Image>().sprite.name, card.transform.parent.name));
        Run(1.1f);
        // OnShowEnd fires at the end point (3, 1, 0), and the card is then destroyed.
        Assert.Equal(new Vector3(3, 1, 0), end);
        Assert.True(card == null);
    }

    [Fact]
    public void MapAnimation_click_then_default()
    {
        var skeleton = New<SkeletonAnimation>(null, "House");
        skeleton.gameObject.AddComponent<MapAnimation>();
        Host.Frame();
        Host.MouseDown(skeleton.gameObject);
        Run(0.5f);
        Host.MouseDown(skeleton.gameObject);                // still playing the click: ignored
        Assert.Equal("click", skeleton.state.GetCurrent(0).Animation.Name);
        Run(0.6f);
        // The click plays once, then the default animation returns. A tap after that starts the
        // click again.
        Assert.Equal(new[] { "default", "click", "default" }, skeleton.state.Played);
        Host.MouseDown(skeleton.gameObject);
        Assert.Equal("click", skeleton.state.GetCurrent(0).Animation.Name);
    }

    [Fact]
    public void MoreGameAnim_tap_bounces_and_EyeFollowMouse_follows_the_held_pointer()
    {
        BaseScene();
        var more = New<BoxCollider2D>(null, "MoreGame", new Vector3(2, 2, 0)).gameObject.AddComponent<MoreGameAnim>();
        var eye = New<EyeFollowMouse>(New<Transform>(null, "Face", Vector3.one), "Eye");
        eye.radiusX = eye.radiusY = 0.2f;
        Host.SetPointer(new Vector3(5, 1, 0), true);       // held beside the button
        Run(2);
        // The face is at (1, 1, 1), and the held pointer at (5, 1) lies straight to its right. The
        // eye offset stops at radius 0.2, giving (0.2, 0, 0).
        Near(new Vector3(0.2f, 0, 0), eye.transform.localPosition, 0.02f);
        Host.SetPointer(Vector3.zero, false);
        Host.SetPointer(new Vector3(2, 2, 0), true);       // a tap on it
        Host.Frame();
        Host.SetPointer(Vector3.zero, false);
        Run(0.2f);
        // 0.2 s after the tap, the button is scaled to about 1.07. By 0.5 s it is back to one,
        // with one button sound.
        Near(1.07f, more.transform.localScale.x);
        Run(0.3f);
        Assert.Equal(Vector3.one, more.transform.localScale);
        Assert.Equal(new[] { "UI/button_common" }, Host.Sounds);
        // Once the pointer is released, the eye returns to the face's centre.
        Near(Vector3.zero, eye.transform.localPosition);
    }

    [Fact]
    public void ScrollBtn_scrolls_while_held()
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
        // Held for 1 s at speed -2, the view moves to x -2. After release it stays there.
        Near(-2, view.position.x, 0.06f);
    }

    [Fact]
    public void CharacterIcon_walks_to_an_index()
    {
        var icon = New<CharacterIcon>(null, "Icon");
        Vector3[] points = { Vector3.zero, Vector3.right, new Vector3(1, 1, 0), new Vector3(2, 1, 0) };
        icon.keyPoints = points;
        int ends = 0;
        icon.OnMoveEnd += () => ends++;
        icon.moveToIndex(0, true);
        icon.moveToIndex(9, false);                         // no such point: stays
        // An index with no key point starts no move.
        Assert.False(icon.Moving);
        icon.moveToIndex(3, false);
        Run(0.3f);
        // At 0.3 s the icon is moving and has passed index 1.
        Assert.Equal((true, 1), (icon.Moving, icon.CurrentIndex));
        Run(0.4f);
        // At 0.7 s it has stopped on the last point, and OnMoveEnd has fired once.
        Assert.Equal((3, false, 1, points[3]), (icon.CurrentIndex, icon.Moving, ends, icon.transform.position));
        icon.moveToIndex(1, false);
        Run(0.5f);
        Assert.Equal((1, 2, points[1]), (icon.CurrentIndex, ends, icon.transform.position));
    }

    [Fact]
    public void JoyStick_8_directions_then_back()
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
            // Angles of i * 45 + 10 degrees keep every drag inside one sector, away from the
            // borders. The drag radius is 2, but the stick is held to distance 1 from the centre.
            double a = (i * 45 + 10) * System.Math.PI / 180;
            Host.DragTo(stick.gameObject, centre + new Vector3((float)System.Math.Cos(a), (float)System.Math.Sin(a)) * 2, 1);
            seen.Add(said[^1]);
            Near(1, (stick.transform.position - centre).magnitude);
        }
        Host.DragTo(stick.gameObject, centre + new Vector3(-2, 0), 1);   // exactly left: Atan2 answers 180
        Assert.Equal(3, said[^1]);
        Host.EndDrag(stick.gameObject);
        Assert.Equal(new[] { 4, 7, 1, 5, 3, 6, 2, 8 }, seen);   // right, right-up, up ... right-down
        // Ending the drag reports direction 0. After 0.3 s the stick is back at the centre and
        // accepts input again.
        Assert.Equal(0, said[^1]);
        Run(0.3f);
        Assert.Equal(centre, stick.transform.position);
        Assert.True(stick.enabled && stick.GetComponent<Image>().raycastTarget);
    }

    [Fact]
    public void MapCloud_Viewport_Native2dAnchorOffset_place_by_the_screen()
    {
        BaseScene();
        Transform cloud = New<MapCloud>(null, "Cloud", new Vector3(0, 0, 5)).transform;
        var zoom = New<Camera>(null, "Zoom");
        var viewport = zoom.gameObject.AddComponent<Viewport>();
        viewport.topLeft = New<Transform>(null, "TopLeft", new Vector3(-2.56f, 1.92f, 0));
        viewport.bottomRight = New<Transform>(null, "BottomRight", new Vector3(2.56f, -1.92f, 0));
        viewport.fullSize = 3.84f;
        Transform parent = New<Transform>(null, "Parent");
        parent.localScale = Vector3.one * 2;
        var topLeft = New<Native2dAnchorOffset>(parent, "TopLeft");
        topLeft.position = Native2dAnchorOffset.Position.TOP_LEFT;
        topLeft.offset = new Vector2(0.5f, -0.5f);
        var bottomRight = New<Native2dAnchorOffset>(null, "BottomRight", new Vector3(9, 9, 3));
        bottomRight.position = Native2dAnchorOffset.Position.BOTTOM_RIGHT;
        Host.Frame();
        Rect r = zoom.rect;
        // The camera rect comes out as x 0.25, y 0.25, width 0.5 and height 0.5, with orthographic
        // size 1.92.
        Near(new Vector3(0.25f, 0.25f, 0.5f), new Vector3(r.x, r.y, r.width), 0.001f);
        Near(new Vector3(0.5f, 1.92f), new Vector3(r.height, zoom.orthographicSize), 0.001f);
        // The expected corners are -5.12 + 1 and 3.84 - 1 for the anchored child, whose 0.5 offset
        // is doubled by its parent's scale of 2. The other anchor lands on (5.12, -3.84) and keeps
        // its z of 3.
        Near(new Vector3(-4.12f, 2.84f, 0), topLeft.transform.position);
        Near(new Vector3(5.12f, -3.84f, 3), bottomRight.transform.position);
        Run(0.9f);
        Assert.Equal(new Vector3(0, 0, 5), cloud.position);  // the cloud waits 1 s, then crosses every 13 s
        for (int i = 0; i < 2; i++)
        {
            Run(0.3f);
            // Each pass starts on the right between x 5.5 and 6.12 and ends at x -6.32 about 10 s
            // later. 0.3 + 10 + 2.7 makes one 13 s cycle.
            Assert.InRange(cloud.position.x, 5.5f, 6.12f);
            Assert.InRange(cloud.position.y, 0, 3);
            Run(10);
            Near(-6.32f, cloud.position.x);
            Run(2.7f);
        }
    }

    [Fact]
    public void ParticleAutoDestruction_when_all_stopped()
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
        // The root stays while any of its systems still plays, and it is destroyed once both have
        // stopped.
        Assert.True(stars != null);
        systems[1].Stop();
        Host.Frame();
        Assert.True(stars == null);
    }
}
