/*
 * Base for level pages: Start kicks off BasePageManager's preload, and PreLoadComplete just defers
 * to the base.
 */
using UnityEngine;

public class LevelManager : BasePageManager
{	
	public UIController uiController;

	protected virtual void Start()
	{
		StartPreLoad ();
	}

	protected override void PreLoadComplete ()
	{
		base.PreLoadComplete ();
	}
}
