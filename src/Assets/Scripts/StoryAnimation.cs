/*
 * Plays a series of story pages on a Spine book whose front and back page textures are streamed
 * from StreamingAssets. Start freezes the looping animation and loads the first pair. StartStory
 * calls showStory(1), which swaps the textures, starts that page's narration and schedules
 * OnStoryEnd. OnStoryEnd, or a tap on the next button once the textures are ready, runs the page
 * turn. The turn's Complete handler freezes the animation again and calls showStory for the next
 * page. On the last page, the wait or a tap raises OnPlayEnd once and clears it.
 */
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class StoryAnimation : MonoBehaviour
{
    /// <summary>
    /// Narration for page i is at index i - 1. StorySoundTimes holds the seconds to wait for each
    /// page, in the same order.
    /// </summary>
    static string[] StorySoundPaths = new string[]
    {
        "LvStory/story1",
        "LvStory/story2",
        "LvStory/story3"
    };

    static float[] StorySoundTimes = new float[]
    {
        9.5f,
        10.7f,
        10.7f
    };

    public int storyCount = 4;
    public AtlasAsset story1AtlasAsset;
    public AtlasAsset story2AtlasAsset;
    public GameObject nextStoryBtn;
    SkeletonAnimation m_skeletonAnimation;
    int m_loadedTextureCount = 0;
    int m_toloadCount = 0;
    int m_storyIndex = 0;
    /// <summary>
    /// Enables the next button. It is set once the page's textures are in place and cleared by each
    /// tap.
    /// </summary>
    bool m_playEnbale = false;

    string m_storySoundId = string.Empty;
    /// <summary>
    /// Handle to the pending OnStoryEnd wait, so a tap can cancel it.
    /// </summary>
    Coroutine m_storyCoroutine;

    public event Action OnPlayEnd;

    // Use this for initialization
    void Start()
    {
        EventTriggerListener t = EventTriggerListener.Get(nextStoryBtn);
        t.OnDown += delegate (GameObject go, PointerEventData eventData)
        {
            clickNextStory();
        };
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        m_skeletonAnimation.state.Complete += delegate (Spine.TrackEntry trackEntry)
        {
            // Freezing on completion holds the turned page. showStory ignores the call when the
            // index is already current or past storyCount.
            m_skeletonAnimation.state.TimeScale = 0;
            showStory(m_storyIndex + 1);
        };
        m_skeletonAnimation.state.SetAnimation(0, "animation", true);
        m_skeletonAnimation.state.TimeScale = 0;
        setAnimation(0);
    }

    public IEnumerator StartStory(float soundDelay)
    {
        yield return new WaitForSeconds(soundDelay);
        showStory(1);
    }
    void clickNextStory()
    {
        if (!m_playEnbale)
        {
            return;
        }
        m_playEnbale = false;
        if (!string.IsNullOrEmpty(m_storySoundId))
        {
            AudioManager.Instance.StopMusicByPath(m_storySoundId);
            m_storySoundId = string.Empty;
        }
        // A tap on the last page ends the story. OnPlayEnd is cleared so it fires only once, even
        // if the pending OnStoryEnd reaches the same point.
        if (m_storyIndex == storyCount)
        {
            if (OnPlayEnd != null)
            {
                OnPlayEnd();
                OnPlayEnd = null;
            }
            return;
        }
        if (m_storyCoroutine != null)
        {
            // Stops the pending automatic turn so it does not play twice. Texture loads have
            // finished by now, because taps are only enabled after they complete.
            StopAllCoroutines();
            m_storyCoroutine = null;
        }
        playStroy();
    }

    void playStroy()
    {
        AudioManager.Instance.PlaySoundEffect("LvStory/book", 1, 0);
        m_skeletonAnimation.state.TimeScale = 1;
    }

    void showStory(int index)
    {
        // Repeated calls for the current page, or calls for pages past storyCount, do nothing.
        if (m_storyIndex == index || index > storyCount)
        {
            return;
        }
        m_storyIndex = index;
        if (index < storyCount)
        {
            setAnimation(index);
        }
        else
        {
            setLastAnimation();
        }

        AudioManager.Instance.PlayMusic(StorySoundPaths[index - 1], 1, false, false);
        m_storySoundId = StorySoundPaths[index - 1];

        m_storyCoroutine = StartCoroutine(OnStoryEnd(index));
    }

    IEnumerator OnStoryEnd(int index)
    {
        // Waits the narration time plus half a second before turning or ending; for page 1 that is
        // 9.5 + 0.5 = 10 s.
        yield return new WaitForSeconds(StorySoundTimes[index - 1] + 0.5f);
        if (index == storyCount)
        {
            if (OnPlayEnd != null)
            {
                OnPlayEnd();
                OnPlayEnd = null;
            }
        }
        else
        {
            playStroy();
        }
    }

    void setAnimation(int index)
    {
        string url1 = "StoryPage/Story/story_" + index + ".png";
        string url2 = "StoryPage/Story/story_" + (index + 1) + ".png";
        m_loadedTextureCount = 0;
        m_toloadCount = 0;
        // Example for index 2: the story_2 material's old texture is destroyed and replaced by the
        // texture story_1 is showing, and story_3.png is loaded into story_1. Only if story_1 has
        // no texture is story_2.png loaded into story_2 as well, which makes two loads.
        if (story2AtlasAsset.materials[0].mainTexture != null)
        {
            GameObject.DestroyImmediate(story2AtlasAsset.materials[0].mainTexture, false);
        }
        Texture mainTexture = story1AtlasAsset.materials[0].mainTexture;
        if (mainTexture != null)
        {
            mainTexture.name = "story_2";
            story2AtlasAsset.materials[0].SetTexture("_MainTex", mainTexture);
        }
        else
        {
            StartCoroutine(loadTexture(story2AtlasAsset.materials[0], url1, "story_2", onTextureLoad));
            m_toloadCount++;
        }

        // The counter is raised after StartCoroutine, which holds because loadTexture yields on
        // the request before it calls back.
        StartCoroutine(loadTexture(story1AtlasAsset.materials[0], url2, "story_1", onTextureLoad));
        m_toloadCount++;
    }
    void setLastAnimation()
    {
        Texture mainTexture = story1AtlasAsset.materials[0].mainTexture;
        // The last page loads nothing: the front texture moves to the back page, and the next
        // button is enabled here because no load callback will do it.
        mainTexture.name = "story_2";
        story2AtlasAsset.materials[0].SetTexture("_MainTex", mainTexture);

        SpineUtil.changeAttachment(m_skeletonAnimation.skeleton, "story_2", "story_1", story2AtlasAsset, "story_2");

        m_playEnbale = true;
    }
    void onTextureLoad()
    {
        m_loadedTextureCount++;
        if (m_loadedTextureCount == m_toloadCount)
        {
            doSetAnimation();
            m_playEnbale = true;
        }
    }
    void doSetAnimation()
    {
        SpineUtil.changeAttachment(m_skeletonAnimation.skeleton, "story_1", "story_1", story1AtlasAsset, "story_1");
        SpineUtil.changeAttachment(m_skeletonAnimation.skeleton, "story_2", "story_1", story2AtlasAsset, "story_2");
    }
    IEnumerator loadTexture(Material material, string url, string textureName, Action callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        // The callback runs whether or not this branch set a texture, so the load count still
        // completes.
        if (www.isDone)
        {
            Texture2D texture2D = www.textureNonReadable;
            texture2D.name = textureName;
            material.SetTexture("_MainTex", texture2D);
        }

        if (callBack != null)
        {
            callBack();
        }
        www.Dispose();
    }
}
