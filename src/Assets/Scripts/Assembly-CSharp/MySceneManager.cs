/*
 * Switches scenes through a SceneLoading prefab, run from a single manager object that persists
 * across loads. replaceSceneNoAds hides UI effects, optionally waits, then broadcasts
 * EVENT_REPLACE_SCENE before the loading object takes over. When that object is removed, an event
 * for the new scene is sent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MySceneManager : MonoBehaviour {
	
	public const string EVENT_REPLACE_SCENE = "event_replace_scene";
    //all scene's name
    public const string LaunchScene = "LaunchPage";
    public const string HomeScene = "HomePage";
    public const string StoryScene = "StoryPage";
    public const string MapScene = "MapPage";
    public const string NextApp = "NextApp";

    public static string[] LevelScenes = new string[] { "Level_1", "Level_2", "Level_3", "Level_4", "Level_5" };
    
	
	
    private static MySceneManager m_instance;
    public static MySceneManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                var go = new GameObject("[MySceneManager]");
                // AddComponent runs Awake at once, so m_instance is already set when this returns.
                return go.AddComponent<MySceneManager>();
            }

            return m_instance;
        }
    }

    void Awake()
    {
        // A second instance destroys its own GameObject and keeps the first, persistent one.
        if (m_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        m_instance = this;
        DontDestroyOnLoad(this.gameObject);
       
    }

    public void replaceSceneNoAds(string nextScene, bool showLoading = true, float delay = 0)
    {

		// UI effects are hidden at once, even when the scene switch itself is delayed.
		Effect.DisAppearUI();

        if (delay > 0)
        {
            StartCoroutine(delayReplaceScene(nextScene, showLoading, delay));
        }
        else
        {
            doReplaceScene(nextScene, showLoading);
        }
    }

    IEnumerator delayReplaceScene(string nextScene, bool showLoading, float delay)
    {
        yield return new WaitForSeconds(delay);
        doReplaceScene(nextScene, showLoading);
    }

    //销毁当前场景
    private void doReplaceScene(string nextScene, bool showLoading)
    {
		Messenger.DispatchEvent (EVENT_REPLACE_SCENE);

        GameObject sceneLoadingPb = (GameObject)Instantiate(Resources.Load("SceneLoading"));
        SceneLoading sceneLoading = sceneLoadingPb.GetComponent<SceneLoading>();

        sceneLoading.delay = 0.5f;
        sceneLoading.isAutoLoad = true;
        sceneLoading.IsShowLoading = showLoading;
        sceneLoading.nextScene = nextScene;

        // The coroutine runs on the loading object, not on this manager, with the loading object's
        // delay set to 0.5 seconds.
        sceneLoading.StartCoroutine(sceneLoading.ShowLoading());
        sceneLoading.OnRemoved += ()=>
        {
            EventHelper.sendEventByScene(nextScene);
        };
    }

}
