/*
 * Runs the level-three makeover scene. InitLevel wires each tool's events, StartGame pops the
 * first tool plate, and the handlers then react to drags and zone hits by driving the BedroomNPC,
 * opening pop-up views or loading second tool bars. The scissor cut hands control from
 * firstToolsPlate to toolsPlate, where the comb, hair colour, lip gloss, blusher and eyelash tools
 * work. Each tool's start and end toggle toolsPlate.SetBlock. Lip gloss, blusher and eyelash
 * follow one pattern: animate or open a view, hide the plate, load a bar of indexed swatches, then
 * on selection pop the plate back and finish the tool a second later.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BedroomController : UIController
{
    [Header("Tools")]
    public CollisionEnterTool scissorTool;
    public HairRubTool combTool;
    public BaseTool hairColorTool;
    public CollisionEnterTool lipglossTool;
    public CollisionEnterTool eyelashTool;
    public CollisionEnterTool blusherTool;

    [Header("Common")]
    [SerializeField]
    ToolsPlate firstToolsPlate;
    [SerializeField]
    SecondTools secondTools;

    /// <summary>
    /// Counts pastes on the open second bar so a random praise clip can play every third paste. It
    /// is shared by all three bars and reset to 0 whenever a bar is loaded.
    /// </summary>
    int m_SoundTrigger;

    FingerTips m_finger;

    [Header("NPC")]
    [SerializeField]
    UIEffect npcEff;
    [SerializeField]
    BedroomNPC girl;
    #region go

    protected override void Start()
    {
        // The cut animator stays hidden until a scissor drag begins, when OnScissorDragStart shows
        // it.
        scissorAni.gameObject.SetActive(false);
        // The story book is shown only after preloading reports completion.
        PreLoadResourcesManager.Instance.StartPreLoad(() =>
        {
            showBook(GameData.Instance.CurrentLevelId, "Lv3/lv3story", 11.5f, 1);
        });
    }

    protected override void InitLevel()
    {
        // Scissor flow: drag start shows the frozen cut animation, the return tween restores the
        // plain image, a zone hit runs the cut, and finishing swaps plates.
        scissorTool.OnDragStart += OnScissorDragStart;
        scissorTool.drag.OnTweenOverAction += OnScissorDragEnd;
        scissorTool.OnEnterZone += OnScissorEnterZone;
        scissorTool.OnFinished += (tool) =>
        {
            // Drag is turned off for good so the used scissors can't be picked up again; the plate
            // swap waits one second inside ChangeToolPlate.
            tool.drag.enabled = false;
            StartCoroutine(ChangeToolPlate());
            toolsPlate.SetBlock(true);
        };

        // Each tool's start listener calls SetBlock(false) and its end listener SetBlock(true), so
        // the plate is unblocked only while a tool is held.
        combTool.onToolStart.AddListener(() =>
        {
            toolsPlate.SetBlock(false);
        });
        combTool.onToolEnd.AddListener(() =>
        {
            toolsPlate.SetBlock(true);
        });
        combTool.OnRubEvent += OnCombRub;
        combTool.OnRubSuccessEvent += OnCombSuccess;
        combTool.OnFinished += (tool) =>
        {
            // Hair colour stays unusable (canUse is set false below) until the comb finishes,
            // which forces combing before colouring.
            hairColorTool.canUse = true;
            toolsPlate.SetBlock(true);
        };

        hairColorTool.onToolStart.AddListener(() =>
        {
            toolsPlate.SetBlock(false);
        });
        hairColorTool.onToolEnd.AddListener(() =>
        {
            toolsPlate.SetBlock(true);
        });
        hairColorTool.canUse = false;
        hairColorTool.drag.OnDragAction += OnColorHair;
        // This second onToolEnd listener ends the paint stroke on release; OnHairColorSuccess
        // removes it once colouring completes.
        hairColorTool.onToolEnd.AddListener(OnColorHairEnd);
        hairColorTool.OnFinished += (tool) =>
        {
            toolsPlate.SetBlock(true);
        };

        lipglossTool.onToolStart.AddListener(() =>
        {
            toolsPlate.SetBlock(false);
        });
        lipglossTool.onToolEnd.AddListener(() =>
        {
            toolsPlate.SetBlock(true);
        });
        lipglossTool.OnEnterZone += OnLipGlossEnterZone;
        lipglossTool.OnFinished += (tool) =>
        {
            showToolParticles(girl.mouthPos);
            toolsPlate.SetBlock(true);
        };

        eyelashTool.onToolStart.AddListener(() =>
        {
            toolsPlate.SetBlock(false);
        });
        eyelashTool.onToolEnd.AddListener(() =>
        {
            toolsPlate.SetBlock(true);
        });
        eyelashTool.OnEnterZone += OnEyeLashEnter;
        eyelashTool.OnFinished += (tool) =>
        {
            showToolParticles(girl.eyeLashPos);
            toolsPlate.SetBlock(true);
        };

        blusherTool.onToolStart.AddListener(() =>
        {
            toolsPlate.SetBlock(false);
        });
        blusherTool.onToolEnd.AddListener(() =>
        {
            toolsPlate.SetBlock(true);
        });
        blusherTool.OnEnterZone += OnBlusherSuccess;
        blusherTool.OnFinished += (tool) =>
        {
            showToolParticles(girl.blusherPos);
            toolsPlate.SetBlock(true);
        };

        // Only the first plate's tools are registered here and added to toolsTotalCount, and this
        // happens before base.InitLevel runs.
        if (firstToolsPlate != null)
        {
            var arr = firstToolsPlate.GetComponentsInChildren<BaseTool>();
            AddTools(arr);
            toolsTotalCount += arr.Length;
        }

        base.InitLevel();
    }

    public override void StartGame()
    {
        if (firstToolsPlate != null)
        {
            // The button effect is shown once the first plate, popped with 0.5, reports its tools
            // are out.
            firstToolsPlate.OnPopTools += () =>
            {
                ShowUIButtonEffect();
            };
            firstToolsPlate.PopTools(0.5f);
        }

        if (npcEff != null)
        {
            npcEff.show();
        }
    }
    /// <summary>
    /// Waits delay seconds, then finishes the tool; the null check also catches a tool destroyed
    /// meanwhile, because Unity's null test does.
    /// </summary>
    IEnumerator delayFinish(BaseTool tool, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (tool != null)
        {
            tool.finishTool();
        }
    }

    #region scissor
    [Header("Prop")]
    [SerializeField]
    Animator scissorAni;

    void OnScissorDragStart(CollisionEnterTool tool)
    {
        // The animator replaces the tool image and sits on the Cut clip at speed 0, so it holds
        // one frame until DoScissorAni sets the speed to 1.
        tool.tool_default_Image.enabled = false;
        scissorAni.gameObject.SetActive(true);
        scissorAni.Play("Cut");
        scissorAni.speed = 0;
    }

    /// <summary>
    /// Runs when the drag's return tween ends and undoes OnScissorDragStart.
    /// </summary>
    void OnScissorDragEnd(UGUIDrag drag)
    {
        scissorAni.gameObject.SetActive(false);
        scissorTool.tool_default_Image.enabled = true;
    }

    void OnScissorEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        // Drag is disabled first so the player can't move the scissors while they glide to 0.5
        // units below the zone centre over 0.3 seconds.
        tool.drag.enabled = false;
        tool.transform.DOMove(col.bounds.center + Vector3.down * 0.5f, 0.3f)
            .OnComplete(() =>
            {
                StartCoroutine(DoScissorAni(tool, col));
            });
    }

    IEnumerator DoScissorAni(CollisionEnterTool tool, Collider2D col)
    {
        // Plays the cut clip for one second, freezes it again and hides the tool while the
        // HairCutView takes over.
        scissorAni.speed = 1f;
        yield return new WaitForSeconds(1);
        scissorAni.speed = 0;
        tool.gameObject.SetActive(false);

        string path = "PopView/HairCutView";
        GameObject popView = Instantiate(Resources.Load<GameObject>(path));
        popView.transform.SetParent(uiCanvas, false);

        HairCutView view = popView.transform.GetComponent<HairCutView>();

        // On success the zone collider is turned off so the same spot can't start another cut.
        view.OnSuccess += () =>
        {
            showToolParticles(col.bounds.center);
            girl.ChengeAni();
            tool.finishTool();
            col.enabled = false;
        };

        // OnClose tweens the tool back to its slot; OnCloseEnd then snaps it there, destroys the
        // view and blocks the plate again.
        view.OnClose += () =>
        {
            tool.gameObject.SetActive(true);
            tool.drag.BackPosition();
        };

        view.OnCloseEnd += () =>
        {
            tool.gameObject.SetActive(true);
            tool.drag.BackImmediate();
            Destroy(view.gameObject);

            toolsPlate.SetBlock(true);
        };

        view.show(col.bounds.center);
    }

    IEnumerator ChangeToolPlate()
    {
        // The one-second wait lets the finish effects play before the first plate hides and
        // toolsPlate pops.
        yield return new WaitForSeconds(1);

        if (firstToolsPlate != null)
        {
            firstToolsPlate.HideTools(0);
        }

        if (toolsPlate != null)
        {
            toolsPlate.PopTools(1.5f);
        }
    }
    #endregion

    void OnCombRub(HairRubTool tool, Collider2D col)
    {
        // Each rub advances the NPC's hair by one pair of hair objects; with a null callback,
        // nothing is run once the pairs run out.
        girl.ChangeHair(null);
        GameObject particle = (GameObject)Instantiate(Resources.Load("18stepfinish"));
        particle.transform.position = tool.drag.dragTarget.position;
    }

    void OnCombSuccess(RubTool tool, Collider2D col)
    {
        showToolParticles(tool.drag.dragTarget.position);
        // The tool is finished only after its return tween ends, and the collider is disabled so
        // further rubs don't register.
        tool.drag.OnTweenOverAction += (drag) =>
        {
            tool.finishTool();
        };
        tool.drag.BackPosition();

        col.enabled = false;
    }

    void OnColorHair(UGUIDrag drag, PointerEventData data)
    {
        // The trigger point is converted to screen space with the main camera before painting;
        // OnHairColorSuccess is passed so the NPC can report when coverage is reached.
        girl.ColorHair(true, Camera.main.WorldToScreenPoint(drag.triggerPos.position), OnHairColorSuccess);
    }

    void OnColorHairEnd()
    {
        // Passing false ends the current stroke on both painters and the checker; the position
        // argument is ignored.
        girl.ColorHair(false, default(Vector3));
    }

    void OnHairColorSuccess()
    {
        // Both painting hooks are removed first, so later drags or releases neither paint nor end
        // strokes after success.
        hairColorTool.drag.OnDragAction -= OnColorHair;
        hairColorTool.onToolEnd.RemoveListener(OnColorHairEnd);
        hairColorTool.finishTool();
        hairColorTool.drag.BackPosition();
    }

    #region lipgloss
    void OnLipGlossEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        Indicators.Instance.removeIndicators();
        tool.drag.enabled = false;
        // Moves 0.5 below the mouth zone centre in 0.2 s, then swings 0.5 right as a 4-loop yoyo
        // (right, back, right, back, 2 s), ending where the swing started.
        var Seq = DOTween.Sequence();
        Seq.Append(tool.transform.DOMove(col.bounds.center + Vector3.down * 0.5f, 0.2f).SetEase(Ease.Linear));
        Seq.Append(tool.transform.DOMove(col.bounds.center + Vector3.down * 0.5f + Vector3.right * 0.5f, 0.5f).SetEase(Ease.Linear).SetLoops(4, LoopType.Yoyo));
        Seq.OnComplete(() =>
        {
            // ShowLipGlossBar is attached only now so it fires on this return tween; it detaches
            // itself, so later returns don't reopen the bar.
            tool.drag.OnTweenOverAction += ShowLipGlossBar;
            tool.drag.BackPosition();
        }).Play();
    }

    void ShowLipGlossBar(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= ShowLipGlossBar;
        toolsPlate.HideTools(0);

        ShowLipShadowBar();
    }

    void ShowLipShadowBar()
    {
        string path = "SecondTool/LipGlossTools";
        // Swatches are indexed in child order, so swatch i selects mouth_i; each is locked through
        // the Tools shop type.
        var secondTool = secondTools.loadSecondTools(path);
        ToolsImageLoader loader = secondTool.GetComponent<ToolsImageLoader>();
        loader.OnSelectItem += OnSelectLipGlossPaster;
        var items = secondTool.GetComponentsInChildren<CollisionClickTool>();
        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            item.toolIndex = i;
            item.OnPastered += ChangeLipGloss;
            item.lockTool(MiniShopController.ShopType.Tools);
        }

        m_SoundTrigger = 0;
        secondTools.popTools();
    }

    void ChangeLipGloss(CollisionClickTool tool)
    {
        // The loader is looked up again here because the bar is created at runtime under
        // secondTools.
        ToolsImageLoader loader = secondTools.GetComponentInChildren<ToolsImageLoader>();
        if (loader != null)
        {
            loader.showSelectBtn();
        }

        girl.ChangeMouth(tool.toolIndex);

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1);

        // With the counter starting at 0, praise plays on pastes 1, 4, 7 and so on, while shiny
        // plays on every paste.
        if (m_SoundTrigger % 3 == 0)
        {
            string[] clips = new string[]
            {
                "UI/amazing",
                "UI/perfect",
                "UI/great",
                "UI/Nice"
            };
            string clip = clips[Random.Range(0, clips.Length)];
            AudioManager.Instance.PlaySoundEffect(clip, 1);
        }
        m_SoundTrigger++;
    }

    /// <summary>
    /// Selection closes the bar: the main plate returns, and the lip gloss tool is finished one
    /// second later through delayFinish.
    /// </summary>
    void OnSelectLipGlossPaster()
    {
        toolsPlate.PopTools(0.5f);
        secondTools.hideTools(0, true);

        StartCoroutine(delayFinish(lipglossTool, 1));
    }
    #endregion

    #region blusher
    void OnBlusherSuccess(CollisionEnterTool tool, Collider2D col)
    {
        Indicators.Instance.removeIndicators();
        tool.drag.enabled = false;
        var Seq = DOTween.Sequence();
        // Same swing as lip gloss but offset 0.5 right: it reaches centre +(0.5, -0.5), then yoyos
        // four times toward +(0.5, -0.2) and back.
        Seq.Append(tool.transform.DOMove(col.bounds.center + Vector3.down * 0.5f + Vector3.right * 0.5f, 0.2f).SetEase(Ease.Linear));
        Seq.Append(tool.transform.DOMove(col.bounds.center + Vector3.down * 0.2f + Vector3.right * 0.5f, 0.5f).SetEase(Ease.Linear).SetLoops(4, LoopType.Yoyo));
        Seq.OnComplete(() =>
        {
            // One-shot like ShowLipGlossBar: ShowBlusherSecondBar removes itself on its first
            // call.
            tool.drag.OnTweenOverAction += ShowBlusherSecondBar;
            tool.drag.BackPosition();
        }).Play();
    }

    void ShowBlusherSecondBar(UGUIDrag drag)
    {
        drag.OnTweenOverAction -= ShowBlusherSecondBar;
        toolsPlate.HideTools(0);

        ShowBlusherBar();
    }

    void ShowBlusherBar()
    {
        string path = "SecondTool/BlusherTools";
        // Swatch i maps to blusher_face_i through ChangeBlusher, and the shared sound counter
        // restarts for this bar.
        var secondTool = secondTools.loadSecondTools(path);
        ToolsImageLoader loader = secondTool.GetComponent<ToolsImageLoader>();
        loader.OnSelectItem += OnSelectBlusherPaster;
        var items = secondTool.GetComponentsInChildren<CollisionClickTool>();
        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            item.toolIndex = i;
            item.OnPastered += ChangeBlusher;
            item.lockTool(MiniShopController.ShopType.Tools);
        }

        m_SoundTrigger = 0;
        secondTools.popTools();
    }

    void ChangeBlusher(CollisionClickTool tool)
    {
        ToolsImageLoader loader = secondTools.GetComponentInChildren<ToolsImageLoader>();
        if (loader != null)
        {
            loader.showSelectBtn();
        }

        girl.ChangeBlusher(tool.toolIndex);

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1);

        // Same every-third-paste praise as ChangeLipGloss, drawn from a three-clip list.
        if (m_SoundTrigger % 3 == 0)
        {
            string[] clips = new string[]
            {
                "UI/amazing",
                "UI/perfect",
                "UI/stunning",
            };
            string clip = clips[Random.Range(0, clips.Length)];
            AudioManager.Instance.PlaySoundEffect(clip, 1);
        }
        m_SoundTrigger++;
    }

    void OnSelectBlusherPaster()
    {
        toolsPlate.PopTools(0.5f);
        secondTools.hideTools(0, true);

        // The blusher tool is finished one second after its bar closes, matching the lip gloss
        // timing.
        StartCoroutine(delayFinish(blusherTool, 1));
    }
    #endregion

    #region eyelash
    void OnEyeLashEnter(CollisionEnterTool tool, Collider2D col)
    {
        Indicators.Instance.removeIndicators();
        tool.drag.enabled = false;
        // The view opens from where the tool touched the zone, and the tool is sent back at once
        // rather than after the view closes.
        ShowEyeLashView(tool.transform.position);
        tool.drag.BackPosition();
    }

    void ShowEyeLashView(Vector3 startPos)
    {
        string path = "PopView/EyeLashView";
        GameObject popView = (GameObject)Instantiate(Resources.Load(path));
        popView.transform.SetParent(uiCanvas, false);

        EyeLashView view = popView.transform.GetComponent<EyeLashView>();
        // The eyelash bar is opened by EyeLashFinished, not by closing the view; OnCloseEnd only
        // destroys the view and blocks the plate.
        view.EyeLashFinished += OnPermEyeLashSuccess;

        view.OnClose += () =>
        {

        };

        view.OnCloseEnd += () =>
        {
            Destroy(popView);
            toolsPlate.SetBlock(true);
        };

        view.show(startPos);
    }

    void OnPermEyeLashSuccess()
    {
        // The preview lash is shown before the bar opens, so later ChangeEyeLash calls take their
        // direct-load branch.
        girl.ShowPreEyeLash();
        AudioManager.Instance.PlaySoundEffect("Lv3/fantastic", 1);

        toolsPlate.HideTools(0);

        string path = "SecondTool/EyeLashTools";
        var secondTool = secondTools.loadSecondTools(path);
        ToolsImageLoader loader = secondTool.GetComponent<ToolsImageLoader>();
        loader.OnSelectItem += OnSelectEyeLashPaster;

        var items = secondTool.GetComponentsInChildren<CollisionClickTool>();
        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            item.toolIndex = i;
            item.OnPastered += ChangeEyeLash;
            item.lockTool(MiniShopController.ShopType.Tools);
        }

        m_SoundTrigger = 0;
        secondTools.popTools();
    }

    void ChangeEyeLash(CollisionClickTool tool)
    {
        ToolsImageLoader loader = secondTools.GetComponentInChildren<ToolsImageLoader>();
        if (loader != null)
        {
            loader.showSelectBtn();
        }

        girl.ChangeEyeLash(tool.toolIndex);

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1);

        if (m_SoundTrigger % 3 == 0)
        {
            string[] clips = new string[]
            {
                "UI/Nice",
                "UI/perfect",
                "UI/stunning"
            };
            string clip = clips[Random.Range(0, clips.Length)];
            AudioManager.Instance.PlaySoundEffect(clip, 1);
        }
        m_SoundTrigger++;
    }

    void OnSelectEyeLashPaster()
    {
        toolsPlate.PopTools(0.5f);
        secondTools.hideTools(0, true);

        // Every Collider2D under the blusher tool is turned back on before the eyelash tool
        // finishes.
        var cols = blusherTool.GetComponentsInChildren<Collider2D>();
        foreach (var col in cols)
        {
            col.enabled = true;
        }
        StartCoroutine(delayFinish(eyelashTool, 1));
    }
    #endregion
    #endregion
}
