/*
 * Scene-wide container for ToolTips markers. Awake publishes the instance and OnDestroy clears it.
 * Each tip is instantiated as a child of this transform, which is how the remove methods find
 * them.
 */
using UnityEngine;

public class Indicators : MonoBehaviour
{
	public static Indicators Instance;

	public ToolTips tipsPrefab;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void showIndicator(Vector3 pos, string name, ToolTips.Direction dire = ToolTips.Direction.FACE_DEFAULT, ToolTips prefab = null)
	{
		// The prefab argument takes priority over tipsPrefab; if neither is set, nothing is shown.
		ToolTips prefabTips = null;
		if (null != prefab) {
			prefabTips = prefab;
		} else if (null != tipsPrefab) {
			prefabTips = tipsPrefab;
		}
		if (null == prefabTips) {
			return;
		}
		ToolTips tip = Instantiate<ToolTips> (prefabTips);
		tip.transform.SetParent (transform, false);
		// FACE_DEFAULT selects the showIndicator overload that takes no direction.
		if (dire == ToolTips.Direction.FACE_DEFAULT) {
			tip.showIndicator (pos, name);
		} else {
			tip.showIndicator (pos, dire, name);
		}
	}

	public void removeIndicators()
	{
		// Destroy is deferred to the end of the frame, so childCount does not shrink during the
		// loop and every child is visited.
		for (int i = 0; i < transform.childCount; i++) {
			GameObject childObj = transform.GetChild (i).gameObject;
			Destroy (childObj);
		}
	}

	public void removeIndicator(string indicatorName)
	{
		for (int i = 0; i < transform.childCount; i++) {
			GameObject childObj = transform.GetChild (i).gameObject;
			// Only the first child whose GameObject name matches is removed.
			if (childObj.name.Equals (indicatorName)) {
				Destroy (childObj);
				break;
			}
		}
	}
}
