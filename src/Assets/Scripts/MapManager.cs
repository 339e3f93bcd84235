/*
 * Starts the base page manager's preload when the map page starts.
 */
using UnityEngine;

public class MapManager : BasePageManager
{
	// Use this for initialization
	protected virtual void Start ()
    {
        StartPreLoad();
	}

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }
}
