/*
 * Lazily created singleton that only holds event-name constants. EVENT_UNLOCK_LEVEL is the same
 * string that GameData listens on.
 */
using UnityEngine;

public class GameManager 
{
	private static GameManager m_Instance;
	public static GameManager Instance
	{
		get
		{
			if( null == m_Instance ) m_Instance = new GameManager();
			return m_Instance;
		}
	}

	public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
	public const string EVENT_UNLOCK_LEVEL = "event_unlock_levels";
	public const string EVENT_POPUP = "event_popup";
    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";
}
