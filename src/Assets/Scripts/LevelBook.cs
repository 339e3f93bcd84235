/*
 * Shows a storybook popup for a level. ShowBook loads the "book" prefab and starts loading two
 * level images from StreamingAssets into the two page atlases' materials. Init freezes the Spine
 * "animation" at time scale 0 and turns off the current EventSystem. When the ViewEffect show
 * finishes, it sets the time scale to 1 so the page turns. When the turn completes, it freezes
 * again, copies the front page texture onto the back page and raises OnBookShow. OnClickClose
 * turns input back on and plays the disappear effect, whose end raises OnBookClosed.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
public class BookButtonEvent : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Set while a drag is under way and cleared when it ends, so OnPointerClick can tell a plain
    /// click from the end of a drag.
    /// </summary>
    bool _draged = false;

    // Use this for initialization
    void Start()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {
        _draged = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _draged = false;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_draged)
        {
            return;
        }
    }


}
public class LevelBook : SoundView
{
    public AtlasAsset story1AtlasAsset;
    public AtlasAsset story2AtlasAsset;
    public SkeletonAnimation skeletonAnimation;
    int m_loadedTextureCount = 0;
    int m_toloadCount = 0;
    ViewEffect m_viewEffect;
    EventSystem m_eventSystem;
    public event Action OnBookShow;
    public event Action OnBookClosed;
    /// <summary>
    /// The prefab must carry a LevelBook component. Example: levelId 3 loads level3.png into the
    /// story_1 material and level2.png into story_2.
    /// </summary>
    public static LevelBook ShowBook(Transform parent, int levelId)
    {
        GameObject storyBookGo = GameObject.Instantiate(Resources.Load<GameObject>("book"));
        storyBookGo.transform.SetParent(parent, false);
        LevelBook levelBook = storyBookGo.transform.GetComponent<LevelBook>();
        levelBook.showStory(levelId);
        return levelBook;
    }
    protected override void Init()
    {
        base.Init();
        // Fires when the page turn completes. Freezing the time scale holds the last frame, so the
        // looping animation does not start over.
        skeletonAnimation.state.Complete += delegate (Spine.TrackEntry trackEntry)
        {
            skeletonAnimation.state.TimeScale = 0;
            setLastAnimation();
            if (OnBookShow != null)
            {
                OnBookShow();
            }
        };
        // The looping animation is set but held at time scale 0 until openBook runs after the show
        // effect ends.
        skeletonAnimation.state.SetAnimation(0, "animation", true);
        skeletonAnimation.state.TimeScale = 0;
        m_viewEffect = GetComponent<ViewEffect>();
        m_viewEffect.delayShow(0.1f);
        m_viewEffect.OnShowEnd += delegate ()
        {
            openBook();
        };
        m_viewEffect.OnDisAppearEnd += delegate ()
        {
            OnClosed();
        };
        playOpenSound();
        m_eventSystem = EventSystem.current;
        // Input stays off for as long as the book is open. OnClickClose turns the same EventSystem
        // back on.
        m_eventSystem.enabled = false;
    }

    public void showStory(int index)
    {
        setAnimation(index);
    }

    public void OnClickClose()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button", 1, 0);
        m_eventSystem.enabled = true;
        playCloseSound();
        m_viewEffect.disAppear();
    }

    void OnClosed()
    {
        if (OnBookClosed != null)
        {
            OnBookClosed();
        }
    }

    void openBook()
    {
        skeletonAnimation.state.TimeScale = 1;
        AudioManager.Instance.PlaySoundEffect("LvStory/book", 1, 0);
    }
    void setAnimation(int index)
    {
        string url1 = "Levels/level" + (index - 1) + ".png";
        string url2 = "Levels/level" + (index) + ".png";
        // The counters are reset on each call. Each increment runs before any callback can fire,
        // because loadTexture yields on the request before calling back. So onTextureLoad applies
        // the atlases only after both images have arrived.
        m_loadedTextureCount = 0;
        m_toloadCount = 0;
        StartCoroutine(loadTexture(story1AtlasAsset.materials[0], url2, "story_1", onTextureLoad));
        m_toloadCount++;
        StartCoroutine(loadTexture(story2AtlasAsset.materials[0], url1, "story_2", onTextureLoad));
        m_toloadCount++;
    }

    void onTextureLoad()
    {
        m_loadedTextureCount++;
        // Runs doSetAnimation once, when the second of the two loads reports in.
        if (m_loadedTextureCount == m_toloadCount)
        {
            doSetAnimation();
        }
    }
    void doSetAnimation()
    {
        SpineUtil.changeAttachment(skeletonAnimation.skeleton, "story_1", "story_1", story1AtlasAsset, "story_1");
        SpineUtil.changeAttachment(skeletonAnimation.skeleton, "story_2", "story_1", story2AtlasAsset, "story_2");
    }
    void setLastAnimation()
    {
        // The back page takes over the texture now shown on the front page, renamed to match the
        // story_2 atlas.
        Texture mainTexture = story1AtlasAsset.materials[0].mainTexture;
        mainTexture.name = "story_2";
        story2AtlasAsset.materials[0].SetTexture("_MainTex", mainTexture);

        SpineUtil.changeAttachment(skeletonAnimation.skeleton, "story_2", "story_1", story2AtlasAsset, "story_2");
    }

    IEnumerator loadTexture(Material material, string url, string textureName, Action callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        // The callback below runs whether or not this branch set a texture, so the load count
        // still reaches its target.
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
