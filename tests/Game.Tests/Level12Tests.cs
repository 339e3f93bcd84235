/*
 * Level 1 and Level 2 are played end to end. Each scene's objects are built by hand and wired into
 * the controllers' fields, then the tests drive taps and drags through Host and advance game time
 * with Run and RunUntil. Level12Test holds the shared builders and checks. Level must run before
 * any other builder, because it sets the ui, hud and plate fields that the builders and assertions
 * read. Each test class builds its whole room in one method, and its fact walks the level from
 * closing the book to the reward view, asserting the state after each step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Level 1 and 2: builders of what a level scene and the prefabs it loads hold.
public abstract class Level12Test : GameTest
{
    /// <summary>
    /// Scene root returned by LevelScene. The UI objects the builders create are parented under it.
    /// </summary>
    protected Transform ui;
    protected PublicBtnListController hud;
    protected ToolsPlate plate;

    /// <summary>
    /// Call this first in a build, since it fills ui, hud and plate. The two prefabs are registered
    /// by path so the level can load them.
    /// </summary>
    protected void Level(int level)
    {
        ui = LevelScene(level);
        hud = Hud(ui);
        plate = New<ToolsPlate>(ui, "Tools");
        Host.NewPrefab("8star");
        Host.NewPrefab("Particle/FireballExplosion");
    }

    // Taps skip once the voice has played and the button is up.
    protected void SkipTalk(string voice)
    {
        // Waits up to 20 seconds of game time for the voice clip to be heard. The extra second
        // lets the skip button come up before the click.
        RunUntil(() => Host.Sounds.Contains(voice), 20);
        Run(1);
        Host.Click(hud.btnSkip);
    }

    // Level done: the reward view opens, nothing threw.
    protected static void AssertLevelDone()
    {
        RunUntil(() => Find<PresentView>() != null, 3);
        // A logged line that starts with "Exception" fails the level, even though the reward view
        // opened.
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Reads an instance field by name through reflection, public or not. GetField with these flags
    /// does not return private fields declared on a base class. A misspelt name makes GetField
    /// return null, so GetValue then throws a NullReferenceException and gives no message about the
    /// field.
    /// </summary>
    protected static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
    protected static GameObject Go(Transform parent, string name, Vector3 pos = default) => New<Transform>(parent, name, pos).gameObject;
    protected static BoxCollider2D Zone(Transform parent, string name, Vector3 pos) => New<BoxCollider2D>(parent, name, pos);
    /// <summary>
    /// Loads the sprites "s0" up to "s{n-1}" from Resources. For example, Sprites(3) gives s0, s1
    /// and s2, and Sprites(6) gives s0 to s5.
    /// </summary>
    protected static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(i => Resources.Load<Sprite>("s" + i)).ToArray();

    /// <summary>
    /// Makes a draggable sprite tool whose collider list holds only col, the one target the tests
    /// drop it on.
    /// </summary>
    protected static SpriteCollisionTriggerTool SpriteTool(Transform parent, string name, Vector3 pos, Collider2D col)
    {
        var r = New<SpriteRenderer>(parent, name, pos);
        r.gameObject.AddComponent<SpriteDrag>();
        var t = r.gameObject.AddComponent<SpriteCollisionTriggerTool>();
        t.cols = new[] { col };
        return t;
    }

    /// <summary>
    /// Presses on the tool, moves the held pointer to the target, then releases. The 0.2 s pause
    /// comes between the move and the release, and the 0.5 s pause comes after the release and
    /// before the caller asserts.
    /// </summary>
    protected static void SpriteDragTo(Component tool, Vector3 to)
    {
        Host.MouseDown(tool.gameObject);
        Host.SetPointer(to, true);
        Run(0.2f);
        Host.SetPointer(to, false);
        Run(0.5f);
    }

    /// <summary>
    /// Gives Go321 three sprites, a Mask child and a Num image. The same builder serves the Level 1
    /// object and the Level 2 "Profeb/Go321" prefab.
    /// </summary>
    protected static Go321 NewGo321(GameObject g)
    {
        var go = g.AddComponent<Go321>();
        go.sprites = Sprites(3);
        go.mask = New<Transform>(go.transform, "Mask");
        go.numImage = New<Image>(go.transform, "Num");
        return go;
    }
}

public class Level1FitnessTests : Level12Test
{
    /// <summary>
    /// The controller under test. Each of its fields is filled by name in BuildFitness and
    /// SportScene.
    /// </summary>
    FitnessRoomController fit;
    TapBegin tap;
    /// <summary>
    /// Mask of the Level 1 progress bar. The sport test reads its x position, which starts at -720.
    /// </summary>
    RectTransform bar;

    /// <summary>
    /// Every girl starts on the looping "daiji" animation. The sport test expects her to go back to
    /// it after 0.5 s with no tap.
    /// </summary>
    static SkeletonAnimation Girl(Transform parent)
    {
        var girl = New<SkeletonAnimation>(parent, "Girl");
        girl.state.SetAnimation(0, "daiji", true);
        return girl;
    }

    /// <summary>
    /// The field names are built from s. For example, "treadmill" fills treadmillScene,
    /// treadmillSceneUI, girl_treadmillScene and particle_treadmillScene.
    /// </summary>
    void SportScene(string s)
    {
        var scene = Go(null, s).transform;
        var lr = New<LeftRightBtn>(ui, s + "UI");
        // The names in the string line up by position with the values after it.
        Set(lr, "btnLeft btnRight", New<Button>(lr.transform, "L"), New<Button>(lr.transform, "R"));
        Set(fit, $"{s}Scene {s}SceneUI girl_{s}Scene particle_{s}Scene", scene.gameObject, lr, Girl(scene), Go(scene, "Particle"));
    }

    void BuildFitness()
    {
        Level(1);
        fit = New<FitnessRoomController>(null, "Fitness");
        Transform locker = Go(null, "Locker").transform, pompon = Go(null, "Pompon").transform, story = Go(null, "Story").transform;
        var girl = Girl(locker);
        var progress = New<ProgressBar_Lv1>(ui, "Bar");
        Set(progress, "mask", bar = New<RectTransform>(progress.transform, "Mask"));
        tap = New<TapBegin>(ui, "TapBegin");
        tap.content = New<Transform>(tap.transform, "Content");
        // The click listener is added here so that a Host click on the overlay reaches
        // TapBegin.OnClick. The overlay stays hidden until a tool opens it.
        tap.gameObject.AddComponent<Button>().onClick.AddListener(tap.OnClick);
        tap.gameObject.SetActive(false);
        var dance = New<DanceBtn>(ui, "Dance");
        // The cast makes the Button array one argument, so it is not spread over the argument
        // list. The buttons are named action1 to action3.
        Set(dance, "btns", (object)Enumerable.Range(1, 3).Select(i => New<Button>(dance.transform, "action" + i)).ToArray());
        var jumper = New<JumpCharacter>(pompon, "Jumper");
        Set(jumper, "m_skeletonAnimation", Girl(jumper.transform));
        BaseTool Click(string name)   // tapped, not dragged: no UGUIDrag
        {
            var t = New<CollisionClickTool>(plate.transform, name);
            t.tool_default_Image = New<Image>(t.transform, "Img");
            return t;
        }
        // The 28 field names match the 28 values by position. The cloth tool's only target is the
        // Body zone on the locker girl at (2, 0).
        Set(fit, "toolsPlate uiCanvas publicBtnListController clothTool treadmillTool bicycleTool pomponTool lockerScene girl_lockerScene " +
            "girlController_lockerScene cloth clothReflection arrCloth arrSportIcon leftSportIcon middleSportIcon rightSportIcon shadow " +
            "secondTools progressBar tapBegin go321 pomponScene pomponSceneUI girl_pomponScene storyScene storyBGM girl_storyScene",
            plate, ui, hud, SpriteTool(locker, "Cloth", V(-3, 0), Zone(girl.transform, "Body", V(2, 0))), Click("treadmill"),
            Click("bicycle"), Click("pompon"), locker.gameObject, girl, girl.gameObject.AddComponent<UIEffect>(),
            New<SpriteRenderer>(girl.transform, "Wear"), New<SpriteRenderer>(girl.transform, "Mirror"), Sprites(6), Sprites(5),
            New<SpriteRenderer>(ui, "Left"), New<SpriteRenderer>(ui, "Middle"), New<SpriteRenderer>(ui, "Right"), New<Image>(ui, "Shadow"),
            New<SecondTools>(ui, "SecondTools"), progress, tap, NewGo321(Go(ui, "Go321")), pompon.gameObject, dance, jumper,
            story.gameObject, Resources.Load<AudioClip>("Lv1/bgm"), Girl(story));
        // The sport scenes are built after the main Set, because SportScene writes into fit as
        // well.
        SportScene("treadmill");
        SportScene("bicycle");
    }

    // Tool, TapBegin, Go321.
    void StartSport(BaseTool tool)
    {
        // Clicking the tool brings up TapBegin, which this waits up to 3 s for. Tapping it is
        // followed by 2.2 s of game time before the caller's first sport tap.
        Host.Click(tool.gameObject);
        RunUntil(() => tap.gameObject.activeSelf, 3);
        Host.Click(tap.gameObject);
        Run(2.2f);
    }

    // A wrong tap does nothing, a late one stops the girl, 30 alternate taps fill the bar.
    void Sport(BaseTool tool, string s, string move)
    {
        StartSport(tool);
        var lr = Get<LeftRightBtn>(fit, s + "SceneUI");
        var girl = Get<SkeletonAnimation>(fit, "girl_" + s + "Scene").state;
        // The right button before any left tap is the wrong tap. The mask must still sit at its
        // start x of -720.
        Host.Click(Get<Button>(lr, "btnRight").gameObject);
        Run(0.4f);
        Assert.Equal(-720f, bar.anchoredPosition.x);
        for (int i = 0; i < 30; i++)
        {
            // Even i taps left and odd i taps right, so the 30 taps alternate left, right, left
            // and end on right.
            Host.Click(Get<Button>(lr, i % 2 == 0 ? "btnLeft" : "btnRight").gameObject);
            Run(0.2f);
            // This is checked only after the first tap: the move animation plays, then 0.5 s with
            // no tap brings back "daiji".
            if (i == 0)
            {
                Assert.Equal(move, girl.GetCurrent(0).Animation.Name);
                Run(0.5f);
                Assert.Equal("daiji", girl.GetCurrent(0).Animation.Name);
            }
        }
        // The tool finishes once the bar is full, and the room then shows the locker scene again.
        RunUntil(() => tool.toolFinished, 5);
        Assert.True(Get<GameObject>(fit, "lockerScene").activeSelf);
    }

    [Fact]
    public void Fitness_plays_from_book_through_locker_sports_and_dance_to_level_done()
    {
        BuildFitness();
        CloseBook();
        Run(1);
        // Locker: the cloth dropped beside the girl goes back; on her, uniform and the tools pop.
        var wear = Get<SpriteRenderer>(fit, "cloth");
        var cloths = Get<Sprite[]>(fit, "arrCloth");
        // (0, 3) misses the Body zone at (2, 0). The wear shows arrCloth[4], and the tools plate
        // is away from the origin.
        SpriteDragTo(fit.clothTool, V(0, 3));
        Assert.Equal(cloths[4], wear.sprite);
        Assert.NotEqual(Vector3.zero, plate.transform.localPosition);
        SpriteDragTo(fit.clothTool, V(2, 0));
        // Unity overloads == so that a destroyed object equals null. Assert.Null would not see
        // this, so the check uses ==.
        Assert.True(fit.clothTool == null);
        Assert.Equal(cloths[2], wear.sprite);
        Run(1);
        // The tools plate is back at the origin one second after the uniform goes on.
        Assert.Equal(Vector3.zero, plate.transform.localPosition);

        Sport(fit.treadmillTool, "treadmill", "paobu");
        Sport(fit.bicycleTool, "bicycle", "qiche");

        // Dance: a tap on a still button does nothing; 10 on the jumping one fill the bar.
        StartSport(fit.pomponTool);
        var buttons = Get<Button[]>(Get<DanceBtn>(fit, "pomponSceneUI"), "btns");
        // Played lists the animation names the jumper's skeleton has started. It is read after
        // both the wrong tap and the ten right ones.
        var jumps = Get<JumpCharacter>(fit, "girl_pomponScene").GetComponentInChildren<SkeletonAnimation>().state.Played;
        // A button at scale 1 is a still one. A button scaled above 1 is the jumping one the
        // player must hit.
        Host.Click(buttons.First(b => b.transform.localScale.x == 1).gameObject);
        Run(0.4f);
        Assert.DoesNotContain(jumps, a => a.StartsWith("dongzuo"));
        for (int i = 0; i < 10; i++)
        {
            Host.Click(buttons.First(b => b.transform.localScale.x > 1).gameObject);
            Run(0.4f);
        }
        Assert.Contains(jumps, a => a.StartsWith("dongzuo"));
        RunUntil(() => fit.pomponTool.toolFinished, 5);

        // All done: story scene, talk skipped, level done.
        Assert.Contains("Lv1/aftersports", Host.Sounds);
        // The story scene is active once the story begins. The talk voice then has to be heard
        // before the skip.
        RunUntil(() => Get<GameObject>(fit, "storyScene").activeSelf, 5);
        SkipTalk("Lv1/haley1");
        AssertLevelDone();
    }
}

public class Level2MonitorRoomTests : Level12Test
{
    MonitorRoomController room;
    ProgressBar_Lv2 bar;
    Text clock;
    /// <summary>
    /// Vase and chair are the objects the score breaks. The test checks that each is hidden and
    /// that the chair shows again after the glue.
    /// </summary>
    GameObject vase, chair;
    Transform shards, dusts;
    /// <summary>
    /// These are the targets of the tools: chair_broken for the glue, the lamp for the bulb, the
    /// cabinet for the flashlight and the player for the CD.
    /// </summary>
    BoxCollider2D chairBroken, lamp, cabinet, player;
    /// <summary>
    /// The lamp's SpriteRenderer. An alpha of 0 means the lamp is broken, and 1 means it is lit
    /// again.
    /// </summary>
    SpriteRenderer lampLight;

    /// <summary>
    /// Registers a pop-up prefab carrying T and ViewEffect. It makes one child per name in buttons
    /// and also sets it into the view's field of that name, and Press later finds the child by the
    /// same name.
    /// </summary>
    static T View<T>(string path, string buttons) where T : Component
    {
        var v = Host.NewPrefab(path);
        var view = v.AddComponent<T>();
        v.AddComponent<ViewEffect>();
        foreach (var b in buttons.Split())
            Set(view, b, Go(v.transform, b));
        return view;
    }

    static GameObject Ball(string name, bool score)
    {
        var b = Host.NewPrefab("Lv2/" + name);
        b.AddComponent<CircleCollider2D>();
        // addScore is true for the ball and false for the bomb, matching the +1 and -1 that the
        // soccer test checks.
        Set(b.AddComponent<SoccerBall>(), "addScore", score);
        return b;
    }

    static GameObject[] Gos(Component[] c) => c.Select(x => x.gameObject).ToArray();

    /// <summary>
    /// seconds sets the soccer clock. 90 leaves time to score, and 3 runs out within the 8 seconds
    /// the time-out test waits.
    /// </summary>
    void BuildMonitorRoom(int seconds)
    {
        Level(2);
        Transform scene = Go(null, "Scene").transform, t = plate.transform;
        vase = Go(scene, "vase", V(-3, 2.5f));
        shards = Go(scene, "Shards").transform;
        BoxCollider2D[] broken = { Zone(shards, "shard1", V(-3, -2)), Zone(shards, "shard2", V(-1, -2)) };
        chair = Go(scene, "chair", V(1, -1));
        chairBroken = Zone(scene, "chair_broken", V(1, -1));
        lamp = Zone(scene, "lamp", V(3, 2.5f));
        dusts = Go(scene, "Dusts").transform;
        BoxCollider2D[] dust = { Zone(dusts, "dust1", V(-1, 1)), Zone(dusts, "dust2", V(1, 1)) };
        foreach (BoxCollider2D d in dust)
            d.gameObject.AddComponent<SpriteRenderer>();
        cabinet = Zone(scene, "cabinet", V(-2.5f, 0.5f));
        player = Zone(scene, "player", V(3, -0.5f));
        // The brush rubs the two dust zones and the broom rubs the two shard zones. Both need 3
        // rubs, and each is given its zone container.
        var brush = Tool<RubTool>(t, "brush", V(-4.5f, 3), dust);
        var broom = Tool<BroomTool>(t, "broom", V(-4.5f, 0), broken);
        brush.collidersContainer = dusts;
        broom.collidersContainer = shards;
        broom.sweepAniFrames = Sprites(2);
        brush.rubCount = broom.rubCount = 3;

        var soccer = New<SoccerGame>(scene, "Soccer");
        bar = New<ProgressBar_Lv2>(ui, "Bar");
        bar.sign = New<Transform>(bar.transform, "Sign");
        Set(bar, "mask", New<Transform>(bar.transform, "Mask"));
        Set(soccer, "gameUI boy servePoint txTime timeCount soccer boom transScorePartcle transScorePartcle1 targets progressBar",
            New<ToolsPlate>(ui, "SoccerUI"), New<SkeletonAnimation>(scene, "Boy"), New<Transform>(scene, "Serve", Vector3.down),
            clock = New<Text>(ui, "Time"), seconds, Ball("soccer", true), Ball("boom", false), Host.NewPrefab("Lv2/score"),
            Host.NewPrefab("Lv2/minus"), new[] { vase.transform, chair.transform, lamp.transform }, bar);
        // The win prefab also carries SoccerStartView. Find<SoccerStartView> therefore sees either
        // view, and btnConfirm is pressed on both.
        foreach (var v in "Start Win".Split())
            View<SoccerStartView>($"PopView/Soccer{v}View", "btnConfirm");
        View<SoccerTryAgainView>("PopView/SoccerTryAgainView", "btnConfirm btnCancel");
        NewGo321(Host.NewPrefab("Profeb/Go321"));

        // Chair jigsaw: 5 pieces for their slots; lamp: 6 wires for their holes.
        var fix = View<FixView>("PopView/ChairView", "btnClose");
        fix.content = New<Transform>(fix.transform, "Content");
        fix.compress = New<Text>(fix.transform, "Count");
        fix.particle = New<ParticleSystem>(fix.transform, "Particle");
        Set(fix, "piecePoints pieces pieceShadows", new List<RectTransform>(), new List<FixPiece>(), new List<Image>());
        var wire = View<CarWireView>("PopView/CarWireView", "btnclose");
        wire.content = New<Transform>(wire.transform, "Content");
        var lines = new CollisionEnterTool[6];
        var wires = new Image[6];
        // The loop makes six holes, lines and wires for the wire view. At i == 5 it skips the
        // rest, so the chair gets five slots, pieces and points, with x running from -2 to 2.
        for (int i = 0; i < 6; i++)
        {
            // Hole i sits at x = i - 2.5, so the holes run from -2.5 to 2.5 at y = 1.5. Each line
            // starts straight below its hole at y = -1.
            var hole = Zone(wire.content, "Hole" + i, V(i - 2.5f, 1.5f));
            Go(hole.transform, "Glow");
            lines[i] = Tool<CollisionEnterTool>(wire.content, "Line" + i, V(i - 2.5f, -1), hole);
            wires[i] = New<Image>(wire.content, "Wire" + i);
            if (i == 5)
                continue;
            var slot = New<Image>(fix.content, "Slot" + i, V(i - 2, 1.5f));
            // Each piece starts on its slot, and its fixTarget is its first collider. The test
            // later drags the piece to that collider's position.
            var piece = Tool<FixPiece>(fix.content, "Piece" + i, slot.transform.position, slot.gameObject.AddComponent<BoxCollider2D>());
            piece.fixTarget = piece.colliders[0];
            piece.collidersContainer = slot.transform;
            fix.pieceShadows.Add(slot);
            fix.pieces.Add(piece);
            fix.piecePoints.Add(New<RectTransform>(fix.content, "Point" + i, V(i - 2, -1.5f)));
        }
        // The lines and wire images line up by index, six of each.
        Set(wire, "lines_use lines_connected", lines, wires);

        // Tools before the controller: its Start reads the flashlight's drag.
        var glue = Tool<CollisionEnterTool>(t, "glue", V(-4.5f, 1.5f), chairBroken);
        var bulb = Tool<CollisionEnterTool>(t, "bulb", V(-4.5f, -1.5f), lamp);
        var flash = Tool<CollisionEnterTool>(t, "flashlight", V(-4.5f, -3), cabinet);
        var end = Go(scene, "EndStory");
        room = New<MonitorRoomController>(null, "MonitorRoom");
        // The names match the values by position. lampLight is also kept in a field so the lamp's
        // alpha can be read.
        Set(room, "toolsPlate uiCanvas publicBtnListController brushTool glueTool broomTool bulbTool flashlightTool CDTool shadow sceneTrans " +
            "aniStartStory soccerGame chair chair_broken vase vases_broken lampLight dusts dustpan light endStoryAni aniEndStory videotape",
            plate, ui, hud, brush, glue, broom, bulb, flash, SpriteTool(scene, "CD", V(4, -3), player), New<Image>(ui, "Shadow"), scene,
            New<SkeletonAnimation>(scene, "Start"), soccer, chair, chairBroken.gameObject, vase, Gos(broken), lampLight = lamp.gameObject
            .AddComponent<SpriteRenderer>(), Gos(dust), New<SpriteRenderer>(scene, "Dustpan").transform, New<SpriteRenderer>(scene, "Light"),
            end, New<SkeletonAnimation>(end.transform, "Ani"), New<SkeletonAnimation>(scene, "Tape"));
    }

    // Taps the first such ball in play; false if none.
    static bool Tap(string ball)
    {
        // Unity names instantiated copies "<name>(Clone)", so this finds a ball in play and not
        // the prefab. A press, one frame and a release make the tap.
        var b = GameObject.Find(ball + "(Clone)");
        if (b == null)
            return false;
        Host.SetPointer(b.transform.position, true);
        Host.Frame();
        Host.SetPointer(b.transform.position, false);
        return true;
    }

    static void Press<T>(string button) where T : Component
    {
        // Waits up to 30 s for the view, then 1 s more before clicking the named child.
        RunUntil(() => Find<T>() != null, 30);
        Run(1);
        Host.Click(Find<T>().transform.Find(button).gameObject);
    }

    // Drags a tool onto the target and a little about on it.
    static void Rub(BaseTool tool, Transform target)
    {
        // Holds the drag for 0.4 s, sends one move onto the target, then sends five moves to a
        // point 0.2 units to its right. It waits 1.5 s after the release.
        var g = tool.gameObject;
        Host.BeginDrag(g);
        Run(0.4f);
        Host.DragTo(g, target.position, 1);
        Host.DragTo(g, target.position + Vector3.right * 0.2f, 5);
        Host.EndDrag(g);
        Run(1.5f);
    }

    // Drags a tool onto a view's zone, closes the view, drags again: the view is back.
    static T ViewAfterOneClose<T>(BaseTool tool, Component zone, string close) where T : Component
    {
        var g = tool.gameObject;
        // The view found after the second drag and a further 2.5 s is the one returned to the
        // caller.
        Host.Drag(g, zone.transform.position);
        Press<T>(close);
        Run(1.5f);
        Host.Drag(g, zone.transform.position);
        RunUntil(() => Find<T>() != null, 4);
        Run(2.5f);
        return Find<T>();
    }

    [Fact]
    public void MonitorRoom_plays_from_book_through_talk_soccer_and_repairs_to_level_done()
    {
        BuildMonitorRoom(90);
        CloseBook();
        Press<SoccerStartView>("btnConfirm");
        Assert.Contains("Lv2/haley5", Host.Sounds);

        // Soccer: ball +1, bomb -1; 3 breaks the vase, 8 the chair, 13 the lamp, 15 brings dust.
        RunUntil(() => { Tap("soccer"); return bar.curPregressNum == 3; }, 30);
        Run(0.5f);
        Assert.False(vase.activeSelf);
        // Waits until a bomb is in play and taps it, which takes the score from 3 to 2.
        RunUntil(() => Tap("boom"), 30);
        Run(0.5f);
        Assert.Equal(2, bar.curPregressNum);
        RunUntil(() => { Tap("soccer"); return Find<SoccerStartView>() != null; }, 60);
        Assert.False(chair.activeSelf);
        // An alpha of 0 is the broken lamp. The bulb test later expects 1.
        Assert.Equal(0, lampLight.color.a);
        Assert.True(dusts.GetChild(0).gameObject.activeSelf);
        Press<SoccerStartView>("btnConfirm");
        Run(2);
        // Confirming the win view loads the cleaning module and brings the tools plate to the
        // origin.
        Assert.Contains("comb1.0_core_cleaning_room", ModuleManager.Instance.Modules);
        Assert.Equal(Vector3.zero, plate.transform.localPosition);

        // The flashlight does nothing before 4 of 5 tools are done.
        Host.Drag(room.flashlightTool.gameObject, cabinet.transform.position);
        Run(0.5f);
        Assert.DoesNotContain("Lv2/itsthisone", Host.Sounds);

        // The second dust is rubbed first, and one dust done leaves the brush unfinished. Once
        // both are done, no child remains under Dusts.
        Rub(room.brushTool, dusts.GetChild(1));
        Assert.False(room.brushTool.toolFinished);
        Rub(room.brushTool, dusts.GetChild(0));
        Assert.Equal(0, dusts.childCount);
        Assert.True(room.brushTool.toolFinished);
        Rub(room.broomTool, shards.GetChild(0));
        Rub(room.broomTool, shards.GetChild(1));
        // The broom can finish after its last rub has ended, so the test waits for it. The last
        // shard is then hidden but still a child.
        RunUntil(() => room.broomTool.toolFinished, 3);
        Assert.False(shards.GetChild(1).gameObject.activeSelf);

        // Chair and lamp: each view closed once, then done.
        foreach (FixPiece piece in ViewAfterOneClose<FixView>(room.glueTool, chairBroken, "btnClose").pieces)
        {
            // Pieces are dragged 0.5 s apart, each onto its own fixTarget.
            Run(0.5f);
            Host.Drag(piece.gameObject, piece.fixTarget.transform.position);
        }
        RunUntil(() => room.glueTool.toolFinished, 3);
        Assert.True(chair.activeSelf);
        // The whole chair shows again, and the broken chair's collider is turned off.
        Assert.False(chairBroken.enabled);

        // GetComponentsInChildren leaves out inactive objects, so only the lines still shown are
        // dragged, each onto its own hole.
        foreach (CollisionEnterTool line in ViewAfterOneClose<CarWireView>(room.bulbTool, lamp, "btnclose").GetComponentsInChildren<CollisionEnterTool>())
            Host.Drag(line.gameObject, line.colliders[0].transform.position);
        RunUntil(() => room.bulbTool.toolFinished, 5);
        Run(0.5f);
        Assert.Equal(1, lampLight.color.a);

        // Flashlight finds the CD, the CD goes in; end talk skipped, level done.
        Host.Drag(room.flashlightTool.gameObject, cabinet.transform.position);
        // The flashlight's find sound is checked at once, with no wait after the drag.
        Assert.Contains("Lv2/itsthisone", Host.Sounds);
        Run(2.5f);
        SpriteDragTo(room.CDTool, player.transform.position);
        RunUntil(() => room.flashlightTool.toolFinished, 2);
        SkipTalk("Lv2/cd1");
        AssertLevelDone();
        // After the level ends, the end story animation object is hidden.
        Assert.False(Get<GameObject>(room, "endStoryAni").activeSelf);
    }

    [Fact]
    public void Soccer_time_out_offers_try_again_which_restarts_or_cancels_to_the_map()
    {
        BuildMonitorRoom(3);
        CloseBook();
        SkipTalk("Lv2/boy1");
        Press<SoccerStartView>("btnConfirm");
        RunUntil(() => Find<SoccerTryAgainView>() != null, 8);
        // The clock shows "0" when the try-again view opens.
        Assert.Equal("0", clock.text);
        // The serve sounds are counted before the restart. The count must have grown by the time
        // Cancel is pressed.
        int serves = Host.Sounds.Count(s => s == "Lv2/football");
        Press<SoccerTryAgainView>("btnConfirm");
        Host.Click(Find<SoccerTryAgainView>().transform.Find("btnCancel").gameObject);   // while it closes: ignored
        // The restarted clock counts down from 3, so "2" shows that a new round is running.
        RunUntil(() => clock.text == "2", 4);
        Press<SoccerTryAgainView>("btnCancel");
        Assert.True(Host.Sounds.Count(s => s == "Lv2/football") > serves);
        // Cancel leads to the map scene.
        RunUntil(() => SceneManager.GetActiveScene().name == MySceneManager.MapScene, 5);
    }
}
