/*
 * A collision tool that reports each zone entry through OnEnterZone, passing itself and the
 * entered collider, and then removes its indicators.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class Pin : CollisionEnterTool
{

    public int toolIndex;

    public event Action<Pin, Collider2D> OnEnterZone;

    public override void updateContainer()
    {
        if (collidersContainer != null)
        {
            // Rebuilds the colliders array from the enabled Collider2D components on
            // collidersContainer and its children; without a container, it becomes an empty array.
            Collider2D[] tempCols = collidersContainer.GetComponentsInChildren<Collider2D>();
            List<Collider2D> list = new List<Collider2D>();
            foreach (var c in tempCols)
            {
                if (c != null && c.enabled)
                {
                    list.Add(c);
                }
            }
            colliders = list.ToArray();
        }
        else
        {
            colliders = new Collider2D[0];
        }
    }

    protected override void enterZone(Collider2D col)
    {
        if (OnEnterZone != null)
        {
            OnEnterZone(this, col);
        }
        removeIndicators();
    }
}
