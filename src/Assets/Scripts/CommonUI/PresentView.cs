/*
 * Runs a pick-a-present reward screen. When the view effect starts showing, the mask fades to half
 * black; when it finishes, the animator plays Show, and OnAnimComplete makes the three boxes
 * clickable. Clicking a box locks all three, swaps its sprite to the open version, picks a random
 * Data entry, saves its id as unlocked and loads that reward image from streaming assets. After
 * loading, ShowRewardAnim flies the reward out, fades the boxes and calls OnComplete. When autoMap
 * is on, it then returns to the map, or loads the NextApp scene after the last level.
 */
using System;
using System.Collections;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;


/**
* 翻牌界面脚本
*/
public class PresentView : SoundView
{
    public Animator animator;
    [Space]
    public Image mask;
    public Image bg;
    public Image box1;
    public Image box2;
    public Image box3;
    public Image reward;

    public ParticleSystem paticle;

    [Header("Data")]
    public Data[] datas;

    public Action OnComplete;
    public bool autoMap = true;
    public UIController uiController { private get; set; }

    protected virtual void Awake()
    {
        // Starts the mask fully transparent so the show fade goes from clear to 0.5 alpha.
        mask.color = new Color(0, 0, 0, 0);
    }

    // Use this for initialization
    protected override void Init()
    {
        base.Init();

        viewEffect.OnShowStart += delegate
        {
            mask.DOFade(0.5f, 0.5f);

            playOpenSound();
        };

        viewEffect.OnShowEnd += OnShow;
    }

    protected void OnShow()
    {
        base.Init();

        animator.enabled = true;
        animator.SetTrigger("Show");
    }

    public void OnAnimComplete()
    {
        box1.GetComponent<Button>().interactable = true;
        box2.GetComponent<Button>().interactable = true;
        box3.GetComponent<Button>().interactable = true;
    }

    public void OnClickBox(Image box)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        box1.GetComponent<Button>().interactable = false;
        box2.GetComponent<Button>().interactable = false;
        box3.GetComponent<Button>().interactable = false;

        Debug.Log("PresentView/" + box.sprite.name + "_open");

        // The open sprite is found by adding "_open" to the current sprite name under
        // Resources/PresentView.
        box.sprite = Resources.Load<Sprite>("PresentView/" + box.sprite.name + "_open");
        box.SetNativeSize();

        // The reward starts at the chosen box's position, so it appears to come out of that box.
        reward.rectTransform.anchoredPosition = box.rectTransform.anchoredPosition;
        Data data = datas[UnityEngine.Random.Range(0, datas.Length)];
        string path = "Rewards/" + data.img + ".png";
        var trans = reward.rectTransform;
        var oriSize = trans.sizeDelta;
        StartCoroutine(LoadSpriteAndReplace(path, reward, delegate (Texture2D obj)
        {
            reward.SetNativeSize();
            var size = trans.sizeDelta;
            // Keeps the original height and scales the width by aspect ratio: an original height
            // of 200 and a native size of 300x150 give 400x200.
            trans.sizeDelta = new Vector2(size.x * oriSize.y / size.y, oriSize.y);
            StartCoroutine(ShowRewardAnim());
        }));

        UnlockManager.instance.SaveUnlock(UnlockManager.UnLockTime.UnLockOnce, data.id);
    }

    #region 加载file图片
    protected IEnumerator LoadSpriteAndReplace(String url, Image sr, Action<Texture2D> callBack = null)
    {
        var www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // Only a runtime (unpacked) sprite is destroyed, together with its texture, before
                // replacement; a packed sprite is just unset.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }
            // A null or empty error counts as success; on failure the callback gets null.
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100.0f, 0, SpriteMeshType.FullRect);
                }
                tex.name = url;
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            else
            {
                Debug.LogError("Loading image error" + url);
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }
    #endregion

    [Serializable]
    public class Data
    {
        public string lv;
        public string id;
        public string img;
    }

    IEnumerator ShowRewardAnim()
    {
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        reward.color = Color.white;
        reward.transform.localScale = Vector3.zero;
        reward.transform.DOScale(1, 1);
        // This rise to y 70 takes 1s, and the drop to y -80 below starts after a 1.2s delay, so
        // the two moves do not overlap.
        reward.rectTransform.DOAnchorPos(new Vector2(0f, 70f), 1, false).SetEase(Ease.OutSine);

        yield return reward.rectTransform.DOAnchorPos(new Vector2(0, -80), 1, false).SetEase(Ease.InSine).SetDelay(1.2f).WaitForCompletion();
        box1.DOFade(0, 0.3f);
        box2.DOFade(0, 0.3f);
        box3.DOFade(0, 0.3f);
        if (paticle != null)
        {
            paticle.transform.position = reward.transform.position;
            paticle.Play();
        }
        // Infinite yoyo pulse up to 1.5 scale that keeps running through the 3-second wait.
        reward.transform.DOScale(1.5f, 0.75f).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(3f);
        if (OnComplete != null)
        {
            OnComplete();
        }
        if(autoMap)
        {
            if (GameData.Instance.CurrentLevelId < GameData.Instance.MaxLevelNum)
            {
                uiController.backToMap(true);
            }
            else
            {
                MySceneManager.Instance.replaceSceneNoAds("NextApp");
            }
        }
    }
}
