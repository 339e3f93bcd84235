/*
 * Lays foam onto a grid of check points as a SpriteDrag tool is rubbed over them, then tracks its
 * removal by another tool. Init loads the points from a ScribbleCheckData and resets the record of
 * placed foam, which is keyed by each point's coordinates. Drag steps call AddFoam until the
 * covered fraction reaches addFoamCompleteRate; the tool is then locked, restored and sent back,
 * and onComplete fires from the tween-back callback. RemoveFoam, called from outside, shrinks and
 * deletes foam near a point, and IsCleanOver reports when none is left.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class SpriteFoamTool : MonoBehaviour
{
	//检测的点的信息
	public ScribbleCheckData checkData;


	//工具使用的时候图
	public Sprite used;

	//泡沫预制
	public Transform foamPrefab;

	//添加泡沫的区域
	public Transform foamAddContainer;

	//已经添加的泡沫
	private List<Vector2> foamZonePoints;
	private Dictionary<string, Transform> foamsDictionary;

	//随机泡沫位置误差
	public float randomOffset = 0.25f;

	//泡沫大小误差
	public float randomScale = 0.5f;

	//泡沫要添加的完成度，在addFoamCompleteRate的基础上，再把所有泡沫添加去除
	//如果把addFoamCompleteRate设置为1，在执行该过程的时候先把所有泡沫都添加上，然后再执行去除泡沫
	[Range(0, 1)]
	public float addFoamCompleteRate = 0.9f;

	//清洗是否完成
	private bool m_isOver;

	//清洗完成后调用
	public Action onComplete;
	public Action<float> onProgress;

	public GameObject tip;
	public GameObject draggingTip;

	//检测泡沫信息
	private ScribbleCheckData m_checkData;

	[Header("Sound Effect")]
	public string addFoamSoundPath;
	public string removeFoamSoundPath;
	public string startDragSoundPath;
	public string dragingToolSoundPath;

	public string startDragSoundTipPath;

	void Start()
	{
		m_Drager = GetComponent<SpriteDrag>();

		m_Drager.OnBeginDragAction += OnBeginDragAction;
		m_Drager.OnDragAction += OnDragAction;
		m_Drager.OnEndDragAction += OnEndDragAction;
		m_Drager.OnTweenBackAction += OnTweenBackAction;

		if (m_Drager.dragTarget)
		{
			m_render = m_Drager.dragTarget.GetComponent<SpriteRenderer>();
		}
		else
		{
			m_render = transform.GetComponent<SpriteRenderer>();
		}

		m_default = m_render.sprite;


		// If checkData is not set here, Init must be called before the first drag, because AddFoam
		// and RemoveFoam read the collections it sets.
		if (checkData)
		{
			Init(checkData);
		}
	}

	private void OnTweenBackAction(SpriteDrag obj)
	{

		// Completion is reported only after the tool has returned, not at the moment the last foam
		// is added.
		if (m_isOver && onComplete != null)
		{
			onComplete();
		}

		m_render.sprite = m_default;
	}

	private SpriteDrag m_Drager;

	private Sprite m_default;
	private SpriteRenderer m_render;

	public void Init(ScribbleCheckData data)
	{
		m_checkData = data;
		//读取泡沫信息
		foamZonePoints = m_checkData.checkPoints;
		foamsDictionary = new Dictionary<string, Transform>();
		m_isOver = false;
		m_Drager.canDrag = true;
	}

	void OnBeginDragAction(SpriteDrag obj)
	{
		if (!string.IsNullOrEmpty(startDragSoundPath))
		{
			AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
		}
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
		}
		if (!string.IsNullOrEmpty(startDragSoundTipPath))
		{
			AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
		}
		if (used)
		{
			m_render.sprite = used;
		}

		if (tip) tip.SetActive(false);

		if (draggingTip)
			draggingTip.SetActive(true);
	}

	void OnDragAction(SpriteDrag obj)
	{
		if (!m_isOver)
		{
			Transform triggerTrans = obj.triggerPos ? obj.triggerPos : obj.dragTarget;

			AddFoam(triggerTrans.position);
		}
	}

	void OnEndDragAction(SpriteDrag obj)
	{
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
		}
		m_render.sprite = m_default;

		if (draggingTip)
			draggingTip.SetActive(false);
	}

	//添加泡沫
	void AddFoam(Vector3 worldPos)
	{
		if (foamAddContainer == null) return;

		Vector3 localPos = foamAddContainer.InverseTransformPoint(worldPos);
		localPos = new Vector2(localPos.x, localPos.y);

		//检测添加泡沫区域泡沫是否已经添加完成
		if (!m_isOver)
		{
			//该过程添加泡沫
			for (int i = 0; i < foamZonePoints.Count; i++)
			{
				// A point gets foam when the tool is within gridSize.x * 0.01 local units of it,
				// e.g. 0.5 for a gridSize.x of 50; one drag step can cover several points.
				Vector2 checkPointPos = foamZonePoints[i];
				// Points with equal coordinates share a key, so each distinct position holds at
				// most one foam.
				string key = checkPointPos.x + "-" + checkPointPos.y;
				//判断在检测点并且该检测点没有泡沫
				if (!foamsDictionary.ContainsKey(key) && Vector2.Distance(localPos, checkPointPos) < m_checkData.gridSize.x * 0.01f)
				{
					//添加泡沫
					Transform trans = Instantiate(foamPrefab);
					trans.parent = foamAddContainer;
					trans.localScale = Vector3.zero;
					// Offsets x and y by up to randomOffset; z is minus the child count times
					// 0.01, so the fifth child sits at -0.05.
					trans.localPosition = new Vector3(checkPointPos.x + UnityEngine.Random.Range(-randomOffset, randomOffset),
													  checkPointPos.y + UnityEngine.Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);
					// Grows from zero to a uniform scale of the prefab's x scale plus or minus
					// randomScale over 0.3 seconds.
					trans.DOScale(foamPrefab.localScale.x + UnityEngine.Random.Range(-randomScale, randomScale), 0.3f);
					foamsDictionary[key] = trans;
					if (!string.IsNullOrEmpty(addFoamSoundPath))
					{
						AudioManager.Instance.PlaySoundEffect(addFoamSoundPath);
					}

					// With 10 points and a rate of 0.9, the ninth foam gives 0.9 and ends the
					// adding phase.
					float foamAddProgress = foamsDictionary.Count * 1.0f / m_checkData.checkPoints.Count;
					if (foamAddProgress >= addFoamCompleteRate)
					{
						if (!string.IsNullOrEmpty(dragingToolSoundPath))
						{
							AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
						}
						m_Drager.canDrag = false;

						m_Drager.transform.localScale = Vector3.one;
						m_isOver = true;

						m_render.sprite = m_default;
						if (draggingTip)
							draggingTip.SetActive(false);

						m_Drager.BackPosition();

						// Returns before the progress report, so the final add does not call
						// onProgress.
						return;
					}

				}
			}
		}

		if (onProgress != null)
		{
			// Shifted up by the share left for cleaning: 5 of 10 points at a rate of 0.9 reports
			// 0.5 + 0.1 = 0.6.
			onProgress((foamsDictionary.Count * 1.0f / m_checkData.checkPoints.Count + (1 - addFoamCompleteRate)));
		}
	}

	//去除泡沫
	public void RemoveFoam(Vector3 worldPos, float radius)
	{
		Vector3 localPos = foamAddContainer.InverseTransformPoint(worldPos);
		localPos = new Vector2(localPos.x, localPos.y);

		for (int i = 0; i < foamZonePoints.Count; i++)
		{
			Vector2 checkPointPos = foamZonePoints[i];
			string key = checkPointPos.x + "-" + checkPointPos.y;
			//判断在检测点并且该检测点有泡沫
			if (foamsDictionary.ContainsKey(key) && Vector2.Distance(localPos, checkPointPos) < radius)
			{
				RemoveFoarmAnim(foamsDictionary[key]);
				foamsDictionary.Remove(key);
			}
		}

		if (onProgress != null)
		{
			// Reports the cleaned share; for example, 3 foams left of 10 points gives 0.7.
			onProgress(1 - foamsDictionary.Count * 1.0f / foamZonePoints.Count);
		}
	}

	//去除泡沫动画
	private void RemoveFoarmAnim(Transform foam)
	{
		if (!string.IsNullOrEmpty(removeFoamSoundPath))
		{
			AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
		}

		foam.DOScale(0, 0.25f).OnComplete(() => { Destroy(foam.gameObject); });
	}

	public bool IsCleanOver()
	{
		// Also true when no foam has been added yet.
		return foamsDictionary.Count == 0;
	}
}
