/*
 * Builds UGUI tool bars in a base scene and drives each tool type with simulated taps, drags,
 * pointer moves and frames, asserting positions, scales, sounds and an ordered log of tool events.
 * The kit's constructor builds the scene, the star prefab, Indicators with its tips prefab, and a
 * listener for BaseTool.EVENT_TOOL_DONE; Tool<T> then logs start, end and finished into the same
 * list. xUnit creates a new instance for each test, so the log starts empty every time. Tips
 * counts the indicator children, which the tests use to see target markers appear during a drag
 * and vanish after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Builders for the UGUI tools of a level's tool bar.</summary>
public abstract class ToolsAKit : GameTest
{
    protected readonly Transform ui;
    /// <summary>
    /// The ordered record that every test asserts against, either whole or by range.
    /// </summary>
    protected readonly List<string> log = new List<string>();

    protected ToolsAKit()
    {
        ui = BaseScene();
        Host.NewPrefab("1toolstar");
        Indicators ind = New<Indicators>(null, "Indicators");
        ind.tipsPrefab = Host.NewPrefab("ToolTips").AddComponent<ToolTips>();
        // The done entry carries toolName, which follows the GameObject name: done BaseTool here,
        // done A for a part named A.
        Messenger.AddListener<BaseTool>(BaseTool.EVENT_TOOL_DONE, x => log.Add("done " + x.toolName));
    }

    /// <summary>A tool as its prefab holds it: root Image + tool + UGUIDrag, the tool image, done icon, trigger point.</summary>
    protected T Tool<T>(Vector3 pos, params Collider2D[] targets) where T : BaseTool
    {
        // The root Image is named after T and placed at pos, which is the home that drags tween
        // back to.
        GameObject go = New<Image>(ui, typeof(T).Name, pos).gameObject;
        T t = go.AddComponent<T>();
        t.tool_default_Image = New<Image>(go.transform, "img");
        t.tool_done_img = New<Image>(go.transform, "done");
        go.AddComponent<UGUIDrag>().triggerPos = New<Transform>(go.transform, "trigger");
        // Only collision trigger tools take the target colliders; for other tools the targets are
        // dropped.
        if (t is CollisionTriggerTool c)
            c.colliders = targets;
        t.onToolStart.AddListener(() => log.Add("start"));
        t.onToolEnd.AddListener(() => log.Add("end"));
        // OnFinished is wired with +=, so finished is logged on every raise, twice for two
        // finishTool calls.
        t.OnFinished += x => log.Add("finished");
        return t;
    }

    /// <summary>
    /// With a null parent the collider sits at the scene root; only the listed targets count as
    /// hover targets.
    /// </summary>
    protected static BoxCollider2D Target(string name, float x, float y, Transform parent = null) =>
        New<BoxCollider2D>(parent, name, new Vector3(x, y, 0));

    /// <summary>A whole drag, then the time the tool takes to tween back.</summary>
    protected static void DragBack(Component c, Vector3 to, int steps = 5)
    {
        Host.Drag(c.gameObject, to, steps);
        Run(0.4f);
    }

    protected static int Tips => Indicators.Instance.transform.childCount;
}

public class ToolsABaseToolTests : ToolsAKit
{
    [Fact]
    public void BaseTool_taps_drags_back_and_finishes_once()
    {
        BaseTool t = Tool<BaseTool>(V(-2, -2));
        Sprite used = Resources.Load<Sprite>("Tools/used");
        t.tool_used_sprite = used;
        t.dragingToolSoundPath = "Tools/drag";
        t.onToolClick.AddListener(() => log.Add("click"));
        t.OnToolTweenOver += x => log.Add("back");
        Host.Frame();

        // A tap lifts the default image above 10 in local y and turns drag off during the bounce;
        // after 0.5 it is back at 0 and drag is on again.
        Host.Click(t.gameObject);
        Host.Frame(6);
        Assert.True(t.tool_default_Image.transform.localPosition.y > 10);
        Assert.False(t.drag.enabled);
        Run(0.5f);
        Assert.Equal(0, t.tool_default_Image.transform.localPosition.y, 3);
        Assert.True(t.drag.enabled);

        // Beginning a drag swaps in the used sprite, and the tool follows the pointer exactly;
        // after release it tweens home within 0.5, and the sprite goes back to null because none
        // was set.
        Host.BeginDrag(t.gameObject);
        Assert.Same(used, t.tool_default_Image.sprite);
        Host.DragTo(t.gameObject, V(1, 1));
        Assert.Equal(V(1, 1), t.transform.position);
        Host.EndDrag(t.gameObject);
        Run(0.5f);
        Assert.Equal(V(-2, -2), t.transform.position);
        Assert.Null(t.tool_default_Image.sprite);
        Assert.Equal(new[] { "click", "start", "end", "back" }, log);
        // The tap and the drag start each play button36, followed by the drag sound and the popup
        // sound, asserted in play order.
        Assert.Equal(new[] { "UI/button36", "UI/button36", "Tools/drag", "UI/hd_fx_sys_popup" }, Host.Sounds);

        Assert.False(t.tool_done_img.gameObject.activeSelf);
        // A second finishTool logs finished again but no second done event; these are log entries
        // 4 to 6.
        t.finishTool();
        t.finishTool();
        Assert.Equal(new[] { "done BaseTool", "finished", "finished" }, log.GetRange(4, 3));
        Assert.True(t.tool_done_img.gameObject.activeSelf);
        // The star prefab lands at the tool's position moved one unit along z.
        Assert.Equal(V(-2, -2) + Vector3.forward, GameObject.Find("1toolstar(Clone)").transform.position);
    }

    [Fact]
    public void BaseTool_canUse_restrict_and_edge_flip()
    {
        BaseTool t = Tool<BaseTool>(V(0, -2));
        t.canUseSprite = Resources.Load<Sprite>("Tools/mask");
        Host.Frame();
        // Setting canUse to false adds one canUseImg overlay even when it is set twice, and blocks
        // dragging, so the drag leaves the tool home and logs nothing.
        t.canUse = false;
        t.canUse = false;   // once more: still the one overlay
        Transform overlay = t.transform.Find("canUseImg");
        Assert.Single(t.GetComponentsInChildren<Image>(), i => i.name == "canUseImg");
        Host.Drag(t.gameObject, V(1, 1));
        Assert.Equal(V(0, -2), t.transform.position);
        Assert.Empty(log);

        // Setting it back to true destroys the overlay after a frame.
        t.canUse = true;
        Host.Frame();
        Assert.True(overlay == null);
        // With restrict on, a drag to (-5, 6) is clamped to (-3.84, 5), and canEdgeFlip mirrors
        // the image to x scale -1 on the left; at (5.1, 0) it clamps to 3.84 and the image
        // unflips.
        t.restrict = t.canEdgeFlip = true;
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(-5, 6));
        Assert.Equal(V(-3.84f, 5), t.transform.position);
        Assert.Equal(-1, t.tool_default_Image.transform.localScale.x);
        Host.DragTo(t.gameObject, V(5.1f, 0));
        Assert.Equal(V(3.84f, 0), t.transform.position);
        Assert.Equal(1, t.tool_default_Image.transform.localScale.x);
        Host.EndDrag(t.gameObject);
        Assert.Equal(new[] { "start", "end" }, log);
    }
}

public class ToolsAHoverTests : ToolsAKit
{
    /// <summary>
    /// Logs hover with the names of the reported colliders joined by commas, and out, then runs a
    /// frame so that the tool starts before dragging.
    /// </summary>
    void Hover(CollisionTriggerTool t)
    {
        t.OnHoverEvent += (x, cols) => log.Add("hover " + string.Join(",", System.Array.ConvertAll(cols, c => c.name)));
        t.OnHoverOutEvent += x => log.Add("out");
        Host.Frame();
    }

    [Fact]
    public void CollisionTriggerTool_reports_hover_and_shows_indicators_while_dragging()
    {
        // other is not a target, so only a and b get indicators (Tips 2), with a first.
        Target("other", 0, 2);
        var t = Tool<CollisionTriggerTool>(V(0, -2), Target("a", 2, 0), Target("b", -2, 2));
        t.GetComponent<UGUIDrag>().triggerPos.position = V(0, -1);   // hover is read 1 above the tool's centre
        Hover(t);
        Host.BeginDrag(t.gameObject);
        Host.Frame();
        Assert.Equal(2, Tips);
        Assert.Equal("a", Indicators.Instance.transform.GetChild(0).name);
        Host.DragTo(t.gameObject, V(2, 0), 1);   // the tool on a, its trigger point off it: no hover
        // With the trigger 1 above the tool: at (2,-1) it reads (2,0) on a, giving hover a; at
        // (0,1) it reads other, a non-target, giving out; at (0,-1) it reads empty space with no
        // event; at (-2,1) it reads b, giving hover b.
        Host.DragTo(t.gameObject, V(2, -1), 1);
        Host.DragTo(t.gameObject, V(0, 1), 1);
        Host.DragTo(t.gameObject, V(0, -1), 1);
        Host.DragTo(t.gameObject, V(-2, 1), 1);
        Host.EndDrag(t.gameObject);
        Host.Frame();
        // Ending the drag clears the indicators and logs end without an out for b.
        Assert.Equal(0, Tips);
        Assert.Equal(new[] { "start", "hover a", "out", "hover b", "end" }, log);
    }

    [Fact]
    public void CollisionClickTool_tap_squashes_then_pastes_its_index()
    {
        var pasted = new List<int>();
        var tools = new[] { Tool<CollisionClickTool>(V(-1, -3)), Tool<CollisionClickTool>(V(1, -3)) };
        // Tool 1 has index 1 and a stretched scale (1,2,1), which shows the squash returns to the
        // scale that was set rather than to one.
        tools[1].toolIndex = 1;
        tools[1].tool_default_Image.transform.localScale = new Vector3(1, 2, 1);
        foreach (var t in tools)
        {
            // DestroyImmediate removes the drag at once, so these tools react only to taps.
            Object.DestroyImmediate(t.GetComponent<UGUIDrag>());
            t.OnPastered += x => pasted.Add(x.toolIndex);
        }
        Host.Frame();
        // A tap squashes the image below 0.8 in x; a second tap during the squash still plays the
        // button sound but pastes nothing, and after 0.3 the scale is restored.
        Host.Click(tools[1].gameObject);
        Host.Frame(6);
        Assert.True(tools[1].tool_default_Image.transform.localScale.x < 0.8f);
        Host.Click(tools[1].gameObject);
        Assert.Empty(pasted);
        Run(0.3f);
        Assert.Equal(new Vector3(1, 2, 1), tools[1].tool_default_Image.transform.localScale);
        Host.Click(tools[0].gameObject);
        Run(0.4f);
        // Each tool pastes only when its squash ends, so tools[1] pastes before tools[0], logging
        // 1 then 0.
        Assert.Equal(new[] { 1, 0 }, pasted);
        Assert.Equal(new[] { "UI/button36", "UI/button36", "UI/button36" }, Host.Sounds);
    }

    [Fact]
    public void CollisionEnterTool_reports_each_zone_entered()
    {
        var t = Tool<CollisionEnterTool>(V(0, -2), Target("z1", 2, 0), Target("z2", -2, 0));
        t.OnEnterZone += (x, col) => log.Add("enter " + col.name);
        t.OnDragStart += x => log.Add("dragStart");
        t.OnDragEnd += x => log.Add("dragEnd");
        Host.Frame();
        // A first drag to (0,2) touches no zone, so it logs only start, dragStart, end and
        // dragEnd.
        DragBack(t, V(0, 2), 1);
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(2, 0), 1);
        Host.Frame();
        // While this tool is dragged, no indicators show.
        Assert.Equal(0, Tips);
        // Each zone entered logs once, in the order it was entered.
        Host.DragTo(t.gameObject, V(-2, 0), 1);
        Host.EndDrag(t.gameObject);
        Assert.Equal(new[] { "start", "dragStart", "end", "dragEnd", "start", "dragStart", "enter z1", "enter z2", "end", "dragEnd" }, log);
    }

    [Fact]
    public void CollisionReplaceTool_pastes_on_a_target_and_goes_back()
    {
        BoxCollider2D a = Target("a", 2, 0), b = Target("b", -2, 0);
        var t1 = Tool<CollisionReplaceTool>(V(-1, -3), a, b);
        var t2 = Tool<CollisionReplaceTool>(V(1, -3), a, b);
        t2.toolIndex = 1;
        foreach (var t in new[] { t1, t2 })
            t.OnPastered += (x, col) => log.Add(x.toolIndex + " on " + col.name);
        Host.Frame();
        // t1 dropped on a pastes there and disables a; t2 dropped on the taken a goes home with no
        // paste, while dropped on b it pastes and still returns to its start.
        DragBack(t1, V(2, 0));
        Assert.False(a.enabled);
        DragBack(t2, V(2, 0));
        DragBack(t2, V(-2, 0));
        Assert.Equal(V(1, -3), t2.transform.position);
        // With both pasted, b is disabled, t1 can no longer drag and t2's root image stops taking
        // raycasts; a further drag of t1 leaves it home and logs nothing.
        Assert.False(b.enabled || t1.drag.canDrag || t2.GetComponent<Image>().raycastTarget);
        Host.Drag(t1.gameObject, V(-2, 0));
        Assert.Equal(V(-1, -3), t1.transform.position);
        Assert.Equal(new[] { "start", "0 on a", "end", "start", "end", "start", "1 on b", "end" }, log);
    }

    [Fact]
    public void CollisionSpriteTool_hovers_with_a_SpriteDrag()
    {
        // The sprite tool is a collider with SpriteDrag rather than a UGUI drag; the held pointer
        // moves it directly each frame.
        var t = New<BoxCollider2D>(null, "spriteTool", V(0, -2)).gameObject.AddComponent<CollisionSpriteTool>();
        t.gameObject.AddComponent<SpriteDrag>();
        t.colliders = new Collider2D[] { Target("a", 2, 0), Target("b", -2, 0) };
        Target("other", 0, 2);
        Hover(t);
        Host.MouseDown(t.gameObject);
        // The pointer path gives hover a on a, out on other, which is not a target, nothing at the
        // origin, and hover b on b.
        foreach (Vector3 p in new[] { V(2, 0), V(0, 2), V(0, 0), V(-2, 0) })
        {
            Host.SetPointer(p, true);
            Host.Frame();
            Assert.Equal(p, t.transform.position);
        }
        // Release tweens the tool home within 0.4.
        Host.MouseUp(t.gameObject);
        Run(0.4f);
        Assert.Equal(V(0, -2), t.transform.position);
        Assert.Equal(new[] { "hover a", "out", "hover b" }, log);
    }
}

public class ToolsACleanFixRubTests : ToolsAKit
{
    /// <summary>A clean tool with its plate (hidden off the left edge) and the items to clean under one container.</summary>
    T Cleaner<T>(params Vector3[] items) where T : CleanTool
    {
        var t = Tool<T>(V(0, -3));
        t.tool_default_Image.sprite = Resources.Load<Sprite>("tongs");
        t.tool_used_sprite = Resources.Load<Sprite>("tongs used");
        // The plate starts at (-6,-2), off the left edge; the clean test shows it slides to x -4.6
        // once an item is taken.
        t.plate = New<SpriteRenderer>(null, "plate", V(-6, -2)).gameObject.AddComponent<Plate>();
        t.plate.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("plate");
        t.plate.gameObject.AddComponent<BoxCollider2D>();
        t.plate.emptySprite = New<SpriteRenderer>(t.plate.transform, "empty").transform;
        t.plate.spritesLayer = New<Transform>(t.plate.transform, "sprites");
        t.collidersContainer = New<Transform>(null, "items");
        // Each item gets a RubCounter under collidersContainer, so GetChild(0) is the first
        // position given.
        foreach (Vector3 p in items)
            Target("item", p.x, p.y, t.collidersContainer).gameObject.AddComponent<RubCounter>();
        Host.Frame();
        return t;
    }

    [Fact]
    public void CleanTool_puts_each_item_on_the_plate_then_finishes()
    {
        var t = Cleaner<CleanTool>(V(2, 0), V(2, 2));
        // cleanCount 2 means both items must reach the plate; a first drag to (-2,1) touches
        // nothing and logs only start and end.
        t.cleanCount = 2;
        Transform item = t.collidersContainer.GetChild(0);
        DragBack(t, V(-2, 1));
        Assert.Equal(new[] { "start", "end" }, log);
        Host.BeginDrag(t.gameObject);
        // Touching the item at (2,0.1) hides it, the plate slides in to -4.6 and one tip shows; a
        // drop on the plate then returns the tool home.
        Host.DragTo(t.gameObject, V(2, 0.1f), 1);
        Assert.False(item.gameObject.activeSelf);
        Run(1);
        Assert.Equal(-4.6f, t.plate.transform.position.x, 3);
        Assert.Equal(1, Tips);
        Host.DragTo(t.gameObject, V(-4.6f, -2), 1);
        Host.EndDrag(t.gameObject);
        Run(1);
        Assert.Equal(V(0, -3), t.transform.position);
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(2, 2), 1);
        Run(1);
        Host.DragTo(t.gameObject, V(-4.6f, -2), 1);
        Run(1);
        Host.DragTo(t.gameObject, V(0, 0), 1);   // finished while held: the finger moves on, the tool stays home
        Host.EndDrag(t.gameObject);
        Assert.Equal(V(0, -3), t.transform.position);
        Assert.True(t.tool_done_img.gameObject.activeSelf && t.tool_default_Image.sprite.name == "tongs");
        // done and finished are logged during the third drag, before end, and after release the
        // sprite is tongs again and the done image is on.
        Assert.Equal(new[] { "start", "end", "start", "end", "start", "done CleanTool", "finished", "end" }, log);
        Assert.Contains("Tools/place", Host.Sounds);
    }

    [Fact]
    public void RubCleanTool_rubs_the_item_small_before_taking_it()
    {
        var t = Cleaner<RubCleanTool>(V(2, 0));
        // With hoverCount 3, three drag steps over the item leave it at scale 0.6 and still shown,
        // and the fourth step takes it.
        t.hoverCount = 3;
        Transform item = t.collidersContainer.GetChild(0);
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(2, 0), 1);
        Host.DragTo(t.gameObject, V(2, 0.2f), 2);
        Assert.Equal(0.6f, item.localScale.x, 3);
        Assert.True(item.gameObject.activeSelf);
        Host.DragTo(t.gameObject, V(2, 0.1f), 1);
        Assert.False(item.gameObject.activeSelf);
        Run(1);
        Host.DragTo(t.gameObject, V(-4.6f, -2), 1);
        Run(1);
        Host.EndDrag(t.gameObject);
        Assert.Equal(new[] { "start", "done RubCleanTool", "finished", "end" }, log);
    }

    /// <summary>A part (FixTool) whose fix point is 0.5 right of its centre; its slot alone in its container.</summary>
    FixTool Part(string name, float x, float slotX)
    {
        // Each slot is the only child of its own container, so a part is fixed only on its own
        // slot.
        var t = Tool<FixTool>(V(x, -3));
        t.name = name;
        t.collidersContainer = Target("slot" + name, slotX, 0, New<Transform>(null, name + " slots")).transform.parent;
        // The fix point sits 0.5 right of the tool's centre, and fixing puts it exactly on the
        // slot centre.
        t.fixPistion = New<Transform>(t.transform, "fix", V(x + 0.5f, -3));
        t.OnToolFixed.AddListener(() => log.Add("fixed " + name));
        t.onToolClick.AddListener(() => log.Add("click " + name));
        return t;
    }

    [Fact]
    public void FixTool_snaps_each_part_on_its_own_slot()
    {
        FixTool a = Part("A", -1, 2), b = Part("B", 1, -2);
        Host.Frame();
        // A dropped on B's slot at (-2,0) goes home; dropped on its own slot it is fixed, logging
        // fixed, done and finished but no end for that drag.
        DragBack(a, V(-2, 0));
        Assert.Equal(V(-1, -3), a.transform.position);
        DragBack(a, V(2, 0));
        DragBack(b, V(-2, 0));
        Assert.Equal(V(2, 0), a.fixPistion.position);
        Assert.Equal(V(-2, 0), b.fixPistion.position);
        Assert.True(b.tool_done_img.gameObject.activeSelf);
        Assert.Equal(new[] { "start", "end", "start", "fixed A", "done A", "finished", "start", "fixed B", "done B", "finished" }, log);
    }

    [Fact]
    public void A_fixed_part_tapped_does_not_jump_loose()
    {
        FixTool a = Part("A", -1, 2);
        Host.Frame();
        DragBack(a, V(2, 0));
        Vector3 img = a.tool_default_Image.transform.localPosition;
        // A tap on a fixed part plays the button sound and logs click, but the image stays where
        // it is, drag stays off, and a later drag leaves the fix point on its slot.
        Host.Click(a.gameObject);
        Run(0.5f);
        Assert.Equal(img, a.tool_default_Image.transform.localPosition);
        Assert.False(a.drag.enabled);
        DragBack(a, V(0, 0));
        Assert.Equal(V(2, 0), a.fixPistion.position);
        Assert.Equal(new[] { "start", "fixed A", "done A", "finished", "click A" }, log);
        Assert.Equal("UI/button36", Host.Sounds[Host.Sounds.Count - 1]);
    }

    [Fact]
    public void CleanTool_dropped_before_the_plate_gives_the_item_back()
    {
        var t = Cleaner<CleanTool>(V(2, 0));
        // The plate trigger point sits 1 above the tool's centre.
        t.toPlateTriggerPos = New<Transform>(t.transform, "plateTrigger", V(0, -2));
        Collider2D item = t.collidersContainer.GetComponentInChildren<Collider2D>();
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(2, 0), 1);
        Assert.False(item.gameObject.activeSelf);
        // Releasing while holding the item gives it back, active with its collider on, and the
        // plate does not show.
        Host.EndDrag(t.gameObject);
        Assert.True(item.gameObject.activeSelf && item.enabled);
        Assert.False(t.plate.isShowing);
        Run(1.5f);
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(2, 0), 1);
        Run(1);
        // At (-4.6,-2) the trigger is at y -1, off the plate at y -2, so nothing finishes; at
        // (-4.6,-3) the trigger reaches the plate.
        Host.DragTo(t.gameObject, V(-4.6f, -2), 1);
        Run(1);
        Assert.DoesNotContain("finished", log);
        Host.DragTo(t.gameObject, V(-4.6f, -3), 1);
        Run(1);
        Assert.Contains("finished", log);
    }

    [Fact]
    public void SpriteRubFadeTool_fades_each_sprite_then_finishes()
    {
        var sprites = new[] { Target("a", 2, 0), Target("b", -2, 0) };
        // c has a sprite but is not a target, so passing over it rubs nothing.
        Target("c", 0, 2).gameObject.AddComponent<SpriteRenderer>();
        var t = Tool<SpriteRubFadeTool>(V(0, -3), sprites);
        // With rubCount 2 and spriteCount 2, each sprite fades by half per rub, so b is at alpha
        // 0.5 after one rub, and the tool finishes after both sprites are done.
        t.rubCount = 2;
        t.spriteCount = 2;
        t.OnRubEvent += (x, col) => log.Add("rub " + col.name);
        t.OnRubSuccessEvent += (x, col) => log.Add("rubbed " + col.name);
        foreach (var c in sprites)
            c.gameObject.AddComponent<SpriteRenderer>();
        Host.Frame();
        Host.BeginDrag(t.gameObject);
        foreach (Vector3 p in new[] { V(2, 0), V(0, 2), V(-2, 0) })
            Host.DragTo(t.gameObject, p, 1);
        Assert.Equal(0.5f, sprites[1].GetComponent<SpriteRenderer>().color.a);
        Host.DragTo(t.gameObject, V(2, 0), 1);
        // The second rub on a logs rubbed and disables its collider, so the three steps after it
        // add nothing.
        Host.DragTo(t.gameObject, V(2, 0.3f), 3);
        Assert.False(sprites[0].enabled);
        Host.DragTo(t.gameObject, V(-2, 0), 1);
        Host.DragTo(t.gameObject, V(-2, 0.3f), 3);
        // Finishing waits for the release: the done image is still off while held, and done and
        // finished are logged just before end.
        Assert.False(t.tool_done_img.gameObject.activeSelf);
        Host.EndDrag(t.gameObject);
        Run(0.4f);
        Assert.Equal(V(0, -3), t.transform.position);
        Assert.True(t.tool_done_img.gameObject.activeSelf);
        Assert.Equal(new[] { "start", "rub a", "rub b", "rub a", "rubbed a", "rub b", "rubbed b", "done SpriteRubFadeTool", "finished", "end" }, log);
    }

    [Fact]
    public void RubTool_reports_success_on_each_rub_past_the_count_and_restarts_per_drag()
    {
        var t = Tool<RubTool>(V(0, -3), Target("a", 2, 0));
        t.rubCount = 2;
        // resetOnStart sets the rub count back to zero at each drag start.
        t.resetOnStart = true;
        t.OnRubEvent += (x, col) => log.Add("rub");
        t.OnRubSuccessEvent += (x, col) => log.Add("rubbed");
        Host.Frame();
        // Four steps over a, one arriving and three inside it, log rub, rub, rubbed, rubbed: once
        // a rub passes rubCount 2, each further rub logs rubbed instead of rub, and the next
        // drag's single step logs rub again.
        Host.BeginDrag(t.gameObject);
        Host.DragTo(t.gameObject, V(2, 0), 1);
        Host.DragTo(t.gameObject, V(2, 0.3f), 3);
        Host.EndDrag(t.gameObject);
        Run(0.4f);
        DragBack(t, V(2, 0), 1);
        Assert.Equal(new[] { "start", "rub", "rub", "rubbed", "rubbed", "end", "start", "rub", "end" }, log);
    }
}
