/*
 * Stores a level's id and lock state and keeps the Image on this object showing the matching
 * sprite. Locked stays true until showLocked is called.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour {

    public int levelId;

    public Sprite lockSprite;
    public Sprite unlockSprite;

    private bool m_locked = true;
    public bool Locked
    {
        get
        {
            return m_locked;
        }
    }

	void Start () {
		
	}

    public void showLocked(bool islock)
    {
        m_locked = islock;
        GetComponent<UnityEngine.UI.Image>().sprite = m_locked ? lockSprite : unlockSprite;
    }
}
