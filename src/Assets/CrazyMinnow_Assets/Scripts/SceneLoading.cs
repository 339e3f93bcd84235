/*
 * A persistent loading overlay that fades in, loads nextScene asynchronously, waits for any
 * resource preload, then fades out and destroys itself. Callers start ShowLoading. With isAutoLoad
 * set, each stage starts the next; otherwise the caller must start LoadScene and then
 * RemoveLoading. The events fire in the order OnLoadStart, OnLoading, OnLoadEnd, OnRemoved.
 * current points to the live overlay until doRemoveLoading clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class SceneLoading : MonoBehaviour {

    public static SceneLoading current;

    public CanvasGroup group;
    public float delay;
    public string nextScene;
    public bool isAutoLoad;
    public Transform loadingContent;
    private AsyncOperation m_ao;
    public float tweenTime = 0.5f;
    public bool IsShowLoading = true;

    public event Action OnLoadStart;
    public event Action OnLoading;
    public event Action OnLoadEnd;
    public event Action OnRemoved;

    public AsyncOperation asyncOperation { get {
            return m_ao;
        } 
    }

    private void Awake()
    {
        // Kept alive across the scene change so the coroutines running on it can finish after the
        // old scene unloads.
        DontDestroyOnLoad(this.gameObject);
        current = this;
    }

    private void Start()
    {
        loadingContent.gameObject.SetActive(false);
    }

    public IEnumerator ShowLoading(){
        group.alpha = 0;
        // Alpha stays 0 for delay seconds; then, if IsShowLoading is set, the content is shown for
        // a fixed 2 seconds before loading begins.
        yield return new WaitForSeconds(delay);
        if (IsShowLoading)
        {
            group.alpha = 1;
            loadingContent.gameObject.SetActive(true);
            yield return new WaitForSeconds(2);
        }
       
        
        if (OnLoadStart != null){
            OnLoadStart();
        }
        if (isAutoLoad)
        {
            StartCoroutine(LoadScene());
        }
    }

    public IEnumerator LoadScene(){
        if (OnLoading != null){
            OnLoading();
        }
        yield return new WaitForSeconds(1);
        AudioManager.Instance.StopAll(false);
        m_ao = SceneManager.LoadSceneAsync(nextScene);

        // Checks once per frame until the async load is done; m_ao is non-null only during this
        // wait, which is what Update tests.
        while (!m_ao.isDone)
        {
            yield return 0;
        }
        m_ao = null;
        Resources.UnloadUnusedAssets ();
        GC.Collect ();

        if (!string.IsNullOrEmpty(nextScene))
        {
            PluginManager.Instance.analyticsPlugin.SetUserProperty("level",nextScene.ToLower ());
        }
        // If preloading is still running, the end events are deferred to its callback; otherwise
        // they run immediately.
        if (PreLoadResourcesManager.Instance != null && !PreLoadResourcesManager.Instance.isAllready)
        {
            PreLoadResourcesManager.Instance.CallBack += () => {
                if (OnLoadEnd != null){
                    OnLoadEnd();
                }
                if (isAutoLoad)
                {
                    StartCoroutine(RemoveLoading());
                }
            };
        } else
        {
            if (OnLoadEnd != null){
                OnLoadEnd();
            }
            if (isAutoLoad)
            {
                StartCoroutine(RemoveLoading());
            }
        }
    }
    public IEnumerator RemoveLoading(){
        yield return new WaitForEndOfFrame();
        // Fades the group to 0 over tweenTime after a 0.2 s delay; with the default 0.5 the
        // overlay is gone 0.7 s after the end of the frame.
        yield return group.DOFade(0, tweenTime).SetDelay(0.2f).WaitForCompletion();
        doRemoveLoading();
    }

    public void doRemoveLoading()
    {
        // Cleared before Destroy, which only takes effect at the end of the frame, so OnRemoved
        // handlers already see no current overlay.
        current = null;
        Destroy(this.gameObject);
        if (OnRemoved != null){
            OnRemoved();
        }
    }

    private void Update()
    {
        if (m_ao != null)
        {
            print("Loading scene ..." + m_ao.progress);
        }
        else if(!string.IsNullOrEmpty(nextScene) && PluginManager.Instance.isIap){
            Destroy(this.gameObject);
        }
    }
}
