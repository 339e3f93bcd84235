/*
 * Show spawns the BlockLayer prefab, whose Awake records it as the instance. Remove destroys that
 * recorded instance now, or after the given delay through Invoke.
 */
using UnityEngine;

/**
* BlockLayer实现平滑加载
*/
public class BlockLayer : MonoBehaviour
{
	private static BlockLayer m_instance;

	void Awake()
	{
		m_instance = this;
	}

	public static void Show()
	{
		Instantiate<BlockLayer>(Resources.Load<BlockLayer>("BlockLayer"));
	}

	public static void Remove(float delay = 0f)
	{
		if(m_instance)
		{
			if (delay > 0)
			{
				m_instance.Invoke("Dispose", delay);
			}
			else
			{
				m_instance.Dispose();
			}
		}
	}

	public void Dispose()
	{
		UnityEngine.Object.Destroy(m_instance.gameObject);
		m_instance = null;
	}
}
