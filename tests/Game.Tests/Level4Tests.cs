/*
 * Builds a Level 4 studio scene by hand around a StudioController, fills its serialized fields
 * through reflection with bare tools, invisible collider spots and renderers, then drives it with
 * simulated drags, clicks and time steps. Build creates everything and must run first. Open adds
 * closing the book and waiting for the client's note. Each test then plays one stretch of the
 * level, finishing earlier tools with finishTool so it starts where that stretch begins. The
 * arrays kept as fields hold the spots the tests drag to and then check by colour alpha, active
 * state or collider enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 4 Studio: the scene StudioController runs in, from its book to level done.</summary>
public class Level4Tests : GameTest
{
    StudioController c;
    CollisionEnterTool tapeline, table, fabric, tape, scissor, needle, pinTool;
    Transform canvas;
    SpriteRenderer oneTable, pinZone, dress, girl;
    /// <summary>
    /// Fixed-size arrays that Build fills in place. Their lengths match its loops: nine mats, four
    /// measure start and end pairs, two pin zones and two tapes.
    /// </summary>
    SpriteRenderer[] mat = new SpriteRenderer[9], starts = new SpriteRenderer[4], ends = new SpriteRenderer[4], zones = new SpriteRenderer[2], tapes = new SpriteRenderer[2];
    Pin[] pins = new Pin[2];
    TapePoint[] points = new TapePoint[4];
    Collider2D[] cuts = new Collider2D[4], seamCols = new Collider2D[2];
    EventTriggerListener[] folds = new EventTriggerListener[3];

    /// <summary>
    /// Writes instance field f of o, public or not, and returns the value actually stored. GetField
    /// looks only at o's own type, so a private field declared on a base class is not found here.
    /// </summary>
    static object Set(object o, string f, object v)
    {
        FieldInfo fi = o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // Any reference-type array counts as object[] through array covariance. So mat, points,
        // folds and the other typed arrays are also copied into the field's own collection type,
        // not only the literal object[] tables.
        if (v is object[] items)
        {
            // e is the array's element type, or else the first generic argument, as for a List<T>
            // field.
            Type t = fi.FieldType, e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
            foreach (object i in items) l.Add(i);
            // An array field gets T[] through List<T>.ToArray, and any other field gets the
            // List<T> itself. The returned v is the converted value, which lets T in Build cast
            // Set's result.
            v = t.IsArray ? l.GetType().GetMethod("ToArray").Invoke(l, null) : l;
        }
        fi.SetValue(o, v);
        return v;
    }

    // an instance of a serializable class nested in owner, with its fields
    static object Nest(Type owner, string type, params object[] kv)
    {
        object o = Activator.CreateInstance(owner.GetNestedType(type, BindingFlags.NonPublic));
        // kv is read as name and value pairs, so it must have an even length. Each value goes
        // through Set, so object[] values are converted here too.
        for (int i = 0; i < kv.Length; i += 2) Set(o, (string)kv[i], kv[i + 1]);
        return o;
    }

    /// <summary>
    /// An invisible target: a clear-coloured SpriteRenderer with a square BoxCollider2D whose side
    /// is size, 0.4 by default, enabled only when on is true. Tests later read its colour alpha to
    /// see whether the level lit it.
    /// </summary>
    static SpriteRenderer Spot(Transform parent, string name, float x, float y, bool on = true, float size = 0.4f)
    {
        SpriteRenderer r = New<SpriteRenderer>(parent, name, new Vector3(x, y, 0));
        r.color = Color.clear;
        BoxCollider2D col = r.gameObject.AddComponent<BoxCollider2D>();
        col.size = Vector2.one * size;
        col.enabled = on;
        return r;
    }

    static Collider2D Col(Component c) => c.GetComponent<Collider2D>();

    /// <summary>
    /// The controller's nested CutPath for one collider. Its points are the collider's own
    /// transform and a child named to, one unit below, so each path is a one-unit vertical segment.
    /// </summary>
    static object Path(Type t, Collider2D col) => Nest(t, "CutPath", "col", col, "points", new object[] { col.transform, New<Transform>(col.transform, "to", col.transform.position + Vector3.down) });

    void Build()
    {
        canvas = LevelScene(4);
        DataNoteView note = Host.NewPrefab("PopView/DataNoteView").AddComponent<DataNoteView>();
        note.content = New<Transform>(note.transform, "content");
        // One Image per measurement, wired to dataBust, dataWaist, dataHips and dataLength in that
        // order. The measure test reads them back by child order, so data[i] pairs with starts[i].
        foreach (string d in "Bust Waist Hips Length".Split())
            Set(note, "data" + d, New<Image>(note.content, d));
        Transform bar = Host.NewPrefab("SecondTool/OneTableTools").transform;
        bar.gameObject.AddComponent<ToolsImageLoader>().selectBtn = New<Image>(bar, "ok").gameObject;
        // Two cloth buttons, cloth0 and cloth1, each with an img child as its default image. The
        // table test clicks the second one.
        for (int i = 0; i < 2; i++)
            New<CollisionClickTool>(bar, "cloth" + i).tool_default_Image = New<Image>(bar.Find("cloth" + i), "img");

        c = Controller<StudioController>(canvas);
        Type t = c.GetType();
        ToolsPlate first = New<ToolsPlate>(canvas, "first"), plate = c.toolsPlate;
        // Local helper that makes a CollisionEnterTool on plate p at x -4 and height y, and stores
        // it in the controller field of the same name. tapeline sits on its own first plate; the
        // rest share the controller's toolsPlate, stacked from y 2 down to -3.
        CollisionEnterTool T(ToolsPlate p, string name, int y) => (CollisionEnterTool)Set(c, name, Tool<CollisionEnterTool>(p.transform, name, V(-4, y)));
        tapeline = T(first, "tapelineTool", 3); table = T(plate, "oneTableTool", 2); fabric = T(plate, "fabricTool", 1);
        tape = T(plate, "tapeTool", 0); scissor = T(plate, "scissorTool", -1); needle = T(plate, "needleTool", -2); pinTool = T(plate, "pinTool", -3);
        Transform pinRoot = New<Transform>(pinTool.transform, "pins");
        c.pinRoot = pinRoot.gameObject;
        for (int i = 0; i < 2; i++)
        {
            // Each pin gets its own zone container with one spot: zone0 at x -0.5 and zone1 at x
            // 0.5, both at y -1. The pins' UGUIDrag is off, and pinRoot is made inactive after the
            // loop.
            Pin p = pins[i] = Tool<Pin>(pinRoot, "pin" + i, V(-4, -3));
            p.toolIndex = i;
            p.GetComponent<UGUIDrag>().enabled = false;
            p.collidersContainer = New<Transform>(null, "pinZones" + i);
            zones[i] = Spot(p.collidersContainer, "zone", i - 0.5f, -1);
        }
        pinRoot.gameObject.SetActive(false);
        c.lstPin = pins.ToList();
        pinZone = Spot(null, "pinZone", 0, -2);
        UIEffect npc = New<UIEffect>(null, "npc", new Vector3(2, 0, 0)), tableView = New<UIEffect>(null, "tableView");
        npc.autoShow = tableView.autoShow = false;
        Transform measure = tapeline.collidersContainer = New<Transform>(npc.transform, "measure");
        object[] mps = new object[4];
        for (int i = 0; i < 4; i++)
        {
            // Starts at x 1.5 and ends at x 3, in rows at y 2, 1, 0 and -1. Every collider starts
            // disabled, which is what the measure test's first check relies on.
            starts[i] = Spot(measure, "start" + i, 1.5f, 2 - i, false);
            ends[i] = Spot(measure, "end" + i, 3, 2 - i, false);
            mps[i] = Nest(t, "MeasurePoint", "startPoint", starts[i], "startCol", Col(starts[i]), "endPoint", ends[i], "endCol", Col(ends[i]));
        }
        oneTable = Spot(null, "oneTable", 0, 0, true, 2);
        // The table and the fabric both target the 2-unit oneTable collider.
        table.colliders = fabric.colliders = new[] { Col(oneTable) };
        pinTool.colliders = new[] { Col(pinZone) };
        Transform tapeRoot = tape.collidersContainer = New<Transform>(null, "tapePoints");
        tape.UpdateColsStartDrag = true;
        for (int i = 0; i < 4; i++)
        {
            // x is i % 2 * 2 - 1 and y is 1 - i / 2 * 2. For i = 0..3 this gives (-1,1), (1,1),
            // (-1,-1), (1,-1): points 0 and 1 form the top pair and points 2 and 3 the bottom
            // pair.
            points[i] = Spot(tapeRoot, "point" + i, i % 2 * 2 - 1, 1 - i / 2 * 2).gameObject.AddComponent<TapePoint>();
            Set(points[i], "selfRenderer", points[i].GetComponent<SpriteRenderer>());
            Set(points[i], "selfCol", Col(points[i]));
        }
        for (int i = 0; i < 4; i++)
            Set(points[i], "lstOtherNode", new[] { Nest(typeof(TapePoint), "TapePointNode", "anotherNode", points[i ^ 1], "tape", tapes[i / 2] = tapes[i / 2] ?? Spot(null, "tape", 0, 9)) });
        object[] cutPaths = new object[4], seams = new object[2];
        for (int i = 0; i < 4; i++)
            cutPaths[i] = Path(t, cuts[i] = Col(Spot(null, "cut" + i, i - 1.5f, 0.5f, i == 0)));
        for (int i = 0; i < 2; i++)
            seams[i] = Path(t, seamCols[i] = Col(Spot(null, "seam" + i, i - 0.5f, 0.5f)));
        scissor.colliders = cuts;
        // The scissor targets all four cuts, while the needle targets only seam0.
        needle.colliders = new[] { seamCols[0] };
        for (int i = 0; i < 3; i++)
        {
            folds[i] = New<EventTriggerListener>(null, "fold" + i, new Vector3(i - 1, -1.5f, 0));
            folds[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < 9; i++)
        {
            mat[i] = New<SpriteRenderer>(null, "mat" + i);
            mat[i].gameObject.SetActive(false);
        }
        dress = Spot(null, "dress", -2, -3, true, 1);
        dress.gameObject.AddComponent<SpriteDrag>();
        SpriteCollisionTriggerTool dressTool = dress.gameObject.AddComponent<SpriteCollisionTriggerTool>();
        girl = Spot(null, "girl", 2, 0, true, 2);
        dressTool.cols = new[] { Col(girl) };
        // Controller fields as name and value pairs, applied by the loop below after every object
        // they refer to exists.
        object[] fields = {
            "firstToolsPlate", first, "secondTools", New<SecondTools>(canvas, "second"), "npcController", npc,
            "oneTableController", tableView, "arrMeasurePoints", mps, "rectTapeline", New<RectTransform>(tapeline.transform, "line"),
            "oneTable", oneTable, "arrMat", mat, "arrPinSprite", new Sprite[2], "rectTape", New<RectTransform>(tape.transform, "line"),
            "lstTapePoint", points, "tapeIndicator", New<SpriteRenderer>(null, "tapeTip"), "aniScissor", New<Animator>(null, "scissorAni"),
            "cutPaths", cutPaths, "skirtFoldListener", folds, "needle", New<SkeletonAnimation>(null, "needleAni"), "seamPaths", seams,
            "arrPinsRenderer", zones, "arrTapeRenderer", tapes, "dressTool", dressTool, "girl1", girl.gameObject.AddComponent<SkeletonAnimation>() };
        for (int i = 0; i < fields.Length; i += 2)
            Set(c, (string)fields[i], fields[i + 1]);
    }

    // the level from its Start: book shown, closed by its button, the tools' bar and the client's note up
    void Open()
    {
        Build();
        CloseBook();
        RunUntil(() => Find<DataNoteView>() != null);
        Run(1);
    }

    // one drag of a tool through the points, two drag events to each
    static void Move(Component tool, params Component[] to)
    {
        Host.BeginDrag(tool.gameObject);
        foreach (Component p in to)
            Host.DragTo(tool.gameObject, p.transform.position, 2);
        Host.EndDrag(tool.gameObject);
        Run(0.5f);
    }

    [Fact]
    public void Measure_tapeline_from_each_point_to_its_end_fills_the_client_note()
    {
        Open();
        DataNoteView note = Find<DataNoteView>();
        Image[] data = note.content.GetComponentsInChildren<Image>();
        Move(tapeline, ends[0]);   // the end point before its start: not lit, nothing measured
        Run(2);
        // The note's first value stays clear, and the first start collider stays disabled.
        Assert.Equal(0, data[0].color.a);
        Assert.False(Col(starts[0]).enabled);
        for (int i = 0; i < 4; i++)
        {
            Move(tapeline, starts[i], ends[i]);
            Run(2);
            Assert.Equal(1, data[i].color.a);
            Assert.False(Col(ends[i]).enabled);
        }
        // Once all four pairs are measured, the note closes, the tapeline reports finished and the
        // check button shows.
        Run(5);
        Assert.True(note == null);
        Assert.True(tapeline.toolFinished);
        Assert.True(c.publicBtnListController.btnCheck.activeSelf);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("toolDone"));   // not one of the bar's tools
        Assert.Null(GameObject.Find("npc"));   // the client steps out for the table
        // A second note loaded straight from Resources tests ShowData on its own, apart from the
        // level.
        note = UnityEngine.Object.Instantiate(Resources.Load<DataNoteView>("PopView/DataNoteView"));
        int shown = 0;
        note.OnShowDataEnd += () => shown++;
        Host.Frame();
        note.ShowData(DataNoteView.Data.Bust);   // twice within its delay: counted once
        note.ShowData(DataNoteView.Data.Bust);
        Run(2);
        Assert.Equal(1, shown);
    }

    [Fact]
    public void Table_cloth_fabric_pins_and_tape_each_finish_their_tool()
    {
        Open();
        // Marks the tapeline done directly, so the test begins at the table stretch.
        tapeline.finishTool();
        Run(3);
        Move(fabric, oneTable);   // the fabric before the cloth: not usable yet
        Assert.True(fabric.gameObject.activeSelf);
        Move(table, oneTable);
        Run(2.5f);
        CollisionClickTool[] cloths = canvas.GetComponentsInChildren<CollisionClickTool>();
        Host.Click(cloths[1].gameObject);
        Run(1);
        // The second cloth button puts its art on the table, checked by texture name.
        Assert.Equal("Level4/Scenery/OneTable/onetable_1.png", oneTable.sprite.texture.name);
        Host.Click(GameObject.Find("ok"));
        Run(1.5f);
        Assert.True(table.toolFinished);
        Move(fabric, oneTable);
        Assert.False(fabric.gameObject.activeSelf);
        Assert.True(mat[0].gameObject.activeSelf);
        Move(pinTool, pinZone);
        Move(pins[0], zones[1]);   // the other pin's place: no pin put
        Move(pins[0], zones[0]);
        // zone1 is still clear, because only pin0 has been placed so far.
        Assert.Equal(0, zones[1].color.a);
        Move(pins[1], zones[1]);
        Run(1);
        Assert.Equal(1, zones[0].color.a);
        Assert.Equal(1, zones[1].color.a);
        Assert.True(fabric.toolFinished);
        Move(tape, points[0]);   // let go before its other end: no tape
        Move(tape, points[0], points[1]);
        Assert.Equal(1, tapes[0].color.a);
        Assert.Equal(0, tapes[1].color.a);
        Move(tape, points[2], points[3]);
        Run(1);
        // Once both pairs are taped, every tape point is destroyed, the tape tool reports finished
        // and the scissor becomes usable.
        Assert.True(points.All(p => p == null));
        Assert.True(tape.toolFinished);
        Assert.True(scissor.canUse);
        Assert.Contains("3 / 5", Host.Logs);
    }

    [Fact]
    public void Cut_four_paths_fold_three_seams_then_sew_finish_the_dress()
    {
        Open();
        // The four tools before the scissor are marked done, so the first stretch tested is the
        // cutting.
        foreach (BaseTool tool in new[] { tapeline, table, fabric, tape })
            tool.finishTool();
        Run(3);
        Move(scissor, cuts[1]);   // the second path before the first: closed
        Run(4);
        Assert.False(mat[0].gameObject.activeSelf);
        for (int i = 0; i < 4; i++)
        {
            Move(scissor, cuts[i]);
            Run(4);
            Assert.True(mat[i].gameObject.activeSelf);
        }
        // After the fourth cut, the tape between points 0 and 1 is cleared again.
        Assert.Equal(0, tapes[0].color.a);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(folds[i].gameObject.activeSelf);
            Host.Drag(folds[i].gameObject, folds[i].transform.position + Vector3.down);
            Assert.False(folds[i].gameObject.activeSelf);
        }
        Assert.True(scissor.toolFinished);
        Assert.True(mat[6].gameObject.activeSelf);
        Move(needle, seamCols[0]);
        Run(8);
        Assert.True(needle.toolFinished);
        Assert.True(mat[7].gameObject.activeSelf);
        Assert.Equal(0, zones[0].color.a);   // the pins taken out
    }

    [Fact]
    public void Level4_Studio_plays_from_its_book_to_the_dressed_client_and_level_done()
    {
        Build();
        Run(1.5f);
        Assert.Contains("Lv4/lv4story", Host.Sounds);
        Assert.Null(EventSystem.current);   // the book holds the input
        Host.MouseDown(Find<BookCloseBtn>().gameObject);
        Run(3);
        Assert.Null(Find<LevelBook>());
        Assert.NotNull(EventSystem.current);
        Assert.NotNull(Find<DataNoteView>());
        // The scissor is listed twice, and the log check below expects its done line only once.
        foreach (BaseTool tool in new[] { tapeline, table, fabric, tape, scissor, scissor, needle })
            tool.finishTool();
        Assert.Single(Host.Logs, "toolDone-------------------->scissorTool");   // counted once
        Assert.Contains("5 / 5", Host.Logs);
        Run(2);
        Host.MouseDown(dress.gameObject);   // the dress let go beside the client: back to its place
        Host.SetPointer(new Vector3(-4, 3, 0), true);
        Run(0.2f);
        Host.MouseUp(dress.gameObject);
        Run(1);
        // The dress returns to (-2, -3), the place Build gave it.
        Assert.Equal(new Vector3(-2, -3, 0), dress.transform.position);
        Host.MouseDown(dress.gameObject);
        Host.SetPointer(girl.transform.position, true);
        Run(0.2f);
        Host.MouseUp(dress.gameObject);
        Assert.Contains("animation2", girl.GetComponent<SkeletonAnimation>().state.Played);
        Assert.Contains("Lv4/showevelyn", Host.Sounds);
        Run(5);
        // The PresentView is not there yet 5 s after the drop. One second later it exists,
        // parented to the level canvas.
        Assert.Null(Find<PresentView>());
        Run(1);
        Assert.Equal(canvas, Find<PresentView>().transform.parent);
    }
}
