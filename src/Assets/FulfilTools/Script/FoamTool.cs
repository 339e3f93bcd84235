/*
 * Keeps foam on a grid of checkpoints taken from checkData. AddFoam spawns an animated foam at
 * each free checkpoint near a world point, and RemoveFoam removes those within a radius. Occupancy
 * is tracked in foamsDictionary keyed by the checkpoint's "x-y" text. onAddComplete fires once
 * when coverage reaches addFoamCompleteRate, and onRemoveComplete fires when the count falls to
 * zero. Start must run before adding or removing, since it creates the dictionary and reads the
 * checkpoints.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class FoamTool : BaseTool
{
    [Space()]
    [Header("Foam Tool Setting")]
    public ScribbleCheckData checkData;
    public Transform foamPrefab;
    public Transform foamAddContainer;
    /// <summary>
    /// Fraction of checkpoints that must hold foam before onAddComplete fires.
    /// </summary>
    public float addFoamCompleteRate = 0.95f;
    /// <summary>
    /// Stays 0 in this class, so remove-complete means every foam is gone.
    /// </summary>
    private int removeFoamCompleteNum = 0;
    public int foamCount { get { return foamsDictionary.Count; } }

    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;

    /// <summary>
    /// Checkpoint positions in foamAddContainer's local space.
    /// </summary>
    private List<Vector2> foamZonePoints;
    /// <summary>
    /// Checkpoints that share the same x and y produce the same key, so they hold a single foam
    /// between them.
    /// </summary>
    private Dictionary<string, Transform> foamsDictionary;
    /// <summary>
    /// Keeps onAddComplete from firing again until ClearFoamData resets the flag.
    /// </summary>
    private bool m_isAddComplete = false;
    /// <summary>
    /// Id of the rub sound now playing; while it is set, no new rub sound starts.
    /// </summary>
    private string m_soundId;

    public event System.Action onAddComplete;
    public event System.Action onRemoveComplete;

    protected override void Start()
    {
        base.Start();
        foamZonePoints = checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
    }

    /// <summary>
    /// Releases the shared current tool only if it is a FoamTool, resetting its animation and
    /// restoring its default sprite when a used sprite is configured.
    /// </summary>
    public static void DisableCurrentFoamTool()
    {
        if (currentTool != null && currentTool is FoamTool)
        {
            BaseTool.currentTool.ResetAnim();
            FoamTool other = (FoamTool)currentTool;
            currentTool = null;
            if (other.tool_used_sprite != null)
            {
                other.tool_default_Image.sprite = other.m_tool_default_sprite;
            }
        }
    }
    /// <summary>
    /// Does not call the base ResetStatus; it stops drag sounds, restores the sprite and shrinks
    /// every foam itself.
    /// </summary>
    public override void ResetStatus()
    {
        ResetAnim();
        if(!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        if (dragingToolSound && !string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
        }
        if (tool_default_Image)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
        }
        // Every child of the container is removed, including any not tracked in the dictionary.
        for (int i = 0; i < foamAddContainer.childCount; i++)
        {
            RemoveFoarmAnim(foamAddContainer.GetChild(i));
        }
        if(currentTool!=null && currentTool is FoamTool)
        {
           currentTool= null;
        }
        ClearFoamData();
    }

    public virtual void InitStatus()
    {

    }

    /// <summary>
    /// Each call fills all free checkpoints near the point, unless the completion threshold is
    /// reached partway through.
    /// </summary>
    public void AddFoam(Vector3 worldPos)
    {
        // Distances are measured in the container's local space, the same space as the
        // checkpoints.
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 foamZonePoint = foamZonePoints[i];
            string pointKey = foamZonePoint.x + "-" + foamZonePoint.y;
            if (!foamsDictionary.ContainsKey(pointKey))
            {
                // Example: with gridSize.x of 50, only checkpoints closer than 0.5 local units
                // receive foam.
                if (Vector2.Distance(localPos, foamZonePoint) < checkData.gridSize.x * 0.01f)
                {
                    Transform foam = Instantiate(foamPrefab);
                    foam.parent = foamAddContainer;
                    foam.localScale = Vector3.zero;
                    // Parenting happens first so the position is local; z is -childCount*0.01,
                    // giving the third child -0.03, so each newer foam has a lower z.
                    foam.localPosition = new Vector3(foamZonePoint.x + Random.Range(-randomOffset, randomOffset), foamZonePoint.y + Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);
                    // Grows uniformly from zero to the prefab's x scale plus or minus randomScale
                    // over 0.3s.
                    foam.DOScale(foamPrefab.localScale.x + Random.Range(-randomScale, randomScale), 0.3f);
                    foamsDictionary[pointKey] = foam;
                    PlayRubSound(addFoamSound, addFoamSoundPath);

                    // Example: 95 foams on 100 checkpoints gives 0.95, which meets the default
                    // rate.
                    float foamRate = (float)foamsDictionary.Count / (float)checkData.checkPoints.Count;
                    if (!m_isAddComplete && foamRate >= addFoamCompleteRate)
                    {
                        m_isAddComplete = true;
                        if (onAddComplete != null)
                        {
                            onAddComplete();
                        }
                        // Returning here leaves any remaining nearby checkpoints empty for this
                        // call.
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The radius test is inclusive, while AddFoam uses a strict comparison.
    /// </summary>
    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);
        int foamCountBefore = foamsDictionary.Count;
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 foamZonePoint = foamZonePoints[i];
            string pointKey = foamZonePoint.x + "-" + foamZonePoint.y;
            if (foamsDictionary.ContainsKey(pointKey))
            {
                if (Vector2.Distance(localPos, foamZonePoint) <= radius)
                {
                    RemoveFoarmAnim(foamsDictionary[pointKey]);
                    foamsDictionary.Remove(pointKey);
                }
            }
        }
        // Comparing with the count before the removal makes onRemoveComplete fire only on the call
        // that empties the grid, not on later calls that find it already empty.
        if (foamsDictionary.Count <= removeFoamCompleteNum && foamCountBefore > removeFoamCompleteNum)
        {
            if (onRemoveComplete != null)
            {
                onRemoveComplete();
            }
            // Also resets the add-complete flag, so the next refill can raise onAddComplete again.
            ClearFoamData();
        }
    }

    /// <summary>
    /// Shrinks the foam to zero over 0.25s, then destroys its object.
    /// </summary>
    private void RemoveFoarmAnim(Transform foam)
    {
        PlayRubSound(removeFoamSound, removeFoamSoundPath);
        foam.DOScale(0f, 0.25f).OnComplete(() => { Destroy(foam.gameObject); });
    }

    public void ClearFoamData()
    {
        foamsDictionary.Clear();
        m_isAddComplete = false;
    }

    /// <summary>
    /// A clip takes precedence over a path, and nothing plays while an earlier rub sound is still
    /// tracked, so rapid calls don't stack sounds.
    /// </summary>
    private void PlayRubSound(AudioClip soundClip,string soundPath)
    {
        if (string.IsNullOrEmpty(m_soundId))
		{
			if(soundClip)
			{
				 m_soundId = AudioManager.Instance.PlayMusic(soundClip);
				 StartCoroutine(ClearRubSound(soundClip.length));
			}else if(!string.IsNullOrEmpty(soundPath))
			{
				m_soundId = AudioManager.Instance.PlayMusic(soundPath);
				StartCoroutine(ClearRubSound(AudioManager.Instance.GetMusicByGUID(m_soundId).clip.length));
			}
		}
    }

    /// <summary>
    /// After one clip length, the sound is stopped and the id cleared, which lets the next rub
    /// sound play.
    /// </summary>
    IEnumerator ClearRubSound(float clipTime)
    {
        yield return new WaitForSeconds(clipTime);
        if (!string.IsNullOrEmpty(m_soundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_soundId);
            m_soundId = string.Empty;
        }
    }
}
