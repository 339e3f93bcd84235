/*
 * Exercises the game's scene tools under xUnit by building each tool the way a scene would,
 * driving pointer input through Host, advancing time with Run or Host.Frame, and asserting on
 * positions, pixels, child counts, sounds and events. ToolsB supplies the shared fixture and
 * builders, and each test class derives from it, so every test gets its own fixture. The
 * constructor builds the base scene, the star prefab and the indicators, and subscribes to the
 * tool-done message. The `done` list therefore records, in order, each tool that reports
 * completion during a test. Tests compare it with the tools they expect to finish.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Builders for the scene tools: a tool as a scene holds it, hair/targets, indicators, the star prefab.</summary>
public abstract class ToolsB : GameTest
{
    /// <summary>
    /// Filled only by the listener added in the constructor, one entry per EVENT_TOOL_DONE message,
    /// so a tool that finished twice would appear twice.
    /// </summary>
    protected readonly List<BaseTool> done = new List<BaseTool>();
    /// <summary>
    /// Holds one child arrow per pending target while a tool is in use; Arrows reads its child
    /// count.
    /// </summary>
    protected Indicators indicators;

    /// <summary>
    /// xUnit creates a new instance for each test method, so this setup and the listener are made
    /// afresh before every test.
    /// </summary>
    protected ToolsB()
    {
        BaseScene();
        // The returned object is not kept; the prefab only has to exist before the tools run.
        Host.NewPrefab("1toolstar");
        indicators = New<Indicators>(null, "Indicators");
        indicators.tipsPrefab = Host.NewPrefab("tips").AddComponent<ToolTips>();
        // The method group adds the tool carried by the message to `done`.
        Messenger.AddListener<BaseTool>(BaseTool.EVENT_TOOL_DONE, done.Add);
    }

    // a UGUI tool: raycast image, UGUIDrag with a trigger point, the tool's image
    protected static T Tool<T>(Vector3 pos, bool drag = true) where T : BaseTool
    {
        // The root image is named after the tool type and is the raycast target that receives the
        // drag.
        Image image = New<Image>(null, typeof(T).Name, pos);
        // Tools that are only tapped, such as NextPageTool, pass false and get no UGUIDrag.
        if (drag)
            image.gameObject.AddComponent<UGUIDrag>().triggerPos = New<Transform>(image.transform, "trigger");
        T tool = image.gameObject.AddComponent<T>();
        tool.tool_default_Image = New<Image>(image.transform, "image");
        return tool;
    }

    /// <summary>
    /// The box is a square of side `size`, so a default box at (1, 0) spans x from 0.75 to 1.25.
    /// </summary>
    protected static BoxCollider2D Box(string name, Vector3 pos, float size = 0.5f)
    {
        BoxCollider2D box = New<BoxCollider2D>(null, name, pos);
        box.size = Vector2.one * size;
        return box;
    }

    // 20 check points every 0.25 along x in a container at (-2, 0); a foam prefab
    protected static ScribbleCheckData Foam(out Transform prefab, out Transform container)
    {
        // The points lie at local x 0 to 4.75 inside a container placed at x -2, so in world space
        // they run from -2 to 2.75. Tests reach point i at -2 + i * 0.25.
        prefab = Host.NewPrefab("foam").transform;
        container = New<Transform>(null, "foams", V(-2, 0));
        var data = new ScribbleCheckData { gridSize = new Vector2(10, 10) };
        for (int i = 0; i < 20; i++)
            data.checkPoints.Add(new Vector2(i * 0.25f, 0));
        return data;
    }

    protected static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);

    protected static Texture2D Tex(Color c, int size = 4)
    {
        // Every one of the size * size pixels is set to the same colour.
        var t = new Texture2D(size, size);
        t.SetPixels(Enumerable.Repeat(c, size * size).ToArray());
        return t;
    }

    // a 1x1 unit canvas (100x100 px)
    protected static RenderTexturePainter Canvas(Vector3 pos)
    {
        RenderTexturePainter p = New<RenderTexturePainter>(null, "canvas", pos);
        p.canvasWidth = p.canvasHeight = 100;
        // With auto-init off, the canvas stays uninitialised until a tool paints on it, which lets
        // tests check that cleaning an unpainted canvas does not initialise it.
        p.isAutoInit = false;
        return p;
    }

    /// <summary>
    /// Pixels are read row by row, so (50, 55) on a 100 px canvas is index 55 * 100 + 50 = 5550.
    /// </summary>
    protected static Color Px(RenderTexturePainter p, int x, int y) => p.renderTexture.pixels[y * p.renderTexture.width + x];

    /// <summary>
    /// The tool jumps to `from` in one step, so the stroke starts there rather than at the tool's
    /// rest position. It then moves to `to` in `steps` steps.
    /// </summary>
    protected static void Stroke(Component tool, Vector3 from, Vector3 to, int steps = 10)
    {
        Begin(tool);
        To(tool, from, 1);
        To(tool, to, steps);
        End(tool);
        Run(0.5f); // the tool goes back
    }

    protected int Arrows => indicators.transform.childCount;

    /// <summary>
    /// Begin, To and End wrap the host's drag calls so a test can pass any component of the tool.
    /// </summary>
    protected static void Begin(Component c) => Host.BeginDrag(c.gameObject);
    protected static void To(Component c, Vector3 p, int steps = 5) => Host.DragTo(c.gameObject, p, steps);
    protected static void End(Component c) => Host.EndDrag(c.gameObject);
}

public class ToolsBStayTests : ToolsB
{
    [Fact]
    public void ShaveTool_shaves_each_hair_held_on_then_finishes()
    {
        // The two hairs are far enough apart that the razor can rest on one without touching the
        // other.
        BoxCollider2D h1 = Box("hair1", V(1, 0)), h2 = Box("hair2", V(2, 1));
        ShaveTool shave = Tool<ShaveTool>(V(-3, -2));
        shave.colliders = new Collider2D[] { h1, h2 };
        shave.nostrilsSprite = new Sprite[0];
        // One frame runs before any input so the tools are set up.
        Host.Frame();

        Begin(shave);
        Host.Frame();
        // Each collider still to be shaved has its own arrow.
        Assert.Equal(2, Arrows);
        To(shave, h1.transform.position);
        Run(1.1f); // two ticks, then the razor leaves: the hair stays
        To(shave, V(0, -2));
        Run(1);
        // Unity's overloaded == reports a destroyed object as null, which is why these checks
        // compare with null instead of using Assert.Null.
        Assert.True(h1 != null);
        To(shave, h1.transform.position);
        Run(1.6f);
        Assert.True(h1 == null);
        Assert.Equal(1, Arrows);
        // The shaved hair leaves a falling clone behind, and no tool is done while a hair remains.
        Assert.NotNull(GameObject.Find("hair1(Clone)"));
        Assert.Empty(done);
        To(shave, h2.transform.position);
        Run(1.6f);
        End(shave);
        Run(2.5f);
        Assert.True(h2 == null);
        // The razor reports done once, only after the last hair is gone.
        Assert.Equal(new BaseTool[] { shave }, done);
        Assert.True(shave.toolFinished);
        Assert.Null(GameObject.Find("hair2(Clone)")); // the falling hair is gone too
        Assert.Equal(0, Arrows);
    }

    [Fact]
    public void AnimationTool_plays_in_place_then_finishes()
    {
        BoxCollider2D spot = Box("spot", V(1, 1));
        AnimationTool tool = Tool<AnimationTool>(V(-3, -2));
        tool.colliders = new Collider2D[] { spot };
        // The trigger sits 0.3 up and right of the tool, so dragging the tool to (0.8, 0.8) puts
        // it inside the spot's box, which spans 0.75 to 1.25. At (0, 2.5) it lies at (0.3, 2.8),
        // well off the spot.
        tool.GetComponent<UGUIDrag>().triggerPos.localPosition = V(0.3f, 0.3f);
        SkeletonAnimation anim = New<SkeletonAnimation>(null, "anim");
        anim.gameObject.SetActive(false);
        tool.animationTrans = anim.transform;
        tool.animFixPosition = New<Transform>(anim.transform, "fix", V(0.5f, 0));
        tool.animationName = "brush";
        Host.Frame();

        Begin(tool);
        To(tool, V(0, 2.5f)); // off the spot: nothing plays
        Run(2);
        Assert.False(anim.gameObject.activeSelf);
        To(tool, V(0.8f, 0.8f)); // trigger at (1.1, 1.1): in place
        Host.Frame();
        Assert.True(anim.gameObject.activeSelf);
        // Once in place, both the trigger and the animation's fix point are snapped onto the
        // spot's position.
        Assert.Equal(spot.transform.position, tool.GetComponent<UGUIDrag>().triggerPos.position);
        Assert.Equal(spot.transform.position, tool.animFixPosition.position);
        Run(0.6f);
        End(tool); // let go before it is done
        // Releasing before the animation completes hides it again and counts nothing as done.
        Assert.False(anim.gameObject.activeSelf);
        Run(0.5f);
        Begin(tool);
        To(tool, V(0.8f, 0.8f));
        Run(1.6f);
        Assert.False(anim.gameObject.activeSelf);
        Assert.Equal(new BaseTool[] { tool }, done);
        Run(0.5f);
        // After finishing, the tool returns to where it started.
        Assert.Equal(V(-3, -2), tool.transform.position);
        End(tool);
        Host.Drag(tool.gameObject, V(0.8f, 0.8f)); // a finished tool plays no more
        // Only two plays are recorded, the interrupted one and the completed one; the drag after
        // finishing adds none.
        Assert.Equal(new[] { "brush", "brush" }, anim.state.Played);
    }
}

public class ToolsBFoamTests : ToolsB
{
    [Fact]
    public void FoamTool_fills_check_points_and_FoamCleanTool_rinses()
    {
        FoamTool foam = Tool<FoamTool>(V(3, -3));
        foam.checkData = Foam(out foam.foamPrefab, out foam.foamAddContainer);
        FoamCleanTool shower = Tool<FoamCleanTool>(V(-3, -3));
        shower.foamTools = new[] { foam };
        int added = 0, rinsed = 0;
        foam.onAddComplete += () => added++;
        foam.onRemoveComplete += () => rinsed++;
        Host.Frame();

        foam.AddFoam(V(0, 2)); // off the check points
        Assert.Equal(0, foam.foamCount);
        for (int i = 0; i < 20; i++)
        {
            // A y of 0.05 keeps each call next to check point i, so one foam is added per call.
            foam.AddFoam(V(-2 + i * 0.25f, 0.05f));
            Assert.Equal(i >= 18 ? 1 : 0, added); // 19 of 20 = 95%
        }
        Assert.Equal(20, foam.foamAddContainer.childCount);
        Run(0.5f);
        // Foam grows in over time, so its scale is only checked after half a second.
        Assert.True(foam.foamAddContainer.GetChild(0).localScale.x > 0);

        Begin(shower);
        To(shower, V(-2, 0), 1);
        // Ten steps from x -2 to 0.5 pass over the eleven points from -2 to 0.5, leaving 9 of 20.
        // The range also accepts 10 in case the last point is missed.
        To(shower, V(0.5f, 0), 10);
        Assert.InRange(foam.foamCount, 9, 10);
        Assert.Equal(0, rinsed);
        To(shower, V(3, 0), 10);
        End(shower);
        // The rinse completes once, only after the shower has crossed the remaining points and
        // been released.
        Assert.Equal(1, rinsed);
        Run(0.5f);
        Assert.Equal(0, foam.foamAddContainer.childCount);
        for (int i = 0; i < 19; i++)                    // foamed again after the rinse: complete again
            foam.AddFoam(V(-2 + i * 0.25f, 0.05f));
        // Foaming 19 points again raises the add-complete event a second time.
        Assert.Equal(2, added);
    }

    [Fact]
    public void FoamToolNoHand_foams_under_the_pointer_and_the_cleaner_finishes()
    {
        FoamToolNoHand foam = Tool<FoamToolNoHand>(V(3, -3));
        foam.checkData = Foam(out foam.foamPrefab, out foam.foamAddContainer);
        FoamCleanToolNoHand shower = Tool<FoamCleanToolNoHand>(V(-3, -3));
        shower.foamTools = new[] { foam };
        Host.Frame();

        Begin(foam);
        // At y 2 the pointer is over no check point, so nothing is added.
        To(foam, V(-2, 2), 4); // over no check point
        Assert.Equal(0, foam.foamAddContainer.childCount);
        To(foam, V(-2, 0), 1);
        // Nineteen steps of 0.25 from x -2 reach 2.75, so each of the 20 points is passed once.
        To(foam, V(2.75f, 0), 19);
        End(foam);
        Assert.Equal(20, foam.foamAddContainer.childCount);
        Assert.False(foam.isCleared());
        Run(1);

        Begin(shower);
        To(shower, V(-2, 0), 1);
        // Twelve steps reach x 1, rinsing only the 13 points up to there, so the cleaner is not
        // done yet.
        To(shower, V(1, 0), 12);
        Assert.Empty(done);
        To(shower, V(3, 0), 8);
        End(shower);
        Assert.True(foam.isCleared());
        Assert.Equal(new BaseTool[] { shower }, done);
        Run(0.5f);
        Assert.Equal(0, foam.foamAddContainer.childCount);
        Assert.Equal(V(-3, -3), shower.transform.position);
    }
}

public class ToolsBPaintTests : ToolsB
{
    [Fact]
    public void ScribbleTool_paints_the_source_cleaners_erase_and_ResetStatus_fades()
    {
        RenderTexturePainter canvas = Canvas(Vector3.zero), scratch = Canvas(V(2, 2));
        ScribbleTool pen = Tool<ScribbleTool>(V(-3, -3));
        pen.painterCanvas = canvas;
        // The pen finds its source through this cache by the path set next, so no load is needed.
        BasePageManager.cachedTexture2D["hair"] = Tex(Red); // preloaded
        pen.sourceTexPath = "hair";
        pen.penTex = new Texture2D(20, 20);
        ScribbleCleanTool sponge = Tool<ScribbleCleanTool>(V(3, -3));
        sponge.painterCanvas = new[] { canvas };
        // The scratch canvas starts initialised and filled with blue, and the eraser clears it in
        // place.
        scratch.isErase = true;
        scratch.isAutoInit = true;
        scratch.sourceTexture = Tex(Blue);
        EarserTool eraser = Tool<EarserTool>(V(0, -3));
        eraser.painterCanvas = new[] { scratch };
        Host.Frame();

        Stroke(sponge, V(-1, 0), V(1, 0)); // nothing painted yet: nothing to clean
        Assert.False(canvas.isInited);
        Stroke(pen, V(-1, 0), V(1, 0));
        // The pen stroke at y 0 colours row 55 but not row 80. The sponge at y 0.15 then clears
        // row 55 and leaves row 45 red.
        Assert.Equal(Red, Px(canvas, 50, 55));
        Assert.Equal(0, Px(canvas, 50, 80).a);
        Stroke(sponge, V(-1, 0.15f), V(1, 0.15f));
        Assert.Equal(0, Px(canvas, 50, 55).a);
        Assert.Equal(Red, Px(canvas, 50, 45));

        Assert.Equal(Blue, Px(scratch, 50, 50));
        Stroke(eraser, V(1.5f, 2), V(2.5f, 2));
        Assert.Equal(0, Px(scratch, 50, 50).a);
        // Row 90 is beyond the eraser's reach, so it keeps the blue source.
        Assert.Equal(Blue, Px(scratch, 50, 90));

        // ResetStatus fades the canvas out, and 25 frames take its alpha below 0.6.
        pen.ResetStatus();
        Host.Frame(25);
        Assert.True(canvas.canvasAlpha < 0.6f);
        pen.ResetStatus(); // starts the fade over
        Host.Frame(30);
        // Restarting the fade means the canvas is still in use 30 frames later. It is only
        // released after 25 more, when its render texture is dropped.
        Assert.True(canvas.isInited);
        Host.Frame(25);
        Assert.False(canvas.isInited);
        Assert.Null(canvas.renderTexture);
    }

    [Fact]
    public void MakeupTool_brushes_colour_on_and_MakeupCleanTool_removes_it()
    {
        RenderTexturePainter face = Canvas(Vector3.zero);
        MakeupTool brush = Tool<MakeupTool>(V(-3, -3));
        brush.painterCanvas = face;
        brush.sourceTex = Tex(Red);
        brush.penTex = new Texture2D(20, 20);
        MakeupCleanTool towel = Tool<MakeupCleanTool>(V(3, -3));
        towel.painterCanvas = new[] { face };
        Host.Frame();

        Stroke(towel, V(-1, 0), V(1, 0)); // no makeup yet: nothing to remove
        // Cleaning with no makeup on must neither initialise the face canvas nor hide it.
        Assert.False(face.isInited);
        Assert.True(face.gameObject.activeSelf);
        Stroke(brush, V(-1, 0), V(1, 0));
        Assert.Equal(Red, Px(face, 50, 55));
        Assert.Equal(0, Px(face, 50, 80).a);
        // Painting leaves no temporary canvas object behind.
        Assert.Null(GameObject.Find("temp paint canvas"));
        Stroke(towel, V(-1, 0.15f), V(1, 0.15f));
        // After the towel, the pixel at row 55 has full green, unlike the red brushed on, while
        // row 45 keeps the red.
        Assert.Equal(1, Px(face, 50, 55).g);
        Assert.Equal(Red, Px(face, 50, 45));
        Assert.True(face.gameObject.activeSelf);
        Assert.Null(GameObject.Find("temp paint canvas"));
    }
}

/// <summary>
/// A pop-up view whose success result is set by the test through `ok`.
/// </summary>
public class OkView : ToolPopView
{
    public bool ok;
    public override bool isSuccess() => ok;
}

public class ToolsBPageTests : ToolsB
{
    [Fact]
    public void NextPageTool_tap_shows_loading_then_the_next_scene()
    {
        SceneLoadingPrefab();
        // The tool is only tapped, so it is built without drag handling.
        NextPageTool next = Tool<NextPageTool>(V(3, -3), false);
        next.nextPageName = "Level_2";
        Host.Frame();

        Host.Click(next.gameObject);
        Host.Click(next.gameObject); // a second tap is not taken
        // xUnit's Single counts the matching entries, so exactly one click sound proves that the
        // second tap was ignored.
        Assert.Single(Host.Sounds, "UI/button36");
        Run(1.5f);
        Assert.True(SceneLoading.current.loadingContent.gameObject.activeSelf);
        // Waits at most 5 for the scene switch, then up to 3 for the loading screen to remove
        // itself.
        RunUntil(() => SceneManager.GetActiveScene().name == "Level_2", 5);
        RunUntil(() => SceneLoading.current == null, 3);
        Assert.Null(GameObject.Find("[SceneLoading]"));
    }

    [Fact]
    public void PopViewTool_opens_its_view_on_the_target_and_finishes_on_success()
    {
        BoxCollider2D table = Box("table", V(1, 1));
        OkView view = New<OkView>(null, "view");
        view.content = New<Transform>(view.transform, "content", V(0, 0.5f));
        view.gameObject.SetActive(false);
        PopViewTool tool = Tool<PopViewTool>(V(-3, -2));
        tool.colliders = new Collider2D[] { table };
        tool.popView = view;
        Host.Frame();

        // The first pass hides the view without success and the second with success, so only the
        // second may finish the tool.
        for (int i = 0; i < 2; i++)
        {
            Begin(tool);
            To(tool, V(0, 2), 3); // not on the table
            Assert.False(view.isShow);
            To(tool, table.transform.position, 3);
            End(tool);
            Assert.True(view.isShow);
            // The tool is hidden while its view is open and shown again at its start position once
            // the view is hidden.
            Assert.False(tool.gameObject.activeSelf);
            Run(1);
            Assert.Equal(Vector3.one, view.content.localScale);
            Assert.Equal(V(0, 0.5f), view.content.position);
            view.ok = i == 1;
            view.hide();
            Assert.True(tool.gameObject.activeSelf);
            Assert.Equal(V(-3, -2), tool.transform.position);
            // After the first hide `done` is still empty; after the second it holds the tool.
            Assert.Equal(i, done.Count);
            Run(1);
            Assert.False(view.gameObject.activeSelf);
        }
        Assert.Equal(new BaseTool[] { tool }, done);
        // The view opened twice, so the open sound is heard twice.
        Assert.Equal(2, Host.Sounds.Count(s => s == "UI/pop_up_open"));
    }
}

public class ToolsBSpriteTests : ToolsB
{
    static T Sprite<T>(Vector3 pos) where T : MonoBehaviour
    {
        // Each sprite tool gets a 0.2 unit collider to be pressed on and a SpriteDrag to move it.
        SpriteRenderer sr = New<SpriteRenderer>(null, typeof(T).Name, pos);
        sr.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one * 0.2f;
        sr.gameObject.AddComponent<SpriteDrag>();
        return sr.gameObject.AddComponent<T>();
    }

    // press on the sprite, move the held pointer along the path, a frame at each point
    static void Hold(Component c, params Vector3[] path)
    {
        Host.MouseDown(c.gameObject);
        foreach (Vector3 p in path)
        {
            Host.SetPointer(p, true);
            Host.Frame();
        }
    }

    /// <summary>
    /// Like Hold, then releases and gives the tool half a second to settle.
    /// </summary>
    static void Move(Component c, params Vector3[] path)
    {
        Hold(c, path);
        Host.MouseUp(c.gameObject);
        Run(0.5f);
    }

    /// <summary>
    /// Gives the points from index `from` to `to` inclusive at the foam check-point spacing. For
    /// example, Line(0, 0, 16) gives 17 points from x -2 to 2.
    /// </summary>
    static Vector3[] Line(float y, int from, int to) => Enumerable.Range(from, to - from + 1).Select(i => V(-2 + i * 0.25f, y)).ToArray();

    [Fact]
    public void Sprite_tools_hover_clamp_foam_rinse_and_scribble()
    {
        BoxCollider2D target = Box("target", V(1, 1)), zone = Box("zone", V(-2, 2), 1);
        var trigger = Sprite<SpriteCollisionTriggerTool>(V(-3, -3));
        trigger.cols = new Collider2D[] { target };
        var dragger = Sprite<SpriteDragTool>(V(-2, 2));
        dragger.dragZone = zone;
        var foam = Sprite<SpriteFoamTool>(V(3, -3));
        foam.checkData = Foam(out foam.foamPrefab, out foam.foamAddContainer);
        var rinse = Sprite<SpriteFoamCleanTool>(V(3, -2));
        rinse.foamTool = foam;
        RenderTexturePainter canvas = Canvas(V(0, -2));
        canvas.isAutoInit = true;
        canvas.brushScale = 2;   // the default pen, scaled: two strokes cover the paper
        PaintCompleteChecker checker = canvas.gameObject.AddComponent<PaintCompleteChecker>();
        var pen = Sprite<SpriteScribbleTool>(V(-3, -2));
        pen.painters = new[] { canvas };
        var log = new List<string>();
        trigger.onBeginDrag.AddListener(() => log.Add("begin"));
        trigger.onHover.AddListener(() => log.Add("hover " + trigger.hoverCollider2D.name));
        trigger.onEndDrag.AddListener(() => log.Add("end"));
        dragger.onDragMove.AddListener(() => log.Add("move"));
        foam.onComplete += () => log.Add("foamed");
        rinse.onComplete += () => log.Add("rinsed");
        pen.onComplete += () => log.Add("painted");
        float progress = 0;
        foam.onProgress += f => progress = f;
        Host.Frame();

        Move(trigger, Vector3.zero, zone.transform.position, target.transform.position);
        // The trigger only reports hovering over colliders in its list, so passing over the zone
        // logs nothing.
        Assert.Equal(new[] { "begin", "hover target", "end" }, log);
        Assert.Equal(V(-3, -3), trigger.transform.position);
        Hold(dragger, V(-1, 3));
        // The zone spans -2.5 to -1.5 in x and 1.5 to 2.5 in y, so a pointer at (-1, 3) is clamped
        // to the corner (-1.5, 2.5).
        Assert.Equal(V(-1.5f, 2.5f), dragger.transform.position);
        Host.MouseUp(dragger.gameObject);
        Assert.Equal("move", log.Last());

        Move(foam, Line(0, 0, 16));
        Assert.Equal(17, foam.foamAddContainer.childCount);
        Assert.Equal(0.95f, progress, 3); // 17 of 20, counted from 90%
        Move(foam, Line(0, 17, 19)); // 18 of 20 = 90%
        Assert.Equal(18, foam.foamAddContainer.childCount);
        Move(rinse, Line(0, 0, 19));
        Assert.Equal(0, foam.foamAddContainer.childCount);
        // The first four entries are begin, hover, end and move; foam and rinse each complete
        // once.
        Assert.Equal(new[] { "foamed", "rinsed" }, log.Skip(4));

        Move(pen, V(-1, -1), V(1, -1)); // beside the canvas
        Assert.Equal(0, checker.Progress);
        // Builds a zigzag over the canvas at (0, -2): (-0.45, -2.25), (0.45, -2.25), then (0.45,
        // -1.75), (-0.45, -1.75).
        Move(pen, new[] { -0.25f, 0.25f }.SelectMany((y, i) => new[] { -0.45f, 0.45f }.Select(x => V(i % 2 == 0 ? x : -x, y - 2))).ToArray());
        Assert.Equal(1, checker.Progress);
        Assert.Equal("painted", log.Last());
        Assert.Equal(1, Px(canvas, 50, 50).a);
    }
}

public class ToolsBBarTests : ToolsB
{
    [Fact]
    public void ToolsPlate_pops_hides_blocks_and_second_bar_loads_and_selects()
    {
        ToolsPlate plate = New<ToolsPlate>(null, "plate", V(0, -3));
        BaseTool a = Tool<BaseTool>(V(-1, -3)), b = Tool<BaseTool>(V(1, -3));
        a.transform.SetParent(plate.transform, true);
        b.transform.SetParent(plate.transform, true);
        // SetBlock(false) stops the plate's other tools from dragging, and SetBlock(true) lets
        // them drag again, as the checks on b show. Tool a blocks the others for the span of its
        // own drag.
        a.onToolStart.AddListener(() => plate.SetBlock(false));
        a.onToolEnd.AddListener(() => plate.SetBlock(true));
        int popped = 0;
        plate.OnPopTools += () => popped++;
        Host.Frame();
        // Until popped, the plate rests out of view at x -200.
        Assert.Equal(-200, plate.transform.localPosition.x);
        plate.PopTools(0.5f);
        Run(1.6f);
        Assert.Equal(V(0, -3), plate.transform.localPosition);
        Assert.Equal(1, popped);
        Assert.Contains("UI/RopeSwing", Host.Sounds);

        Begin(a);
        To(a, Vector3.zero);
        Assert.Equal(Vector3.zero, a.transform.position); // the tool that blocks the others still drags
        End(a);
        Run(0.5f);
        plate.SetBlock(false);
        Begin(b);
        To(b, Vector3.zero);
        Assert.Equal(V(1, -3), b.transform.position);
        End(b);
        plate.SetBlock(true);
        Host.Drag(b.gameObject, Vector3.zero);
        Assert.NotEqual(V(1, -3), b.transform.position);
        plate.HideTools();
        Run(1.1f);
        Assert.Equal(-200, plate.transform.localPosition.x);

        GameObject prefab = Host.NewPrefab("SecondTool/lip");
        GameObject ok = New<Image>(prefab.transform, "ok").gameObject;
        prefab.AddComponent<ToolsImageLoader>().selectBtn = ok;
        SecondTools second = New<SecondTools>(null, "second");
        int shown = 0, hidden = 0, selected = 0;
        second.OnPopTools += () => shown++;
        second.OnHideTools += () => hidden++;
        Host.Frame();
        // The returned loader belongs to the loaded copy, not the prefab, so its button is read
        // from it below.
        ToolsImageLoader loader = second.loadSecondTools("SecondTool/lip").GetComponent<ToolsImageLoader>();
        loader.OnSelectItem += () => selected++;
        second.popTools();
        Run(2.1f);
        Assert.Equal(V(0, 0), second.transform.localPosition);
        ok = loader.selectBtn;
        Host.Click(ok); // hidden until an item is picked
        // Once the button is shown, a click selects the item and hides the button again.
        loader.showSelectBtn();
        Host.Click(ok);
        Assert.False(ok.activeSelf);
        second.hideTools(0, false); // kept for its next use
        Run(1.1f);
        // Hiding with false keeps the loaded copy as a child, while hiding with true removes it.
        Assert.Equal(1, second.transform.childCount);
        second.popTools();
        Run(2.1f);
        second.hideTools(0, true);
        Run(1.1f);
        Assert.Equal(-200, second.transform.localPosition.x);
        Assert.Equal(0, second.transform.childCount);
        // Shown and hidden twice, but an item was selected only once.
        Assert.Equal(new[] { 2, 2, 1 }, new[] { shown, hidden, selected });
    }

    [Fact]
    public void StepCollect_steps_and_ScrollMap_moves_by_page()
    {
        StepCollect steps = New<StepCollect>(null, "steps");
        steps.steps = Enumerable.Range(0, 3).Select(i => New<Transform>(steps.transform, "s" + i).gameObject).ToArray();
        // Only s0 starts visible; each step call shows exactly one step.
        steps.steps[1].SetActive(false);
        steps.steps[2].SetActive(false);
        Transform map = New<Transform>(null, "map");
        // Positions are in world units under a 0.01 scale, so the one-page offset of 7.68 is 768
        // in the content's local units.
        map.localScale = Vector3.one * 0.01f;
        ScrollMap scroll = New<ScrollMap>(null, "scroll");
        scroll.mapContent = New<RectTransform>(map, "content");
        Host.Frame();
        string Shown() => string.Join(",", steps.steps.Where(s => s.activeSelf).Select(s => s.name));

        steps.NextStep();
        steps.NextStep();
        Assert.True(steps.IsOver());
        // Without recycling, moving past either end stays on the end step.
        steps.NextStep(); // past the last step
        Assert.Equal("s2", Shown());
        steps.PrevStep();
        Assert.Equal("s1", Shown());
        steps.PrevStep();
        steps.PrevStep(); // before the first
        Assert.Equal("s0", Shown());
        steps.NextStep();
        Assert.Equal("s1", Shown());
        steps.isRecycle = true;
        // With recycling, two steps from s1 wrap round to s0, and one step back wraps to s2.
        steps.NextStep();
        steps.NextStep();
        Assert.Equal("s0", Shown());
        steps.PrevStep(); // a recycled list goes round both ways
        Assert.Equal("s2", Shown());

        scroll.moveRight(false);
        Assert.Equal(-7.68f, scroll.mapContent.position.x, 3);
        // Pages count from 1, since page 1 puts the content back at 0. Asking for page 5 ends at
        // the same place as one move right.
        scroll.moveToPage(1, false);
        Assert.Equal(0, scroll.mapContent.position.x, 3);
        scroll.moveToPage(5, false); // past the last page
        Assert.Equal(-7.68f, scroll.mapContent.position.x, 3);
        // An animated move needs time to run before its end position is checked.
        scroll.moveLeft(true);
        Run(1.1f);
        Assert.Equal(7.68f, scroll.mapContent.position.x, 3);
        scroll.centerTarget(2, false);
        // Centring target 2 leaves the content at 5.68, which is 2 left of where the animated move
        // put it.
        Assert.Equal(5.68f, scroll.mapContent.position.x, 3);
    }
}
