/*
 * Base for level screens. It collects the tools under toolsPlate and counts each distinct tool the
 * first time a tool-done message names it; when the count reaches the total, it waits a second and
 * shows the reward view. It also plays queued story talk lines in a coroutine that a skip button
 * can stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 关卡界面控制基类：工具完成统计、关卡完成奖励、剧情对话、返回地图
/// </summary>
public class UIController : BaseLoad
{
    public ToolsPlate toolsPlate;
    public Transform uiCanvas;
    public PublicBtnListController publicBtnListController;
    [Header("剧情对话文字(可选)")]
    public Text leftTalkText;
    public Text rightTalkText;

    /// <summary>
    /// Holds one array per group of tools; onToolDone only counts a tool that is found in one of
    /// these arrays.
    /// </summary>
    protected List<BaseTool[]> toolsList = new List<BaseTool[]>();
    /// <summary>
    /// Keyed by tool name, so two tools that share a name count as a single finish.
    /// </summary>
    protected Dictionary<string, bool> toolsFinishedDic = new Dictionary<string, bool>();
    /// <summary>
    /// Only InitLevel adds to this total; AddTools on its own registers tools without counting
    /// them.
    /// </summary>
    protected int toolsTotalCount;
    protected int toolsFinishedCount;
    protected List<StoryAnimationTalk> storyTalk = new List<StoryAnimationTalk>();

    private IEnumerator m_talk;
    private string m_talkVoiceId;

    protected virtual void Start()
    {
        InitLevel();
    }

    protected virtual void OnEnable()
    {
        // Tool-done messages are heard only while this component is enabled.
        Messenger.AddListener<BaseTool>(BaseTool.EVENT_TOOL_DONE, onToolDone);
    }

    protected virtual void OnDisable()
    {
        Messenger.RemoveListener<BaseTool>(BaseTool.EVENT_TOOL_DONE, onToolDone);
    }

    protected virtual void InitLevel()
    {
        if (toolsPlate != null)
        {
            BaseTool[] tools = toolsPlate.GetComponentsInChildren<BaseTool>();
            AddTools(tools);
            toolsTotalCount += tools.Length;
        }
        // publicBtnListController must be assigned, while toolsPlate may be null; each call adds
        // one more quitPage handler.
        publicBtnListController.InitCheckList(toolsList);
        publicBtnListController.OnQuit += quitPage;
    }

    public virtual void StartGame()
    {
        toolsPlate.PopTools(0.5f);
        ShowUIButtonEffect();
    }

    protected void AddTools(BaseTool[] tools)
    {
        toolsList.Add(tools);
    }

    protected bool isToolFinished(string toolName)
    {
        return toolsFinishedDic.ContainsKey(toolName) && toolsFinishedDic[toolName];
    }

    //工具完成，全部完成后关卡完成
    protected virtual void onToolDone(BaseTool tool)
    {
        bool inList = toolsList.Exists(tools => Array.IndexOf(tools, tool) >= 0);
        if (!inList || isToolFinished(tool.toolName))
        {
            return;
        }
        toolsFinishedDic[tool.toolName] = true;
        toolsFinishedCount++;
        publicBtnListController.UpdateCheckList(tool.toolName, true);
        // The equality test fires once: with 3 tools, the third distinct finish makes the count 3
        // and schedules levelDone one second later.
        if (toolsFinishedCount == toolsTotalCount)
        {
            toolsPlate.SetBlock(false);
            delayLevelDone(1f);
        }
    }

    protected void delayLevelDone(float delay)
    {
        StartCoroutine(doDelayLevelDone(delay));
    }

    IEnumerator doDelayLevelDone(float delay)
    {
        yield return new WaitForSeconds(delay);
        levelDone();
    }

    //关卡完成，弹出奖励
    public virtual void levelDone()
    {
        // The reward prefab is loaded from Resources and parented under uiCanvas without keeping
        // its world position.
        GameObject presentGo = Instantiate(Resources.Load<GameObject>("PresentView"));
        presentGo.transform.SetParent(uiCanvas, false);
        presentGo.GetComponent<PresentView>().uiController = this;
    }

    public void backToMap(bool complete)
    {
        if (complete)
        {
            // Only a completed level marks the current level for completion on the map.
            GameData.Instance.ToCompleteId = GameData.Instance.CurrentLevelId;
        }
        MySceneManager.Instance.replaceSceneNoAds(MySceneManager.MapScene);
    }

    protected virtual void quitPage()
    {
        backToMap(false);
    }

    public void replay()
    {
        MySceneManager.Instance.replaceSceneNoAds(SceneManager.GetActiveScene().name);
    }

    //关卡故事书，关闭后开始关卡
    protected void showBook(int levelId, string soundPath, float soundTime, float soundDelay = 0)
    {
        LevelBook book = LevelBook.ShowBook(null, levelId);
        // The sound starts together with the book, after soundDelay; the level starts only when
        // the book closes.
        AudioManager.Instance.PlaySoundEffect(soundPath, 1, soundDelay);
        book.OnBookClosed += delegate ()
        {
            InitLevel();
            StartGame();
        };
    }

    //按顺序播放剧情对话
    protected void PlayStoryTalk(bool clear, Action onComplete)
    {
        // The coroutine gets a copy of the list, so clearing storyTalk right after this does not
        // empty the sequence that is running.
        m_talk = doPlayStoryTalk(new List<StoryAnimationTalk>(storyTalk), onComplete);
        if (clear)
        {
            storyTalk.Clear();
        }
        StartCoroutine(m_talk);
    }

    IEnumerator doPlayStoryTalk(List<StoryAnimationTalk> talks, Action onComplete)
    {
        foreach (StoryAnimationTalk talk in talks)
        {
            yield return new WaitForSeconds(talk.delay);
            // The voice id is kept so that a skip can stop this voice.
            m_talkVoiceId = AudioManager.Instance.PlayMusic(talk.voicePath);
            Text text = talk.side == StoryAnimationTalk.Side.Left ? leftTalkText : rightTalkText;
            // Voice-only lines have null text and show nothing; a side with no Text assigned is
            // skipped as well.
            if (text != null && talk.text != null)
            {
                text.text = talk.text;
                text.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(talk.duration);
            hideTalkText();
        }
        // At a natural end m_talk is cleared so a later skip stops nothing, and the skip action is
        // removed before onComplete runs.
        m_talk = null;
        publicBtnListController.ClearSkipAction();
        onComplete();
    }

    void hideTalkText()
    {
        if (leftTalkText != null)
            leftTalkText.gameObject.SetActive(false);
        if (rightTalkText != null)
            rightTalkText.gameObject.SetActive(false);
    }

    //显示跳过按钮，跳过时结束对话
    protected void ShowSkip(Action onSkip)
    {
        // A skip stops the talk coroutine, so PlayStoryTalk's onComplete never runs and onSkip
        // runs in its place; each call to ShowSkip adds one more handler.
        publicBtnListController.OnSkip += delegate ()
        {
            if (m_talk != null)
            {
                StopCoroutine(m_talk);
                m_talk = null;
                AudioManager.Instance.StopMusicByGUID(m_talkVoiceId);
                hideTalkText();
            }
            onSkip();
        };
        publicBtnListController.ShowSkip();
    }

    protected void ShowUIButtonEffect()
    {
        UIButton.ShowUIButton();
    }

    protected void showToolParticles(Vector3 pos)
    {
        showParticles("1toolstar", pos);
    }

    protected void showStepParticles(Vector3 pos)
    {
        showParticles("18stepfinish", pos);
    }

    void showParticles(string path, Vector3 pos)
    {
        // Particles are spawned at pos in world space, with no parent.
        Instantiate(Resources.Load<GameObject>(path), pos, Quaternion.identity);
    }
}
