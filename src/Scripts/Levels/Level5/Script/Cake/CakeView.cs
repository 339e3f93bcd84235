/*
 * Drives a cake-decorating popup where five tool bars of icons change the cake base sprite, the
 * card sprite, or the sprites inside three topping containers. Awake parks every bar off-screen
 * and inactive, and loads the starting cake and card sprites with index -1. When the show
 * animation ends, the Start handler activates the bars, wires each bar's tools to its handler and
 * slides the colour bar in. Only one bar sits in the scroll content at a time: ShowToolBar sends
 * the current one back under the view and tweens the new one in. Close hides the bars, passes
 * cakeRoot to OnClose listeners and hides the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;


public class CakeView : PopView
{
    [Header("Buttons")]
    [SerializeField]
    GameObject btnClose;
    [SerializeField]
    GameObject btnColorTool;
    [SerializeField]
    GameObject btnFirstFruitTool;
    [SerializeField]
    GameObject btnSecondFruitTool;
    [SerializeField]
    GameObject btnCreamTool;
    [SerializeField]
    GameObject btnCardTool;

    [Header("Icons")]
    [SerializeField]
    ScrollRect scrollBar;
    [SerializeField]
    RectTransform iconsContent;
    [SerializeField]
    RectTransform colorIcons;
    [SerializeField]
    RectTransform firstFruitIncons;
    [SerializeField]
    RectTransform secondFruitIcons;
    [SerializeField]
    RectTransform creamIcons;
    [SerializeField]
    RectTransform cardIcons;

    [Header("Cake")]
    [SerializeField]
    Transform cakeRoot;
    [SerializeField]
    SpriteRenderer cake;
    [SerializeField]
    SpriteRenderer card;
    [SerializeField]
    Transform firstFruitContainer;
    [SerializeField]
    Transform secondFruitContainer;
    [SerializeField]
    Transform creamContainer;

    [SerializeField]
    Sprite[] arrFruits;
    [SerializeField]
    Sprite[] arrCream;

    public event Action<GameObject> OnClose;

    const string CakePath = "Level5/UI/View/CakeView/Cake/cake_bottom_";
    const string CardPath = "Level5/UI/View/CakeView/Card/card_";

    int cakeIndex = -1;
    int cardIndex = -1;
    int m_ClickSound;
    FingerTips m_finger;

    void Awake()
    {
        // Bars start 2000 units above their anchor, out of view, until ShowToolBar places them
        // inside the scroll content.
        colorIcons.anchoredPosition = Vector2.up * 2000;
        firstFruitIncons.anchoredPosition = Vector2.up * 2000;
        secondFruitIcons.anchoredPosition = Vector2.up * 2000;
        creamIcons.anchoredPosition = Vector2.up * 2000;
        cardIcons.anchoredPosition = Vector2.up * 2000;

        colorIcons.gameObject.SetActive(false);
        firstFruitIncons.gameObject.SetActive(false);
        secondFruitIcons.gameObject.SetActive(false);
        creamIcons.gameObject.SetActive(false);
        cardIcons.gameObject.SetActive(false);

        cakeIndex = -1;
        cardIndex = -1;
        // With index -1 the paths become cake_bottom_-1.png and card_-1.png; tool picks later swap
        // in their own toolIndex.
        StartCoroutine(LoadSpriteAndReplace(CakePath + cakeIndex + ".png", cake));
        StartCoroutine(LoadSpriteAndReplace(CardPath + cardIndex + ".png", card));

        // Inertia is switched on only in the completion callback of a ShowToolBar slide-in tween.
        scrollBar.inertia = false;
    }

    protected override void Start()
    {
        base.Start();

        // The bars are activated before InitToolBar because GetComponentsInChildren skips inactive
        // objects by default, so tools under a hidden bar would never be wired.
        OnShowEnd += () =>
        {
            colorIcons.gameObject.SetActive(true);
            firstFruitIncons.gameObject.SetActive(true);
            secondFruitIcons.gameObject.SetActive(true);
            creamIcons.gameObject.SetActive(true);
            cardIcons.gameObject.SetActive(true);

            InitToolBar(colorIcons, ChangeCake);
            InitToolBar(firstFruitIncons, AddFirstFruit);
            InitToolBar(secondFruitIcons, AddSecondFruit);
            InitToolBar(creamIcons, AddCream);
            InitToolBar(cardIcons, ChangeCard);
            ShowToolBar(colorIcons);
        };

        EventTriggerListener.Get(btnColorTool).OnDown += (go, eventData) =>
        {
            ShowToolBar(colorIcons);
        };
        EventTriggerListener.Get(btnFirstFruitTool).OnDown += (go, eventData) =>
        {
            ShowToolBar(firstFruitIncons);
        };
        EventTriggerListener.Get(btnSecondFruitTool).OnDown += (go, eventData) =>
        {
            ShowToolBar(secondFruitIcons);
        };
        EventTriggerListener.Get(btnCreamTool).OnDown += (go, eventData) =>
        {
            ShowToolBar(creamIcons);
        };
        EventTriggerListener.Get(btnCardTool).OnDown += (go, eventData) =>
        {
            ShowToolBar(cardIcons);
        };
        EventTriggerListener.Get(btnClose).OnDown += (go, eventData) =>
        {
            Close();
        };
    }

    void Close()
    {
        colorIcons.gameObject.SetActive(false);
        firstFruitIncons.gameObject.SetActive(false);
        secondFruitIcons.gameObject.SetActive(false);
        creamIcons.gameObject.SetActive(false);
        cardIcons.gameObject.SetActive(false);

        if(m_finger != null)
        {
            Destroy (m_finger.gameObject);
            m_finger = null;
        }

        if (OnClose != null)
        {
            OnClose(cakeRoot.gameObject);
        }

        hide();
    }

    /// <summary>
    /// Adds onPastered to the OnPastered event of every active CollisionClickTool under the bar and
    /// locks each one with the Tools shop type.
    /// </summary>
    void InitToolBar(RectTransform toolsRect, Action<CollisionClickTool> onPastered)
    {
        CollisionClickTool[] allToos = toolsRect.GetComponentsInChildren<CollisionClickTool>();

        if (allToos == null) return;

        foreach (var item in allToos)
        {
            item.OnPastered += onPastered;
            item.lockTool(MiniShopController.ShopType.Tools);
        }
    }

    /// <summary>
    /// Swaps the scroll content to this bar. The bar starts 30% of its own width to the right and
    /// eases to x = 0 over 1 s after a 0.1 s delay. For example, a bar 1000 wide starts at x = 300.
    /// The content is resized to the bar's width and reset to the origin so the scroll range
    /// matches the new bar.
    /// </summary>
    void ShowToolBar(RectTransform bar)
    {
        ClearSecondBarContent();
        bar.gameObject.SetActive(true);
        bar.SetParent(iconsContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        iconsContent.sizeDelta = new Vector2(bar.sizeDelta.x, iconsContent.sizeDelta.y);
        iconsContent.anchoredPosition = Vector2.zero;
        // Kills any running slide on this bar so that rapid taps on the same button restart the
        // tween instead of stacking it.
        bar.DOKill();
        bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            scrollBar.inertia = true;
        });
    }

    /// <summary>
    /// Only child 0 is moved, because ShowToolBar keeps at most one bar inside iconsContent. The
    /// bar is returned under the view root and parked 2000 units up.
    /// </summary>
    void ClearSecondBarContent()
    {
        if (iconsContent.childCount > 0)
        {
            RectTransform rtf = iconsContent.GetChild(0) as RectTransform;
            rtf.SetParent(transform);
            rtf.anchoredPosition = Vector2.up * 2000;
        }
    }

    void ChangeCake(CollisionClickTool tool)
    {
        PlayClickSound();
        StartCoroutine(LoadSpriteAndReplace(CakePath + tool.toolIndex + ".png", cake));
    }
    void ChangeCard(CollisionClickTool tool)
    {
        PlayClickSound();
        StartCoroutine(LoadSpriteAndReplace(CardPath + tool.toolIndex + ".png", card));
    }
    void AddFirstFruit(CollisionClickTool tool)
    {
        AddDiamond(tool,firstFruitContainer,arrFruits);
    }
    void AddSecondFruit(CollisionClickTool tool)
    {
        AddDiamond(tool, secondFruitContainer, arrFruits);
    }
    void AddCream(CollisionClickTool tool)
    {
        AddDiamond(tool, creamContainer, arrCream);
    }

    /// <summary>
    /// Gives every active SpriteRenderer under the container the same sprite, source[toolIndex], so
    /// toolIndex must be less than source.Length. Both fruit bars use arrFruits and differ only in
    /// their container.
    /// </summary>
    private void AddDiamond(CollisionClickTool tool, Transform container, Sprite[] source)
    {
        SpriteRenderer[] arrRders = container.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < arrRders.Length; i++)
        {
            arrRders[i].sprite = source[tool.toolIndex];
        }
        PlayClickSound();
    }
    void PlayClickSound()
    {
        // The counter increases on every pick, and a random voice line plays when it is 0, 3, 6
        // and so on, which is the 1st, 4th and 7th pick.
        if(m_ClickSound%3 == 0)
        {
            string[] ClickSounds = { "Lv5/delicious", "Lv5/tasty", "Lv5/yummy" };
            AudioManager.Instance.PlaySoundEffect(ClickSounds[UnityEngine.Random.Range(0, ClickSounds.Length)]);
        }
        m_ClickSound++;
    }
}
