/*
 * Runs the soccer mini-game: a start pop-up, a 3-2-1 Go countdown, then a timed round where a
 * Spine character kicks balls that the player clicks to fill a progress bar. After the countdown,
 * StartPlay and StartTimeCount launch two coroutines. DoPlay triggers kicks, whose Spine Complete
 * event spawns each ball in InitBall, and DoTimeCount counts seconds down. Clicked balls report to
 * ClickBall, which flies a particle to the bar and then updates it. The round ends with the win
 * view when the bar raises OnFinish, or with the try-again view on timeout; both coroutines poll
 * m_gameStart and m_doTimeCountState to stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SoccerGame : MonoBehaviour
{
    /// <summary>
    /// Pauses every live ball and freezes the Spine character with time scale 0, so a kick in
    /// progress cannot complete and spawn a ball.
    /// </summary>
    public bool pauseState
    {
        get { return m_pauseState; }
        set
        {
            m_pauseState = value;
            foreach (var v in lstBalls)
            {
                v.pauseState = value;
            }

            boy.timeScale = value ? 0 : 1;
        }
    }

    //切换的View
    private const string GameStartViewPath = "PopView/SoccerStartView";

    private const string GameTryAgainViewPath = "PopView/SoccerTryAgainView";
    private const string GameResumeViewPath = "PopView/SoccerResumeView";
    private const string GameWinViewPath = "PopView/SoccerWinView";
    private const string GoPath = "Profeb/Go321";


    [Header("Common")]
    [SerializeField]
    private ToolsPlate gameUI;

    private bool m_pauseState;

    private bool m_gameStart;

    public Action<int> OnProgressChange;

    public Action OnGameFinish;

    [Header("Npc")]
    [SerializeField]
    private SkeletonAnimation boy;

    [SerializeField]
    private Transform servePoint;

    [Header("Timer")]
    [SerializeField]
    private Text txTime;

    [SerializeField]
    private int timeCount;

    [Header("Ball")]
    [SerializeField]
    private GameObject soccer;

    [SerializeField]
    private GameObject boom;

    [Header("Progress")]
    [SerializeField]
    private ProgressBar_Lv2 progressBar;

    [SerializeField]
    private GameObject transScorePartcle;

    [SerializeField]
    private GameObject transScorePartcle1;

    [SerializeField]
    private Transform[] targets;

    private string guid;

    private bool m_doTimeCountState;

    /// <summary>
    /// Live balls only; each removes itself through the destroy callback passed in InitBall.
    /// </summary>
    private List<SoccerBall> lstBalls = new List<SoccerBall>();

    private void Start()
    {
        boy.gameObject.SetActive(false);
    }

    private void OnApplicationFocus(bool isFocus)
    {
        // Only acts during a round. Losing focus opens the resume pop-up; regaining focus sets
        // pauseState to isFocus, which is true here, so play continues only through the resume
        // pop-up and its Go countdown.
        if (m_gameStart)
        {
            if (isFocus)
            {
                this.pauseState = isFocus;
            }
            else
            {
                ShowResumeView();
            }
        }
    }

    public void ShowUIAndNpc()
    {
        boy.gameObject.SetActive(true);
        gameUI.PopTools(0f);
    }

    public void HideUIAndNpc()
    {
        boy.gameObject.SetActive(false);
        gameUI.HideTools(0f);
    }

    public void StartGame()
    {
        // Each call adds another GameFinish handler to progressBar.OnFinish. The round begins only
        // after the start view has closed and the Go animation has ended.
        ResetGame();
        //遮罩启动弹出
        GameObject startView = Instantiate(Resources.Load(GameStartViewPath)) as GameObject;
        startView.transform.SetParent(GameObject.Find("Level/CanvasUI").transform, false);
        startView.transform.localScale = Vector3.one;
        startView.transform.localPosition = Vector2.zero;
        SoccerStartView startViewScript = startView.GetComponent<SoccerStartView>();
        //播放Go的动画
        startViewScript.OnCallBack += () =>
        { ShowGoView(v =>
            {
                StartTimeCount();
                StartPlay();
                Destroy(v.gameObject);
            }); };
        progressBar.OnFinish += GameFinish;
    }


    public void GameWin()
    {
        //遮罩启动弹出
        GameObject startView = Instantiate(Resources.Load(GameWinViewPath)) as GameObject;
        startView.transform.SetParent(GameObject.Find("Level/CanvasUI").transform, false);
        startView.transform.localScale = Vector3.one;
        startView.transform.localPosition = Vector2.zero;
        // Reuses the SoccerStartView component for the win pop-up; its callback fires after the
        // pop-up's closing animation, then notifies OnGameFinish and sends a screen event.
        SoccerStartView startViewScript = startView.GetComponent<SoccerStartView>();
        startViewScript.OnCallBack += () =>
        {
            if (OnGameFinish != null)
            {
                OnGameFinish();
            }

            EventHelper.sendScreenEvent("comb1.0_core_cleaning_room");
        };
        GameObject starGo = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("1toolstar"));
        starGo.transform.SetParent(startView.transform, false);
    }

    private void ResetGame()
    {
        // Returns the character to its looping idle animation, shows the full time and
        // reinitialises the bar with 15. Clearing m_gameStart makes focus changes ignored until
        // play starts again.
        boy.state.ClearTracks();
        boy.state.SetAnimation(0, "daiji", true);
        txTime.text = timeCount.ToString();
        progressBar.InitBar(15);
        m_gameStart = false;
    }

    private void ShowTryAgain()
    {
        GameObject startView = Instantiate(Resources.Load(GameTryAgainViewPath)) as GameObject;
        startView.transform.SetParent(GameObject.Find("Level/CanvasUI").transform, false);
        startView.transform.localScale = Vector3.one;
        startView.transform.localPosition = Vector2.zero;
        SoccerTryAgainView soccerTryAgainViewScript = startView.GetComponent<SoccerTryAgainView>();
        soccerTryAgainViewScript.OnCallBack += TryAgainCallBack;
    }

    private void ShowResumeView()
    {
        GameObject startView = Instantiate(Resources.Load(GameResumeViewPath)) as GameObject;
        startView.transform.SetParent(GameObject.Find("Level/CanvasUI").transform, false);
        startView.transform.localScale = Vector3.one;
        startView.transform.localPosition = Vector2.zero;
        SoccerTryAgainView soccerTryAgainViewScript = startView.GetComponent<SoccerTryAgainView>();
        soccerTryAgainViewScript.OnCallBack += ResumeCallBack;
    }

    private void TryAgainCallBack(bool state)
    {
        // Confirm restarts the round through reset and the Go countdown, skipping the start view;
        // cancel leaves for the map scene.
        if (state)
        {
            ResetGame();
            ShowGoView(v =>
            {
                StartTimeCount();
                StartPlay();
                Destroy(v.gameObject);
            });
        }
        else
        {
            MySceneManager.Instance.replaceSceneNoAds("MapPage");
        }
    }

    private void ResumeCallBack(bool state)
    {
        if (state)
        {
            // Confirm resumes after a Go countdown by clearing pauseState, which also unpauses
            // balls and the character; cancel leaves for the map scene.
            ShowGoView(v =>
            {
                pauseState = false;
                Destroy(v.gameObject);
            });
        }
        else
        {
            MySceneManager.Instance.replaceSceneNoAds("MapPage");
        }
    }


    //显示GO的View
    private void ShowGoView(Action<Go321> OnAnimationEnd)
    {
        GameObject startView = Instantiate(Resources.Load(GoPath)) as GameObject;
        startView.transform.SetParent(GameObject.Find("Level/CanvasUI").transform, false);
        startView.transform.localScale = Vector3.one;
        startView.transform.localPosition = Vector2.zero;
        Go321 goViewScript = startView.GetComponent<Go321>();
        // The callback receives the Go321 component, so the caller can destroy its object once the
        // animation has ended.
        goViewScript.OnAnimationEnd += () => { OnAnimationEnd(goViewScript); };
        goViewScript.show321GO();
    }

    private void StartTimeCount()
    {
        m_doTimeCountState = true;
        StartCoroutine(DoTimeCount());
    }

    private void StopTimeCount()
    {
        m_doTimeCountState = false;
        if (!string.IsNullOrEmpty(guid))
        {
            AudioManager.Instance.StopMusicByGUID(guid);
            guid = null;
        }
    }

    private IEnumerator DoTimeCount()
    {
        // time holds fractional seconds and curTime holds the whole number shown. With timeCount
        // 30, the first frame leaves time at about 29.98; its truncation, 29, differs from 30, so
        // the label shows 29.
        float time = timeCount;
        var curTime = timeCount;
        txTime.text = time.ToString();

        while (m_doTimeCountState && time > 0)
        {
            if (!m_pauseState)
            {
                time -= Time.deltaTime;
                if (curTime != (int) time)
                {
                    curTime = (int) time;
                    txTime.text = curTime.ToString();

                    // The looping countdown music starts once, when the display reaches 10; its
                    // handle in guid lets StopTimeCount stop it.
                    if (curTime == 10)
                    {
                        guid = AudioManager.Instance.PlayMusic("Lv2/countdown10", 1f, true);
                    }
                }
            }

            yield return 0;
        }

        // The loop ends on timeout or when StopTimeCount clears the flag, as GameFinish does.
        // Unsubscribing first keeps a kick still playing from spawning a ball.
        boy.state.Complete -= OnServeComplete;
        boy.state.SetAnimation(0, "daiji", true);

        // The try-again pop-up appears only if progressBar.isFinished is false when the loop ends.
        if (!progressBar.isFinished)
        {
            ShowTryAgain();
        }

        StopPlay();
        StopTimeCount();
    }

    private void StartPlay()
    {
        m_gameStart = true;
        StartCoroutine(DoPlay());
    }

    private void StopPlay()
    {
        m_gameStart = false;
    }

    private IEnumerator DoPlay()
    {
        // Balls are spawned by the kick animation's Complete event, not by this loop, so a ball
        // appears as each kick ends.
        boy.state.Complete += OnServeComplete;
        while (m_gameStart)
        {
            if (!m_pauseState)
            {
                boy.state.SetAnimation(0, "tiqiu", false);
            }

            // The wait runs even while paused; a paused pass only skips the kick.
            yield return new WaitForSeconds(Random.Range(1f, 2f));
        }

        boy.state.Complete -= OnServeComplete;
        boy.state.SetAnimation(0, "daiji", true);
    }

    private void OnServeComplete(TrackEntry trackEntry)
    {
        InitBall();
    }

    private void InitBall()
    {
        // Integer Random.Range(0, 100) returns 0 to 99, and 34 of those are multiples of 3, so
        // about 34% of serves use the bomb prefab.
        var obj = Instantiate(Random.Range(0, 100) % 3 == 0 ? boom : soccer, servePoint.position,
            Quaternion.Euler(Vector3.zero));
        var ball = obj.GetComponent<SoccerBall>();
        lstBalls.Add(ball);
        Transform tag = null;
        // Only serves made while the bar count is exactly 2, 7 or 12 get a fly-to target. All
        // others get null, and a scoring click just shrinks them in place.
        switch (progressBar.curPregressNum)
        {
            case 2:
                tag = targets[0];
                break;
            case 7:
                tag = targets[1];
                break;
            case 12:
                tag = targets[2];
                break;
        }

        // x in [-1, 0] and y in [0, 1] send balls up and to the left at 5 units per second. Each
        // ball lives 5 seconds unless clicked.
        ball.Serve(new Vector2(Random.Range(-1f, 0f), Random.Range(0f, 1f)), 5, 5, tag,
            ClickBall, b => { lstBalls.Remove(b); });
    }

    //addScore:true-加分,false-爆炸
    private void ClickBall(SoccerBall ball, bool addScore)
    {
        var go = Instantiate(addScore ? transScorePartcle : transScorePartcle1, ball.transform.position,
            Quaternion.Euler(Vector3.zero));
        // The bar updates only when the particle arrives 0.2 s later, so OnProgressChange reports
        // the count after that update.
        go.transform.DOMove(progressBar.sign.position, 0.2f).OnComplete(() =>
        {
            progressBar.UpdateBar(addScore);
            if (OnProgressChange != null)
            {
                OnProgressChange(this.progressBar.curPregressNum);
            }

            Destroy(go);
        });
    }

    private void GameFinish()
    {
        // Hooked to progressBar.OnFinish in StartGame. Clearing both flags makes DoPlay and
        // DoTimeCount leave their loops on their next pass.
        m_gameStart = false;
        StopPlay();
        StopTimeCount();

        GameWin();
    }
}
