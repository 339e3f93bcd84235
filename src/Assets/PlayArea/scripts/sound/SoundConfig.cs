/// <summary>
/// Holds, as string constants, the sound paths the game passes to AudioManager.PlaySoundEffect.
/// They are grouped by where they are heard: shared interface sounds, praise lines, the home and
/// story screens, the level map, and each of five levels. SoundView plays the two pop-up entries
/// and SecondTools plays the rope swing, while other callers refer to the rest by name. Each path
/// keeps a folder prefix such as UI/, LvHome/ or Lv2/. Because these are const fields, their values
/// are built into each calling line at compile time.
/// </summary>
public class SoundConfig
{
    /// <summary>
    /// SoundView.playOpenSound and playCloseSound play this pair at volume 1 with no delay.
    /// </summary>
    public const string Sound_Pop_Up_Open = "UI/pop_up_open";
    public const string Sound_Pop_Up_Close = "UI/pop_up_close";
    public const string Sound_ClickBtn = "UI/button";
    public const string Sound_Click = "UI/Click";
    /// <summary>
    /// Sound_Shiny below holds the same path, so either name plays the same clip; editing one
    /// constant does not change the other.
    /// </summary>
    public const string Sound_ToolFinish = "UI/shiny";
    public const string Sound_LevelFinish = "UI/magicfinish";
    public const string Sound_LevelFailed = "UI/Menu_FailError09";
    /// <summary>
    /// SecondTools plays this as the tool tray slides. It is delayed 0.5 s when the tray pops in,
    /// and by the caller's delay when it hides.
    /// </summary>
    public const string Sound_RopeSwing = "UI/RopeSwing";
    /// <summary>
    /// This is the same path as Sound_Pencil further down; the two constants are independent copies
    /// of one string.
    /// </summary>
    public const string Sound_ToolDoneIcon = "UI/pencil";
    public const string Sound_Heart = "UI/heart";
    /// <summary>
    /// Sound_SelectTool repeats this path, so the button sound and the tool-selection sound are one
    /// clip.
    /// </summary>
    public const string Sound_Button = "UI/button36";

    public const string Sound_HdfxPopup = "UI/hd_fx_sys_popup";
    public const string Sound_SelectTool = "UI/button36";
    public const string Sound_Voice27 = "UI/hannah27";

    public const string Sound_Endoscope = "UI/endoscope_nose_pick";
    public const string Sound_Shiny = "UI/shiny";
    public const string Sound_UnLock = "UI/KeyUnlock";
    public const string Sound_Cracking = "UI/cracking";
    public const string Sound_MagicWand = "UI/MagicWand";
    public const string Sound_Pencil = "UI/pencil";
    public const string Sound_Typing = "UI/typing";

    //human anims
    public const string Sound_Amazing = "UI/amazing";
    /// <summary>
    /// The praise clips share the UI folder with the interface sounds. Only Sound_Nice points at a
    /// file name starting with a capital letter.
    /// </summary>
    public const string Sound_GoodJob = "UI/good_job";
    public const string Sound_Great= "UI/great";
    public const string Sound_Perfect = "UI/perfect";
    public const string Sound_Lovely= "UI/lovely";
    public const string Sound_Cool= "UI/cool";
    public const string Sound_Nice = "UI/Nice";
    public const string Sound_Stunning = "UI/stunning";


    //home
    public const string Sound_Logohit = "LvHome/logohit";
    /// <summary>
    /// The home, story and map entries use their own folders. Sound_Book sits under LvStory/
    /// although it is listed in the home group.
    /// </summary>
    public const string Sound_Logo = "LvHome/0247logo";
    public const string Sound_PlayVoice = "LvHome/femaleplaybutton";
    public const string Sound_Book = "LvStory/book";

    public const string Sound_Previously = "LvStory/previouslycheerleader";
    public const string Sound_Story1 = "LvStory/story1";
    public const string Sound_Story2 = "LvStory/story2";
    public const string Sound_Story3 = "LvStory/story3";
    public const string Sound_Story4 = "LvStory/story4";

    /// <summary>
    /// Sound_ClickLevel lives in UI/, while the five level buttons that follow are under LvMap/,
    /// one for each level.
    /// </summary>
    public const string Sound_ClickLevel = "UI/hd_fx_sys_itemplus";
    public const string Sound_BtnLv1 = "LvMap/1btn";
    public const string Sound_BtnLv2 = "LvMap/2btn";
    public const string Sound_BtnLv3 = "LvMap/3btn";
    public const string Sound_BtnLv4 = "LvMap/4btn";
    public const string Sound_BtnLv5 = "LvMap/5btn";


