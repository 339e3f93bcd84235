/*
 * Places foam at fixed grid points while the tool is dragged, and removes it again either by
 * radius or all at once. Each drag event turns the mouse position into the container's local
 * space. Every grid point from checkData that lies close enough then gets one foam, tracked in a
 * dictionary keyed by the point's coordinates so that a point never holds two. Removal shrinks
 * each foam with a tween before destroying it, and isCleared reports whether the dictionary is
 * empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class FoamToolNoHand : BaseTool
{
	[Space]
	[Header("Foam Tool Setting")]
	public ScribbleCheckData checkData;
	public Transform foamPrefab;
	public Transform foamAddContainer;
	[Header("Sound Effect")]
	public AudioClip addFoamSound;
	public AudioClip removeFoamSound;
	public string addFoamSoundPath;
	public string removeFoamSoundPath;

	/// <summary>
	/// Grid points in foamAddContainer's local space, taken from checkData in Start; AddFoam and
	/// RemoveFoam both test against these.
	/// </summary>
	protected List<Vector2> foamZonePoints;
	/// <summary>
	/// Maps a point's "x-y" key to the foam placed there. Start creates it, so Start must run
	/// before any add or remove.
	/// </summary>
	protected Dictionary<string, Transform> foamsDictionary;

	// The offset the foam position
	[Header("Random Offset/Scale")]
	public float randomOffset = 0.25f;
	public float randomScale = 0.5f;

	protected override void Start()
	{
		base.Start();
		foamZonePoints = checkData.checkPoints;
		foamsDictionary = new Dictionary<string, Transform>();
	}

	protected override void OnClickTool()
	{	
		base.OnClickTool();
	}

	protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{	
		base.OnDragTool (drag, eventData);

		AddFoam(Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}

	public override void ResetStatus ()
	{
		base.ResetStatus ();
		ResetAnim ();
		removeAllFoams ();
	}

	public override void OnLevelDone ()
	{
		removeAllFoams ();
	}

	void removeAllFoams ()
	{
		// Children are only shrunk here and destroyed later, when their tween completes, so
		// childCount stays fixed during the loop. The dictionary is then cleared in one step.
		for (int i = 0; i < foamAddContainer.childCount; i++) {
			RemoveFoarmAnim (foamAddContainer.GetChild (i));
		}
		ClearFoamData ();
	}

	public virtual void AddFoam(Vector3 worldPos)
	{
		Vector2 viewPort = foamAddContainer.InverseTransformPoint(worldPos);

		for (int i = 0; i < foamZonePoints.Count; i++) {
			var pPos = foamZonePoints [i];
			string dictKey = pPos.x + "-" + pPos.y;

			// With gridSize.x of 50, a point gets foam when the pointer lands within 0.5 local
			// units of it. A point already in the dictionary is skipped, so repeated drags never
			// stack foam.
			if (!foamsDictionary.ContainsKey (dictKey) && Vector2.Distance (viewPort, pPos) < checkData.gridSize.x * 0.01f) {
				var fs = Instantiate (foamPrefab);
				fs.parent = foamAddContainer;
				// The z of childCount * -0.01 already counts the new foam, so the third foam gets
				// -0.03 and each later one sits a step further along negative z.
				fs.localPosition = new Vector3(pPos.x + Random.Range(-randomOffset, randomOffset),
					pPos.y + Random.Range(-randomOffset, randomOffset), foamAddContainer.childCount * -0.01f);
				foamsDictionary [dictKey] = fs;

				// A sound plays for each foam placed, so one drag event that covers several points
				// plays it several times.
				if (addFoamSound) {
					AudioManager.Instance.PlaySoundEffect (addFoamSound, 1f, 0f);
				} else if (!string.IsNullOrEmpty(addFoamSoundPath)) {
					AudioManager.Instance.PlaySoundEffect (addFoamSoundPath, 1f, 0f);
				}
			}
		}
	}

	public void RemoveFoam(Vector3 worldPos, float radius)
	{
		Vector2 viewPort = foamAddContainer.InverseTransformPoint(worldPos);
		for (int i = 0; i < foamZonePoints.Count; i++) {
			var pPos = foamZonePoints [i];
			string dictKey = pPos.x + "-" + pPos.y;

			if (foamsDictionary.ContainsKey (dictKey) && Vector2.Distance (viewPort, pPos) < radius) {
				RemoveFoarmAnim (foamsDictionary [dictKey]);
				foamsDictionary.Remove (dictKey);
			}
		}
	}

	void RemoveFoarmAnim(Transform foam)
	{
		if (removeFoamSound) {
			AudioManager.Instance.PlaySoundEffect (removeFoamSound, 1f, 0f);
		} else if (!string.IsNullOrEmpty(removeFoamSoundPath)) {
			AudioManager.Instance.PlaySoundEffect (removeFoamSoundPath, 1f, 0f);
		}
		foam.DOScale (0f, 0.25f).OnComplete (() => {
			Destroy(foam.gameObject);
		});
	}

	public void ClearFoamData()
	{
		foamsDictionary.Clear ();
	}

	public bool isCleared()
	{
		return foamsDictionary.Count == 0 ? true : false;
	}
}
