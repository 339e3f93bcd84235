/*
 * Level 3 (bedroom) and Level 5 (party) are played through their tools, pop-up views and second
 * tool bars. Each subclass's Build creates the scene objects and wires them into the controller
 * and views by field name. Start runs Build, closes the book and finishes any tools named, so a
 * fact can begin past them. The facts then drag tools onto zones, wait for views with Shown,
 * choose bar items with Pick, and end with OpenPresent and a scene change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Builders for what the Level 3 and Level 5 scenes and their prefabs hold, and the player's moves.</summary>
public abstract class Level35Test : GameTest
{
    /// <summary>
    /// Places a new component at (x, y) with z = 0. Zone is the same call for a BoxCollider2D.
    /// </summary>
    protected static T At<T>(Transform p, string name, float x, float y) where T : Component => New<T>(p, name, new Vector3(x, y, 0));

    protected static BoxCollider2D Zone(Transform p, string name, float x, float y) => At<BoxCollider2D>(p, name, x, y);

    /// <summary>Tap tools named prefix0.. under p (second bars, view icons).</summary>
    protected static List<CollisionClickTool> Items(Transform p, string prefix, int n = 2)
    {
        // The items are named prefix0, prefix1 and so on, and each toolIndex equals its number.
        // For example, Tap(bar, "I1") hits index 1.
        var list = new List<CollisionClickTool>();
        for (int i = 0; i < n; i++)
        {
            CollisionClickTool t = New<CollisionClickTool>(p, prefix + i);
            t.tool_default_Image = t.gameObject.AddComponent<Image>();
            t.toolIndex = i;
            list.Add(t);
        }
        return list;
    }

    /// <summary>A second tool bar prefab (Resources SecondTool/...): two items and the confirm button.</summary>
    protected static void Bar(string name)
    {
        GameObject p = Host.NewPrefab("SecondTool/" + name);
        // selectBtn is the "OK" child that Pick taps to confirm. The two items are I0 and I1.
        p.AddComponent<ToolsImageLoader>().selectBtn = New<Image>(p.transform, "OK").gameObject;
        Items(p.transform, "I");
    }

    /// <summary>The player drags a tool to a point and rubs there with `steps` more drag events.</summary>
    protected static void Drag(Component tool, Component to, int steps = 1)
    {
        // Sends one move onto the target, then steps more at the same point. For example, steps =
        // 4 gives five move events. Game time runs 1 s after the release.
        GameObject g = tool.gameObject;
        Host.BeginDrag(g);
        Host.DragTo(g, to.transform.position, 1);
        Host.DragTo(g, to.transform.position, steps);
        Host.EndDrag(g);
        Run(1);
    }

    /// <summary>Taps the active object of that name under root.</summary>
    protected static void Tap(Component root, string name, float wait = 0.5f)
    {
        // GetComponentsInChildren leaves out inactive objects, and First throws if no active
        // object has the name. A missing button therefore fails the test here.
        Host.Click(root.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject);
        Run(wait);
    }

    /// <summary>The second bar comes in; the player picks item i and confirms.</summary>
    protected static void Pick(SecondTools bar, int i)
    {
        // Allows 2.5 s for the bar to arrive. The item is then tapped, followed by OK with another
        // 2.5 s wait.
        Run(2.5f);
        Tap(bar, "I" + i);
        Tap(bar, "OK", 2.5f);
    }

    /// <summary>Waits for a view to open (and its show tween to end).</summary>
    protected static T Shown<T>() where T : UnityEngine.Object
    {
        // Waits up to 90 s for the view, then 1 s more before returning it.
        RunUntil(() => Find<T>() != null, 90);
        Run(1);
        return Find<T>();
    }

    /// <summary>The level after its book, with the tools named finished (their own tests play them).</summary>
    protected void Start(params string[] done)
    {
        Build();
        CloseBook();
        foreach (string n in done)
            GameObject.Find(n).GetComponent<BaseTool>().finishTool();
        Run(4);
    }

    protected abstract void Build();

    /// <summary>
    /// Gives the name of the texture behind a renderer's sprite. The tests match its end, such as
    /// "mouth_1.png".
    /// </summary>
    protected static string Tex(SpriteRenderer r) => r.sprite.texture.name;

    /// <summary>Level done: the present shows, its animation makes the boxes clickable, the player opens one.</summary>
    protected static void OpenPresent()
    {
        PresentView pv = Shown<PresentView>();
        // OnAnimComplete is called directly and box2's click is wired here. One click must then
        // leave the gift unlocked in the tools shop.
        pv.OnAnimComplete();
        Button b = pv.box2.GetComponent<Button>();
        b.onClick.AddListener(() => pv.OnClickBox(pv.box2));
        Host.Click(b.gameObject);
        Assert.False(UnlockManager.instance.Islocked(UnlockManager.UnLockTime.UnLockOnce, "gift", MiniShopController.ShopType.Tools));
    }
}

public class Level35BedroomTests : Level35Test
{
    BedroomController c;
    SecondTools bar;
    Animator girlAni;
    /// <summary>
    /// These are the zones on the girl: the hair tip for the scissors, the hair for the comb and
    /// dye, then the eyes, cheek and mouth.
    /// </summary>
    BoxCollider2D tipZone, hairZone, eyeZone, cheekZone, mouthZone;
    /// <summary>
    /// Four hair states. Hairs 1 and 3 start hidden, and the comb test expects them to replace 0
    /// and then 2.
    /// </summary>
    GameObject[] hairs;
    RenderTexturePainter painter;
    PaintCompleteChecker checker;
    SpriteRenderer mouth, blusher, eyelash;

    protected override void Build()
    {
        Transform ui = LevelScene(3);
        c = Controller<BedroomController>(ui);
        Transform g = New<Transform>(null, "Girl");
        BedroomNPC girl = g.gameObject.AddComponent<BedroomNPC>();
        hairs = Enumerable.Range(0, 4).Select(i => New<Transform>(g, "Hair" + i).gameObject).ToArray();
        hairs[1].SetActive(false);
        hairs[3].SetActive(false);
        tipZone = Zone(g, "HairTip", 2.5f, 2);
        hairZone = Zone(g, "Hair", 1, 2);
        eyeZone = Zone(g, "Eyes", 1, 1);
        cheekZone = Zone(g, "Cheek", 2, 0.5f);
        mouthZone = Zone(g, "Mouth", 1, 0);
        painter = At<RenderTexturePainter>(g, "HairPaint", 1, 2);
        RenderTexturePainter back = At<RenderTexturePainter>(g, "BackPaint", 1, 2);
        // Both paint canvases are 100 by 100.
        painter.canvasWidth = painter.canvasHeight = back.canvasWidth = back.canvasHeight = 100;
        // The names line up with the values by position.
        Set(girl, "girl hairs hairPainter backHairPaiter checker preEyeLash blusher mouth eyelash mesh_eyelash", girlAni = New<Animator>(g), hairs,
            painter, back, checker = At<PaintCompleteChecker>(g, "Checker", 1, 2), New<SpriteRenderer>(g, "PreLash"),
            blusher = New<SpriteRenderer>(g, "Blusher"), mouth = New<SpriteRenderer>(g, "MouthImg"), eyelash = New<SpriteRenderer>(g, "Lash"), New<MeshRenderer>(g));

        ToolsPlate first = At<ToolsPlate>(ui, "First", -4, 0);
        bar = At<SecondTools>(ui, "Second", -3, 0);
        // The scissors sit on the first plate and the other tools sit on c.toolsPlate. The haircut
        // test expects that plate to arrive at x = -4.
        c.scissorTool = Tool<CollisionEnterTool>(first.transform, "Scissor", V(-4, 0), tipZone);
        Transform p = c.toolsPlate.transform;
        c.combTool = Tool<HairRubTool>(p, "Comb", V(-4, 2), hairZone);
        // The comb needs 40 rubs. The comb test drags it twice with 31 move events each and checks
        // the hair after each drag.
        c.combTool.rubCount = 40;
        // The dye has no target collider. Its effect is read from the paint checker's Progress.
        c.hairColorTool = Tool<BaseTool>(p, "Dye", V(-4, 1));
        c.lipglossTool = Tool<CollisionEnterTool>(p, "LipGloss", V(-4, 0), mouthZone);
        c.eyelashTool = Tool<CollisionEnterTool>(p, "EyeLash", V(-4, -1), eyeZone);
        c.blusherTool = Tool<CollisionEnterTool>(p, "Blusher", V(-4, -2), cheekZone);
        Set(c, "firstToolsPlate secondTools girl scissorAni", first, bar, girl, New<Animator>(ui, "ScissorAni"));
        Bar("LipGlossTools");
        Bar("BlusherTools");
        Bar("EyeLashTools");

        HairCutView v = Host.NewPrefab("PopView/HairCutView").AddComponent<HairCutView>();
        v.content = New<Transform>(v.transform, "Content");
        // Cut0 at (-1, 0) sits below Cut1 at (-1, 1). The view's scissors need two rubs on each.
        Image[] cut = { At<Image>(v.content, "Cut0", -1, 0), At<Image>(v.content, "Cut1", -1, 1) };
        RubTool s = Tool<RubTool>(v.content, "ViewScissor", V(0, -2), cut.Select(i => i.gameObject.AddComponent<BoxCollider2D>()).ToArray());
        s.rubCount = 2;
        Set(v, "btnClose scissorTool scissorAni hairs", New<Image>(v.content, "Close").gameObject, s, New<Animator>(v.content), cut);

        EyeLashView e = Host.NewPrefab("PopView/EyeLashView").AddComponent<EyeLashView>();
        e.content = New<Transform>(e.transform, "Content");
        e.btnClose = New<Image>(e.content, "Close").gameObject;
        e.lashCanvas = At<Transform>(e.content, "LashCanvas", 0, 1);
        e.toolContainer = At<Transform>(e.content, "Box", 0, 0);
        // Two lash lines at x = -0.5 and 0.5, y = 1, each with an original and a success image.
        // Their colliders are the perm tool's targets, and the tool needs two rubs.
        var lines = Enumerable.Range(0, 2).Select(i => new PermEyelashesTool.LashSprite
        {
            original = New<Image>(e.lashCanvas), success = New<Image>(e.lashCanvas),
            col = At<BoxCollider2D>(e.lashCanvas, "Line" + i, i - 0.5f, 1)
        }).ToList();
        e.tool = Tool<PermEyelashesTool>(e.toolContainer, "Perm", V(0, -2), lines.Select(l => l.col).ToArray());
        e.tool.rubCount = 2;
        e.tool.LashSprites = lines;
    }

    [Fact]
    public void Bedroom_haircut_view_cuts_tip_after_tip_and_opens_again_after_a_close()
    {
        // No tools are finished in advance.
        Start();
        Assert.Contains("Lv3/lv3story", Host.Sounds);
        // The first view is closed at once, and the second drag must open it again.
        Drag(c.scissorTool, tipZone);
        Tap(Shown<HairCutView>(), "Close", 2);
        Drag(c.scissorTool, tipZone);
        HairCutView v = Shown<HairCutView>();
        Transform s = v.content.Find("ViewScissor"), cut0 = v.content.Find("Cut0"), cut1 = v.content.Find("Cut1");
        Drag(s, cut1, 4);                   // not the tip shown yet: nothing
        Assert.True(cut0.GetComponent<BoxCollider2D>().enabled);
        Drag(s, cut0, 2);
        Drag(s, cut1, 2);
        Run(5);
        // After 5 s the scissors are done, the view is destroyed (Unity's == null) and the tip
        // zone is off.
        Assert.True(c.scissorTool.toolFinished && v == null && !tipZone.enabled);
        Assert.Contains("ChangeState", girlAni.played);
        Assert.Equal(-4, c.toolsPlate.transform.position.x, 2);    // the next tools come in
    }

    [Fact]
    public void Bedroom_comb_changes_the_hair_every_20_rubs_then_the_dye_colours_it()
    {
        // Only the scissors are finished in advance.
        Start("Scissor");
        Drag(c.hairColorTool, hairZone, 20);     // the dye before the comb: not usable yet
        Assert.Equal(0, checker.Progress);
        // After the first drag, hairs 1 and 2 show. After the second, only hair 3 of the later
        // ones remains, and the comb is done.
        Drag(c.combTool, hairZone, 30);
        Assert.True(!hairs[0].activeSelf && hairs[1].activeSelf && hairs[2].activeSelf);
        Drag(c.combTool, hairZone, 30);
        Assert.True(!hairs[2].activeSelf && hairs[3].activeSelf && c.combTool.toolFinished);

        GameObject dye = c.hairColorTool.gameObject;
        Host.BeginDrag(dye);
        // Zigzags across the hair zone from x 0.4 to 1.6 on the rows y = 1.6, 1.8, 2.0, 2.2 and
        // 2.4. That is five rows with three events per pass, then one last move to (1.6, 2.5).
        for (float y = 1.6f; y < 2.5f; y += 0.2f)
        {
            Host.DragTo(dye, new Vector3(0.4f, y), 3);
            Host.DragTo(dye, new Vector3(1.6f, y), 3);
        }
        Host.DragTo(dye, new Vector3(1.6f, 2.5f), 1);
        Host.EndDrag(dye);
        Run(1);
        // Over 98% painted finishes the dye and hides both the painter and the last hair.
        Assert.True(checker.Progress > 0.98f && c.hairColorTool.toolFinished && !painter.gameObject.activeSelf && !hairs[3].activeSelf);
    }

    [Fact]
    public void Bedroom_lip_gloss_blusher_and_eyelashes_make_6_of_6_and_the_level_done()
    {
        Start("Scissor", "Comb", "Dye");
        Drag(c.lipglossTool, mouthZone);
        Run(2);
        // Item 1 for the lip gloss gives mouth_1, and item 0 for the blusher gives blusher_face_0.
        Pick(bar, 1);
        Drag(c.blusherTool, cheekZone);
        Run(2);
        Pick(bar, 0);
        Assert.EndsWith("mouth_1.png", Tex(mouth));
        Assert.EndsWith("blusher_face_0.png", Tex(blusher));

        // eyelashes: the view closed at once opens again; every line permed, then a lash from the bar
        Drag(c.eyelashTool, eyeZone);
        Tap(Shown<EyeLashView>(), "Close", 2);
        Drag(c.eyelashTool, eyeZone);
        EyeLashView e = Shown<EyeLashView>();
        Drag(e.tool, e.tool.LashSprites[0].col, 3);
        // One permed line out of two leaves the tool unfinished.
        Assert.False(e.tool.toolFinished);
        int unfinished = 0;
        // Counts EyeLashUnfinished calls. A count of zero after the close means the view ended
        // finished.
        e.EyeLashUnfinished += () => unfinished++;
        Drag(e.tool, e.tool.LashSprites[1].col, 3);
        Tap(e, "Close", 3);                                 // in the wait after the last line: it ends finished
        Assert.True(e == null && unfinished == 0);
        Pick(bar, 1);
        Assert.EndsWith("eyelash_1.png", Tex(eyelash));

        // Every tool under the plate must be finished. t.name labels the one that failed.
        Assert.All(c.toolsPlate.GetComponentsInChildren<BaseTool>(), t => Assert.True(t.toolFinished, t.name));
        OpenPresent();
        RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 15);
        // Finishing level 3 sets ToCompleteId to 3.
        Assert.Equal(3, GameData.Instance.ToCompleteId);
    }
}

public class Level35PartyTests : Level35Test
{
    PartyController c;
    SecondTools bar;
    BeamZone beams;
    Transform cakes;
    SpriteRenderer led, banner, logo;
    BoxCollider2D ledZone, cakeZone, bannerZone, logoZone, beamZone;
    SkeletonAnimation evelyn;

    protected override void Build()
    {
        Transform ui = LevelScene(5);
        c = Controller<PartyController>(ui);
        Transform game = New<Transform>(null, "GameLayer");
        ledZone = Zone(game, "LedWall", 0, 3);
        bannerZone = Zone(game, "Wall", 2, 3);
        logoZone = Zone(game, "Stage", -2, 3);
        cakeZone = Zone(game, "Table", 0, -2);
        beamZone = Zone(game, "Ceiling", 2, 0);
        bar = At<SecondTools>(ui, "Second", -3, 0);
        beams = New<BeamZone>(null, "Beams");
        // Each BeamZone field is set by its own name to a renderer of that name.
        foreach (string n in new[] { "leftBeam", "rightBeam", "leftLight", "rightLight", "shadow" })
            Set(beams, n, New<SpriteRenderer>(beams.transform, n));
        UIEffect story = New<UIEffect>(ui, "Story");
        // The story view starts hidden and does not show itself.
        story.autoShow = false;
        story.gameObject.SetActive(false);
        // The names line up by position. Only evelyn is kept, for the talk check.
        Set(c, "secondTools gameLayer led decoration logo beamZone cakeContainer storyController haley evelyn jason", bar, game,
            led = New<SpriteRenderer>(game), banner = New<SpriteRenderer>(game), logo = New<SpriteRenderer>(game), beams,
            cakes = New<Transform>(game, "Cakes"), story, New<SkeletonAnimation>(null), evelyn = New<SkeletonAnimation>(null), New<SkeletonAnimation>(null));
        Transform p = c.toolsPlate.transform;
        c.ledTool = Tool<CollisionEnterTool>(p, "LED", V(-4, 2), ledZone);
        c.cakeTool = Tool<CollisionEnterTool>(p, "Cake", V(-4, 1), cakeZone);
        c.decorationTool = Tool<CollisionEnterTool>(p, "Banner", V(-4, 0), bannerZone);
        c.logoTool = Tool<CollisionEnterTool>(p, "Logo", V(-4, -1), logoZone);
        c.beamTool = Tool<CollisionEnterTool>(p, "Beam", V(-4, -2), beamZone);
        // Bars for the LED, decoration and beam. The cake and logo use views.
        foreach (string n in new[] { "LEDTools", "DecorationTools", "BeamTools" })
            Bar(n);

        CakeView v = Host.NewPrefab("PopView/CakeView").AddComponent<CakeView>();
        Transform vc = v.content = New<Transform>(v.transform, "Content");
        Transform cake = New<Transform>(vc, "Cake");
        // Two toppings, t0 and t1, serve as both the fruits and the cream. Picking item 1 of a
        // part gives "t1".
        Sprite[] toppings = { Resources.Load<Sprite>("t0"), Resources.Load<Sprite>("t1") };
        Set(v, "scrollBar iconsContent cakeRoot cake card arrFruits arrCream", New<ScrollRect>(vc), New<RectTransform>(vc, "Icons"), cake,
            New<SpriteRenderer>(cake, "Bottom"), New<SpriteRenderer>(cake, "Card"), toppings, toppings);
        foreach (string n in new[] { "Color", "FirstFruit", "SecondFruit", "Cream", "Card" })
        {
            RectTransform icons = New<RectTransform>(v.transform, n + "s");
            Items(icons, n);
            // f has a lower-case first letter. For example, "FirstFruit" gives btnFirstFruitTool,
            // firstFruitIcons, firstFruitIncons and firstFruitContainer, and both icon fields get
            // the same object.
            string f = char.ToLower(n[0]) + n.Substring(1);
            Set(v, $"btn{n}Tool {f}Icons {f}Incons", New<Image>(vc, n + "Btn").gameObject, icons, icons);
            // Only the two fruits and the cream get a renderer on the cake.
            if (n != "Color" && n != "Card")
                Set(v, f + "Container", New<SpriteRenderer>(cake, n + "On").transform);
        }
        Set(v, "btnClose", New<Image>(vc, "Close").gameObject);

        LogoView l = Host.NewPrefab("PopView/LogoView").AddComponent<LogoView>();
        Transform lc = l.content = New<Transform>(l.transform, "Content");
        Transform slots = New<Transform>(lc, "Slots"), pieces = New<Transform>(lc, "Pieces");
        GameObject box = New<Transform>(lc, "ToolBox").gameObject;
        box.SetActive(false);
        var slotList = new List<RectTransform>();
        var pieceList = new List<FixPiece>();
        for (int i = 0; i < 4; i++)
        {
            // Integer division puts slot 0 at (-0.5, -0.5), slot 1 at (0.5, -0.5), slot 2 at
            // (-0.5, 0.5) and slot 3 at (0.5, 0.5). The pieces start in a column at x = 0, with y
            // from -1.5 to 1.5.
            BoxCollider2D slot = Zone(slots, "Slot" + i, i % 2 - 0.5f, i / 2 - 0.5f);
            slotList.Add((RectTransform)slot.transform);
            FixPiece piece = Tool<FixPiece>(pieces, "Piece" + i, V(0, i - 1.5f));
            piece.fixTarget = slot;
            piece.collidersContainer = slots;
            piece.UpdateColsStartDrag = true;
            pieceList.Add(piece);
        }
        // PiecesGroup is a non-public nested type, so it is found by reflection and created with
        // its non-public constructor allowed.
        Type gt = typeof(LogoView).GetNestedType("PiecesGroup", BindingFlags.NonPublic);
        object group = Activator.CreateInstance(gt, true);
        Set(group, "tableRoot toolRoot pieceShadowRoot piecePoints pieces pieceShadows", slots.gameObject, pieces.gameObject, New<Image>(lc, "Shadow"),
            Enumerable.Range(0, 4).Select(i => At<RectTransform>(pieces, "Point" + i, -3, i - 1.5f)).ToList(), pieceList, slotList);
        // A list of that exact type is built with MakeGenericType, so reflection can assign it to
        // lstPieceGourps without a type mismatch.
        IList groups = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(gt));
        groups.Add(group);
        Transform choose = New<Transform>(lc, "Choose");
        // The logo choices are Logo0 and Logo1 under Choose.
        Set(l, "btnClose chooseContainer toolBox lstPieceGourps chooseBtns", New<Image>(lc, "Close").gameObject, choose, box, groups, Items(choose, "Logo"));
    }

    [Fact]
    public void Party_cake_view_decorates_the_cake_and_puts_a_copy_on_the_table()
    {
        Start();
        Assert.Contains("Lv5/lv5story", Host.Sounds);
        Drag(c.cakeTool, cakeZone);
        CakeView v = Shown<CakeView>();
        Drag(c.ledTool, ledZone);               // another tool while the view is open: nothing
        Assert.True(!ledZone.enabled && bar.transform.childCount == 0);
        // Color1 is tapped directly, while each other part needs its button tapped first.
        Tap(v, "Color1");
        foreach (string n in new[] { "FirstFruit", "SecondFruit", "Cream", "Card" })
        {
            Tap(v, n + "Btn");
            Tap(v, n + "1");
        }
        Tap(v, "Close", 1);
        // The copy on the table is the first child of Cakes.
        Transform copy = cakes.GetChild(0);
        Assert.EndsWith("cake_bottom_1.png", Tex(copy.Find("Bottom").GetComponent<SpriteRenderer>()));
        Assert.EndsWith("card_1.png", Tex(copy.Find("Card").GetComponent<SpriteRenderer>()));
        Assert.Equal("t1", copy.Find("CreamOn").GetComponent<SpriteRenderer>().sprite.name);
        // Every renderer on the copy must be on the "Prop" sorting layer.
        Assert.All(copy.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal("Prop", r.sortingLayerName));
        Assert.True(v == null && ledZone.enabled && c.cakeTool.toolFinished);
    }

    [Fact]
    public void Party_logo_choice_and_4_piece_jigsaw_put_the_logo_up()
    {
        Start();
        Drag(c.logoTool, logoZone);
        LogoView l = Shown<LogoView>();
        // Logo0 is chosen, with 3 s allowed for the jigsaw to appear.
        Tap(l, "Logo0", 3);
        Transform[] pieces = Enumerable.Range(0, 4).Select(i => l.content.Find("Pieces/Piece" + i)).ToArray();
        Transform[] slots = Enumerable.Range(0, 4).Select(i => l.content.Find("Slots/Slot" + i)).ToArray();
        Drag(pieces[0], slots[1], 2);           // on another piece's slot: it goes back
        // The slot collider still on and the piece's drag still enabled show that nothing was
        // placed.
        Assert.True(slots[1].GetComponent<BoxCollider2D>().enabled && pieces[0].GetComponent<UGUIDrag>().enabled);
        for (int i = 0; i < 4; i++)
            Drag(pieces[i], slots[i]);
        Run(4);
        Assert.EndsWith("logo_0.png", Tex(logo));
        Assert.True(l == null && c.logoTool.toolFinished);
    }

    [Fact]
    public void Party_led_banner_and_beams_bars_then_the_talk_lead_to_NextApp()
    {
        // Cake and Logo are finished in advance, so only the three bar tools remain.
        Start("Cake", "Logo");
        Drag(c.ledTool, ledZone);
        Pick(bar, 1);
        Drag(c.decorationTool, bannerZone);
        Pick(bar, 0);
        Drag(c.beamTool, beamZone);
        Pick(bar, 1);
        Assert.EndsWith("led_1.png", Tex(led));
        Assert.EndsWith("decoration_0.png", Tex(banner));
        // An alpha of 1 means the banner is shown.
        Assert.Equal(1f, banner.color.a);
        Assert.EndsWith("beam_1.png", Tex(beams.leftBeam));

        // all 5: the confrontation talk, skipped once under way; then the present and the ending app
        RunUntil(() => Host.Sounds.Contains("Lv5/haley6"), 15);
        Assert.Contains("2_1_get_in", evelyn.state.Played);
        // The skip button is found by name under the HUD, after the talk has begun.
        Tap(c.publicBtnListController, "Skip");
        OpenPresent();
        // Skipping under way means the later voice is never played.
        Assert.DoesNotContain("Lv5/haley12", Host.Sounds);
        RunUntil(() => SceneManager.GetActiveScene().name == "NextApp", 15);
    }
}