    //lv1
    public const string Sound_Lv1Story = "Lv1/lv1story";
    /// <summary>
    /// Each level group keeps its clips in its own folder, Lv1/ to Lv5/, and opens with that
    /// level's story clip, as the line above does for level 1.
    /// </summary>
    public const string Sound_TopToBegin = "Lv1/hannah12";
    public const string Sound_Gasp = "Lv1/hannah13";
    public const string Sound_Hannah14 = "Lv1/hannah14";
    public const string Sound_Hannah15 = "Lv1/hannah15";

    public const string Sound_Aftersports = "Lv1/aftersports";
    public const string Sound_Haley1 = "Lv1/haley1";
    public const string Sound_Haley2 = "Lv1/haley2";


    /// <summary>
    /// These two level-1 clips are separate from the level-2 Sound_Countdown10 and from
    /// Sound_LevelFailed in UI/.
    /// </summary>
    public const string Sound_DoorLocker = "Lv1/DoorLocker";
    public const string Sound_ShortCountdown = "Lv1/ShortCountdown";


    //lv2
    public const string Sound_Lv2Story = "Lv2/lv2story";
    public const string Sound_Boy1 = "Lv2/boy1";
    public const string Sound_Boy2 = "Lv2/boy2";
    public const string Sound_Boy3 = "Lv2/boy3";
    public const string Sound_Haley3 = "Lv2/haley3";
    public const string Sound_Haley4 = "Lv2/haley4";
    public const string Sound_Haley5 = "Lv2/haley5";
    public const string Sound_Boy4 = "Lv2/boy4";
    public const string Sound_Boy5 = "Lv2/boy5";

    /// <summary>
    /// The constant name and the file name differ here: Sound_Soccer plays the file named football.
    /// </summary>
    public const string Sound_Soccer = "Lv2/football";

    public const string Sound_Bomb = "Lv2/bomb";
    public const string Sound_Countdown10 = "Lv2/countdown10";
    public const string Sound_Fail = "Lv2/fail";

    public const string Sound_GlassShatter = "Lv2/GlassShatter";
    public const string Sound_Welding = "Lv2/Welding";

    public const string Sound_MouseClick = "Lv2/mouseclick";

    public const string Sound_ItsThisOne = "Lv2/itsthisone";

    public const string Sound_CD1 = "Lv2/cd1";
    public const string Sound_CD2 = "Lv2/cd2";
    public const string Sound_ICantBelive = "Lv2/icantbelive";

    //lv3
    public const string Sound_Lv3Story = "Lv3/lv3story";
    public const string Sound_Fantastic = "Lv3/fantastic";
    public const string Sound_HairBrush = "Lv3/hairbrush";

    //lv4
    public const string Sound_Lv4Story = "Lv4/lv4story";
    public const string Sound_AdhesiveTapeUnroll2 = "Lv4/AdhesiveTapeUnroll2";
    public const string Sound_NeedleScratch = "Lv4/NeedleScratch";
    public const string Sound_Showevelyn = "Lv4/showevelyn";


    //lv5
    public const string Sound_Lv5Story = "Lv5/lv5story";

    /// <summary>
    /// Level 5 has four praise clips of its own in Lv5/, separate from the shared UI praise set
    /// above.
    /// </summary>
    public const string Sound_Satisfying = "Lv5/satisfying";
    public const string Sound_Yummy = "Lv5/yummy";
    public const string Sound_Delicious = "Lv5/delicious";
    public const string Sound_Tasty = "Lv5/tasty";

    public const string Sound_Haley6 = "Lv5/haley6";
    public const string Sound_Haley7 = "Lv5/haley7";
    public const string Sound_Haley8 = "Lv5/haley8";
    public const string Sound_Haley9 = "Lv5/haley9";
    public const string Sound_Haley10 = "Lv5/haley10";
    public const string Sound_Haley11 = "Lv5/haley11";
    public const string Sound_Haley12 = "Lv5/haley12";


    public const string Sound_Jason1 = "Lv5/jason1";
    public const string Sound_Jason2 = "Lv5/jason2";
    public const string Sound_Jason3 = "Lv5/jason3";


    public const string Sound_Evelyn1 = "Lv5/evelyn1";
    public const string Sound_Evelyn2 = "Lv5/evelyn2";
    public const string Sound_Evelyn3 = "Lv5/evelyn3";

    /// <summary>
    /// This is a level-5 clip, distinct from Sound_DoorLocker in Lv1/.
    /// </summary>
    public const string Sound_Door = "Lv5/door";
}
