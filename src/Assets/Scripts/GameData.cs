/*
 * Lazily created singleton that keeps save data in PlayerPrefs: the audio switch, highest unlocked
 * level id, per-level completion flags, completion counter and max score. Construction registers
 * unlock listeners on Messenger and then loads everything. Each setter writes through to
 * PlayerPrefs and saves at once. Level ids are 1-based against a five-slot array.
 */
using UnityEngine;

public class GameData
{
	private static GameData m_instance = null;
	private const string FirstRunKey = "okddf45fg12xc1v5g2asd2df3bg1cxv3asd1asdc";
	private const string AudioSwitchKey = "r7c417ew5f26a1b6fgd458s2a1df5as6d5f454rv";
	private const string MaxAvailableKey = "dfkjksdfj454dgd14545dfg21d5f45dg1ds5gas5";
	private const string CompleteInfoKey = "df478g456df4g56d4sf8ghds5v14a5sd8f4ds845";
	private const string CompleteTimes = "df45f4gsdfg14tr125u5kiol4iol255a1cdc12xc";
	private const string MaxScoreKey = "dsjgkf15g4fdgh45fg4h5fgh45fs3df4g5dfg51b";  //分数.

	public int CurrentLevelId = 1;
	public int ToCompleteId = 0;

	private bool m_AudioOn = true;
	private int m_maxAvailableId = 1;
	/// <summary>
	/// Its length, 5, is MaxLevelNum. Index i holds level i+1, and any value above zero means
	/// complete.
	/// </summary>
	private int[] m_LevelsCompleteInfo = new int[5];
	private int m_levelCompleteTimes = 0;
	private bool m_FirstRunApp = false;
	private int m_maxScore = 0;		//最大分数.

	private GameData()
	{
		// Both unlock events run UnLockLevels, which opens every level and marks each one
		// complete.
		Messenger.AddListener("event_unlock_levels", UnLockLevels);
		Messenger.AddListener("event_unlock_full", UnLockLevels);
		loadDatas();
	}

	public bool AudioOn
	{
		get
		{
			return m_AudioOn;
		}
	}

	public int MaxAvailableId
	{
		get
		{
			return m_maxAvailableId;
		}
	}

	public int MaxLevelNum
	{
		get
		{
			return m_LevelsCompleteInfo.Length;
		}
	}

	public int LevelCompleteTimes
	{
		get
		{
			return m_levelCompleteTimes;
		}
	}

	public bool FirstRunApp
	{
		get 
		{
			return m_FirstRunApp;
		}
	}

	public int MaxScore		//最大分数.
	{
		get 
		{
			return m_maxScore;
		}
		set 
		{
			m_maxScore = value;
			PlayerPrefs.SetInt (MaxScoreKey, m_maxScore);
			PlayerPrefs.Save ();
		}
	}

	public static GameData Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = new GameData();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Raises MaxAvailableId to MaxLevelNum, then completes each level. Every completeLevel call
	/// also bumps the completion counter, so one unlock adds five.
	/// </summary>
	private void UnLockLevels()
	{
		setMaxAvailableId (MaxLevelNum);
		for (int i = 0; i < MaxLevelNum; i++) {
			completeLevel (i + 1, 1);
		}
	}

	public void loadDatas()
	{
		m_AudioOn=PlayerPrefs.GetInt(AudioSwitchKey, 1) == 1 ? true : false;
		m_maxAvailableId = PlayerPrefs.GetInt (MaxAvailableKey, 1);
		m_levelCompleteTimes = PlayerPrefs.GetInt (CompleteTimes, 0);
		m_maxScore = PlayerPrefs.GetInt (MaxScoreKey, 0);

		// Stored as flags joined with '-', e.g. "1-0-1-0-0-". The trailing dash yields an empty
		// last item, which the parser skips.
		string completeInfo = PlayerPrefs.GetString (CompleteInfoKey, string.Empty);
		initCompleteInfo (completeInfo);
	}

	private void initCompleteInfo(string completeInfoStr)
	{
		Debug.Log ("get completeInfo--------->" + completeInfoStr);
		for (int i = 0; i < m_LevelsCompleteInfo.Length; i++) {
			m_LevelsCompleteInfo [i] = 0;
		}

		// Splitting "1-0-" gives ["1","0",""]. Only non-empty entries that fit in the array are
		// parsed; missing or extra entries leave the slots at zero. A non-numeric entry makes
		// int.Parse throw.
		string[] completeInfoArr = completeInfoStr.Split (new char[] { '-' });
		for (int i = 0; i < completeInfoArr.Length; i++) {
			if (i < m_LevelsCompleteInfo.Length && null != completeInfoArr [i] && !completeInfoArr [i].Equals (string.Empty)) {
				int levelComState = int.Parse (completeInfoArr [i]);
				m_LevelsCompleteInfo [i] = levelComState;
			}
		}
	}

	public bool isFirstRun()
	{
		// A missing key reads as 0, meaning first run, until setFirstRun(false) stores 1.
		return PlayerPrefs.GetInt (FirstRunKey, 0) == 0 ? true : false;
	}

	public void setFirstRun(bool first)
	{
		int firstInt = first ? 0 : 1;
		PlayerPrefs.SetInt (FirstRunKey, firstInt);
		PlayerPrefs.Save ();
	}

	public void initGameData()
	{
		// m_FirstRunApp is true only for the current session, while the stored flag makes
		// isFirstRun return false on later launches.
		m_FirstRunApp = true;
		setFirstRun (false);
	}

	public void setAudioOn(bool isOn)
	{
		m_AudioOn = isOn;
		int audioInt = isOn ? 1 : 0;
		PlayerPrefs.SetInt(AudioSwitchKey, audioInt);
		PlayerPrefs.Save ();
	}

	public bool isLevelComplete(int levelId)
	{
		// levelId must be at least 1; ids above the array length return false.
		if (levelId <= m_LevelsCompleteInfo.Length) {
			return m_LevelsCompleteInfo [levelId - 1] > 0 ? true : false;
		}
		return false;
	}

	public void completeLevel (int levelId, int isComplete)
	{
		// Ids past the last level are ignored and nothing is saved. The saved string is rebuilt
		// from all flags, normalised to 0 or 1.
		if (levelId > m_LevelsCompleteInfo.Length) {
			return;
		}
		m_LevelsCompleteInfo [levelId - 1] = isComplete;

		string completeInfo = string.Empty;
		for (int i = 0; i < m_LevelsCompleteInfo.Length; i++) {
			if (m_LevelsCompleteInfo [i] > 0) {
				completeInfo = completeInfo + "1-";
			} else {
				completeInfo = completeInfo + "0-";
			}
		}
		Debug.Log ("construct completeInfo--------->" + completeInfo);
		// The counter rises on every call, including calls that re-complete a level or set it to
		// incomplete.
		PlayerPrefs.SetInt (CompleteTimes, PlayerPrefs.GetInt (CompleteTimes) + 1);
		m_levelCompleteTimes = PlayerPrefs.GetInt (CompleteTimes);

		PlayerPrefs.SetString (CompleteInfoKey, completeInfo);
		PlayerPrefs.Save ();
	}

	public bool setMaxAvailableId(int levelId)
	{
		// Rejects ids outside 1..MaxLevelNum and returns false without saving.
		if (levelId < 1 || levelId > m_LevelsCompleteInfo.Length) {
			return false;
		}

		m_maxAvailableId = levelId;

		PlayerPrefs.SetInt (MaxAvailableKey, levelId);
		PlayerPrefs.Save ();
		return true;
	}
}
