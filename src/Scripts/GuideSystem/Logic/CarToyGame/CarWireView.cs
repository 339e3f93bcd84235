/*
 * Runs a popup wire-connecting puzzle: each draggable line stretches and rotates from its anchor
 * to follow the pointer. When a line enters its hole it is finished and hidden, and the matching
 * connected-wire image fades in. The connected images are made transparent on each show, and the
 * drag and close handlers are attached only after the show animation ends. After six connections
 * the view waits three seconds, then hides and runs OnSuccess on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CarWireView : PopView
{
    public System.Action OnSuccess;

    [SerializeField]
    private CollisionEnterTool[] lines_use;
    [SerializeField]
    private Image[] lines_connected;
    [SerializeField]
    private GameObject btnclose;

    private int m_count;

    protected override void Start()
    {
        base.Start();
        m_count = 0;
        OnShow += () => { 
            for (int i = 0; i < lines_connected.Length; i++)
            {
                lines_connected[i].color = new Color(1, 1, 1, 0);
            }
        };
        OnShowEnd += () => {
            for (int i = 0; i < lines_use.Length; i++)
            {
                lines_use[i].OnDragStart += OnLineDragStart;
                lines_use[i].OnDragEnd += OnLineDragEnd;
                lines_use[i].OnEnterZone += OnWireHoverHole;
                lines_use[i].drag.OnDragAction += OnLineDrag;
            }
            EventTriggerListener.Get(btnclose).OnDown += (go, eventdata) => {
                hide();
            };
        };
    }

    void OnLineDragStart(CollisionEnterTool tool)
    {
        if (tool.colliders.Length > 0)
        {
            // The first child of the first collider is shown as a target hint while dragging and
            // hidden again in OnLineDragEnd.
            tool.colliders[0].transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    void OnLineDrag(UGUIDrag drag, PointerEventData data)
    {

        CollisionEnterTool current = drag.transform.GetComponent<CollisionEnterTool>();
        Vector3 tmp = drag.dragTarget.localPosition - current.transform.localPosition;
        // The angle is taken from the absolute offsets, and its sign is picked by quadrant:
        // positive when x and y share a sign. For an offset of (3, 4) the line turns +53.13° and
        // its width becomes 5 + 20 = 25.
        Vector3 k = (tmp.y >= 0 && tmp.x >= 0) || (tmp.y < 0 && tmp.x < 0) ? Vector3.forward : Vector3.back;
        current.transform.localRotation = Quaternion.Euler(k * Mathf.Atan2(Mathf.Abs(tmp.y), Mathf.Abs(tmp.x)) * Mathf.Rad2Deg);
        current.tool_default_Image.rectTransform.sizeDelta = new Vector2(tmp.magnitude + 20, current.tool_default_Image.rectTransform.sizeDelta.y);
    }

    void OnLineDragEnd(CollisionEnterTool tool)
    {
        if (tool.colliders.Length > 0)
        {
            tool.colliders[0].transform.GetChild(0).gameObject.SetActive(false);
        }
        tool.tool_default_Image.SetNativeSize();
        tool.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
    void OnWireHoverHole(CollisionEnterTool tool, Collider2D col)
    {
        OnLineDragEnd(tool);

        GameObject particle = (GameObject)Instantiate(Resources.Load("18stepfinish"));
        particle.transform.position = tool.drag.dragTarget.position;

        tool.finishTool();
        tool.drag.BackImmediate();
        tool.gameObject.SetActive(false);

        // The connected image is chosen by the tool's index in lines_use. A tool not in that list
        // leaves i at lines_use.Length, and the method returns when that index is past the end of
        // lines_connected.
        int i = 0;
        for (; i < lines_use.Length; i++)
        {
            if (tool == lines_use[i])
            {
                break;
            }
        }
        if (!(i < lines_connected.Length))
        {
            return;
        }
        Image image = lines_connected[i];
        image.DOFade(1, 0.5f);

        m_count++;

        AudioManager.Instance.PlaySoundEffect("UI/Click");

        if (m_count == 6)
        {
            StartCoroutine(DoSuccess());
        }
    }
    IEnumerator DoSuccess()
    {
        // This adds the handlers that OnSuccess holds at this moment to the close event.
        OnCloseEnd += OnSuccess;
        yield return new WaitForSeconds(3);
        hide();
    }
}
