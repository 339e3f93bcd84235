/*
 * Wires a SpriteDrag on the same object into the collision-trigger tool. Its drag callbacks go to
 * empty virtual methods that subclasses can override. Its hover messages are routed to the base
 * class's doOnToolHover and doOnToolHoverOut, so hover filtering is shared.
 */
using UnityEngine;

public class CollisionSpriteTool : CollisionTriggerTool
{

    protected SpriteDrag m_spriteDrag;
    
    protected override void Start()
    {
        base.Start();
        // Without a SpriteDrag component nothing is hooked up, and the callbacks below never run.
        m_spriteDrag = GetComponent<SpriteDrag>();

        if (m_spriteDrag)
        {
            m_spriteDrag.DragValidCheckEvent += SpriteDragValidCheck;

            m_spriteDrag.OnBeginDragAction += OnSpriteDragToolBegin;
            m_spriteDrag.OnEndDragAction += OnSpriteDragToolEnd;
            m_spriteDrag.OnDragAction += OnSpriteDragTool;
            m_spriteDrag.OnTweenBackAction += OnSpriteDragToolTweenOver;

            // Handlers are given by method name, so renaming doOnToolHover or doOnToolHoverOut in
            // the base breaks this link without a compile error.
            m_spriteDrag.sendHoverEvent = true;
            m_spriteDrag.onHoverMethodName = "doOnToolHover";
            m_spriteDrag.onHoverOutMethodName = "doOnToolHoverOut";
        }
    }

    /// <summary>
    /// Accepts every drag.
    /// </summary>
    protected bool SpriteDragValidCheck()
    {
        return true;
    }

    protected virtual void OnSpriteDragToolBegin(SpriteDrag drag)
    {
        
    }

    protected virtual void OnSpriteDragToolEnd(SpriteDrag drag)
    {

    }

    protected virtual void OnSpriteDragTool(SpriteDrag drag)
    {

    }

    protected virtual void OnSpriteDragToolTweenOver(SpriteDrag drag)
    {

    }
}
