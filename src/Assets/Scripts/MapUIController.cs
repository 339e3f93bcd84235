/*
 * Runs the level map. Start waits for the resource preload, takes and clears the pending completed
 * level id in GameData, records that completion and may show the rate prompt before Init. Init
 * wires the story and quit buttons, collects the LevelInfo buttons and locks those above
 * MaxAvailableId. A coroutine then enables clicks after about a second and unlocks or highlights
 * the next level. A press on a reachable level unhooks every level button and replaces the scene
 * with that level's scene. Messenger, popup and ad events are subscribed in OnEnable and dropped
 * in OnDisable.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class MapUIController : UIController
{
    enum CharacterAction
    {
        None,
        GoLevel,
        UnlockLevel
    }

    static bool FIRST_IN_MAP = true;

    /// <summary>
    /// Pending level set through GO_LEVEL. Init copies it into m_gotoLevelId and resets it to 0, so
    /// each value is read once.
    /// </summary>
    static int M_GO_LEVEL = 0;

    public Transform levelBtns;
    public GameObject storyBtn;
    /// <summary>
    /// Id of the level finished just before arriving on the map, or 0 when there is none.
    /// </summary>
    int m_toCompleteId;

    /// <summary>
    /// Gates OnClickLevel. It is false from Init, while a completion is pending, until
    /// checkLevelComplete ends, and false again once a level is selected.
    /// </summary>
    bool m_clickEnable = true;
    LevelInfo[] m_levelInfos;

    int m_gotoLevelId = 0;
    LevelInfo m_slectLevelInfo;
    CharacterAction m_characterAction = CharacterAction.None;


    static EventTriggerListener.VoidDelegate1 pt;

    public static void GO_LEVEL(int level)
    {
        M_GO_LEVEL = level;
    }
        
    protected override void OnEnable()
    {
        Messenger.AddListener("event_unlock_levels", UnLockLevels);
        Messenger.AddListener("event_unlock_full", UnLockFull);

        Messenger.AddListener("event_replace_scene", onChangeScene);
        Messenger.AddListener("event_ui_disappear_effect", OnUIDisAppear);
        PopUpManager.Instance.OnAdded += OnViewAdded;
        PopUpManager.Instance.OnRemoved += OnViewRemoved;

        PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemove;
    }
    protected override void OnDisable()
    {
        Messenger.RemoveListener("event_unlock_levels", UnLockLevels);
        Messenger.RemoveListener("event_unlock_full", UnLockFull);

        Messenger.RemoveListener("event_replace_scene", onChangeScene);

        Messenger.RemoveListener("event_ui_disappear_effect", OnUIDisAppear);

        // Open popups are removed while the popup handlers are still attached.
        PopUpManager.Instance.removeAll();
        PopUpManager.Instance.OnAdded -= OnViewAdded;
        PopUpManager.Instance.OnRemoved -= OnViewRemoved;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemove;
    }
    void UnLockLevels()
    {
        // Opens every level and marks each level from 1 to MaxLevelNum complete.
        GameData.Instance.setMaxAvailableId(GameData.Instance.MaxLevelNum);
        for (int i = 0; i < GameData.Instance.MaxLevelNum; i++)
        {
            GameData.Instance.completeLevel(i + 1, 1);
        }

        // Handlers are removed first because initLevels adds OnClickLevel again, so each button
        // keeps a single handler.
        foreach (LevelInfo levelInfo in m_levelInfos)
        {
            EventTriggerListener t = EventTriggerListener.Get(levelInfo.gameObject);
            t.OnDown -= OnClickLevel;
        }
        initLevels();
    }

    void UnLockFull()
    {
        UnLockLevels();
    }
    void OnAdsShow(AdType adType)
    {
        // Game time is paused only for the two full-screen ad types, and OnAdsRemove restores it
        // to 1.
        if (adType == AdType.AdTypeInterstitialAds || adType == AdType.AdTypeRewardedAds)
        {
            Time.timeScale = 0;
        }
    }
    void OnAdsRemove(AdType adType)
    {
        if (adType == AdType.AdTypeInterstitialAds || adType == AdType.AdTypeRewardedAds)
        {
            Time.timeScale = 1;
        }
    }

    void onChangeScene()
    {
        AudioManager.Instance.StopAll(false);
    }

    // Use this for initialization
    protected override void Start()
    {
        PreLoadResourcesManager.Instance.StartPreLoad(() =>
        {
            m_toCompleteId = GameData.Instance.ToCompleteId;
            // Cleared at once, so the same completion is not applied again on a later visit to the
            // map.
            GameData.Instance.ToCompleteId = 0;
            if (m_toCompleteId > 0)
            {
                GameData.Instance.completeLevel(m_toCompleteId, 1);
                // The rate prompt shows when more than two levels are open and the completion
                // count is a multiple of 3, for example 3, 6 or 9. In that branch, Init runs only
                // through the callback passed to RateUS.
                if (GameData.Instance.MaxAvailableId > 2 && m_toCompleteId > 0 &&
                    (GameData.Instance.LevelCompleteTimes % 3) == 0)
                {
                    RateUS.ShowRateUS(GameObject.Find("TopCanvas").transform, RateUS.RateUSType.ByAuto, () =>
                    {
                        Init();
                    });
                }
                else
                {
                    Init();
                }
            }
            else
            {
                Init();
            }
        });

    }

    void Init()
    {
        if (m_toCompleteId > 0)
        {
            m_clickEnable = false;
        }
        m_gotoLevelId = M_GO_LEVEL;
        M_GO_LEVEL = 0;
        publicBtnListController.OnQuit += quitPage;
        EventTriggerListener.Get(storyBtn).OnDown += delegate (GameObject go, PointerEventData eventData)
        {
            MySceneManager.Instance.replaceSceneNoAds("StoryPage", true, 1f);
        };
        // Collected in hierarchy order. ShowLevelEffect indexes this array by level id minus 1, so
        // the children must be ordered by level id.
        m_levelInfos = levelBtns.GetComponentsInChildren<LevelInfo>();
        initLevels();
        StartCoroutine(checkLevelComplete());
    }

    protected override void quitPage()
    {
        ConfirmPopUpController.CreateAlert().Show("Are you sure you want to return to the home page?", (result) =>
        {
            if (result)
            {
                goHome();
            }
        });
    }

    LevelInfo getLevelInfo(int levelId)
    {
        foreach (LevelInfo levelInfo in m_levelInfos)
        {
            if (levelInfo.levelId == levelId)
            {
                return levelInfo;
            }
        }
        return null;
    }

    IEnumerator checkLevelComplete()
    {
        // Clicks stay off for one frame plus one second while the UI buttons show and the rope
        // sound plays.
        yield return new WaitForEndOfFrame();
        UIButton.ShowUIButton();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
        yield return new WaitForSeconds(1f);

        m_clickEnable = true;

        ShowLevelEffect();

    }

    void initLevels()
    {
        foreach (LevelInfo levelInfo in m_levelInfos)
        {
            EventTriggerListener t = EventTriggerListener.Get(levelInfo.gameObject);
            t.OnDown += OnClickLevel;
            // Levels beyond the highest available one are drawn locked and get no press effect.
            // Their handler is still attached, so OnClickLevel's own checks decide what a press
            // does.
            if (levelInfo.levelId > GameData.Instance.MaxAvailableId)
            {
                levelInfo.showLocked(true);
                t.showEffect = false;
            }
            else
            {
                t.showEffect = true;
                levelInfo.showLocked(false);
            }
        }
    }

    void ShowLevelEffect()
    {
        // The highest open level was just finished and it is not the last, so the next one opens.
        // Example: finishing level 4 with MaxAvailableId 4 sets it to 5 and unlocks
        // m_levelInfos[4], which is level 5.
        if (m_toCompleteId == GameData.Instance.MaxAvailableId && m_toCompleteId < GameData.Instance.MaxLevelNum)
        {
            GameData.Instance.setMaxAvailableId(m_toCompleteId + 1);
            LevelInfo nextLevel = m_levelInfos[m_toCompleteId + 1 - 1];
            nextLevel.showLocked(false);
            EventTriggerListener.Get(nextLevel.gameObject).showEffect = true;
            GameObject effectGo = GameObject.Instantiate(Resources.Load<GameObject>("5clickLevel"));
            effectGo.transform.SetParent(nextLevel.transform, false);
            effectGo.transform.position = nextLevel.transform.position;

            // Loops forever (-1) as a yoyo between the button's scale and 1.1 times one, to mark
            // the newly opened level.
            nextLevel.transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1, 0);
        }
        else if (m_toCompleteId == 0 && GameData.Instance.MaxAvailableId < GameData.Instance.MaxLevelNum)
        {
            // No completion this visit and some levels are still locked, so the highest open level
            // pulses. For example, MaxAvailableId 3 gives m_levelInfos[2].
            LevelInfo nextLevel = m_levelInfos[GameData.Instance.MaxAvailableId - 1];
            nextLevel.transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    void OnClickLevel(GameObject go, PointerEventData eventData)
    {
        // Presses are ignored while clicks are gated, or once a scene change has disabled the
        // component.
        if (!m_clickEnable || !this.enabled)
        {
            return;
        }
        LevelInfo targetInfo = go.GetComponent<LevelInfo>();
        if (targetInfo == null || targetInfo.levelId == 0)
        {
            return;
        }
        // Accepts levels up to one past the highest available, as long as they are not locked, and
        // spawns the click effect on the pressed button.
        if (targetInfo.levelId <= GameData.Instance.MaxAvailableId + 1 && !targetInfo.Locked)
        {
            selectLevel(targetInfo);
            GameObject effectGo = GameObject.Instantiate(Resources.Load<GameObject>("5clickLevel"));
            effectGo.transform.SetParent(targetInfo.transform, false);
            effectGo.transform.position = targetInfo.transform.position;
        }
    }

    void unlockLevel(LevelInfo levelInfo)
    {
        levelInfo.showLocked(false);
    }

    void selectLevel(LevelInfo levelInfo)
    {
        m_clickEnable = false;
        m_characterAction = CharacterAction.GoLevel;
        m_slectLevelInfo = levelInfo;

        // The action was just set to GoLevel, so this call goes straight to gotoLevel. The sound
        // and unhooking below still run afterwards in the same call.
        OnCharacterMoveEnd();

        // Only levels 1 to 5 have a selection sound; any other level plays none.
        switch (levelInfo.levelId)
        {
            case 1:
                AudioManager.Instance.PlaySoundEffect("LvMap/1btn", 1, 0);
                break;
            case 2:
                AudioManager.Instance.PlaySoundEffect("LvMap/2btn", 1, 0);
                break;
            case 3:
                AudioManager.Instance.PlaySoundEffect("LvMap/3btn", 1, 0);
                break;
            case 4:
                AudioManager.Instance.PlaySoundEffect("LvMap/4btn", 1, 0);
                break;
            case 5:
                AudioManager.Instance.PlaySoundEffect("LvMap/5btn", 1, 0);
                break;
            default:
                break;
        }

        // Every level button loses its handler and press effect, so no second level can be chosen.
        foreach (LevelInfo levelInfo1 in m_levelInfos)
        {
            EventTriggerListener t = EventTriggerListener.Get(levelInfo1.gameObject);
            t.OnDown -= OnClickLevel;
            t.showEffect = false;
        }
    }

    void selectLevelUnlock(LevelInfo levelInfo)
    {
        m_clickEnable = false;
        // With UnlockLevel set, OnCharacterMoveEnd does nothing. This path only records the
        // selection and blocks clicks.
        m_characterAction = CharacterAction.UnlockLevel;
        m_slectLevelInfo = levelInfo;
        OnCharacterMoveEnd();
    }

    void OnCharacterMoveEnd()
    {
        if (m_characterAction == CharacterAction.GoLevel && m_slectLevelInfo != null)
        {
            gotoLevel(m_slectLevelInfo.levelId);
        }
    }

    System.Collections.IEnumerator gotoLevelDelay(LevelInfo levelInfo, float delay)
    {
        yield return new WaitForSeconds(delay);
        gotoLevel(levelInfo.levelId);
    }

    void goHome()
    {
        // Disabling the component makes each scene change one-shot and triggers OnDisable, which
        // drops the listeners and popups.
        if (this.enabled)
        {
            this.enabled = false;
            m_clickEnable = false;
            MySceneManager.Instance.replaceSceneNoAds("HomePage", true, 1.5f);
        }
    }

    void gotoLevel(int levelId)
    {
        if (this.enabled)
        {
            this.enabled = false;
            GameData.Instance.CurrentLevelId = levelId;
            // Scene names are indexed from 0, so level 1 uses LevelScenes[0].
            string path = MySceneManager.LevelScenes[levelId - 1];
            if (levelId == 1)
            {
            }

            MySceneManager.Instance.replaceSceneNoAds(path, true, 1.5f);
        }
    }

    void OnViewAdded(Transform view)
    {


    }

    void OnViewRemoved(Transform view)
    {
        if (PopUpManager.Instance.getViewCount() == 0)
        {
        }

    }

    void OnUIDisAppear()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
    }
}
