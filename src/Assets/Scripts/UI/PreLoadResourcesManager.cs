/*
 * Preloads a scene's resources once and then runs the waiting callbacks. Start begins loading,
 * StartPreLoad runs its caller at once if loading is already done and queues it on CallBack
 * otherwise, and m_isLoading lets the inherited preload start only once.
 */
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景资源预加载，加载完成后回调
/// </summary>
public class PreLoadResourcesManager : BasePageManager
{
    public static PreLoadResourcesManager Instance;

    public bool isAllready;
    public event Action CallBack;
    private bool m_isLoading;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        load();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Instance is cleared only if a newer manager has not already taken it over in its own
        // Awake.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void StartPreLoad(Action onComplete)
    {
        if (isAllready)
        {
            onComplete();
            return;
        }
        CallBack += onComplete;
        load();
    }

    void load()
    {
        if (m_isLoading)
        {
            return;
        }
        m_isLoading = true;
        StartPreLoad();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        isAllready = true;
        //场景准备好后移除启动加载界面
        if (Loading.current != null && Loading.current.nextScene == SceneManager.GetActiveScene().name)
        {
            // The startup loading screen is removed only when it was heading to this scene, and
            // before any queued callback runs.
            Loading.current.Remove();
        }
        if (CallBack != null)
        {
            CallBack();
        }
    }
}
