/*
 * Maps a scene name to a screen name and passes it to ModuleManager.EnterModule, along with a flag
 * for showing CBCP. That flag is forced off whenever UnlockManager reports an ads unlock or a full
 * unlock. On the map page it also needs CurrentLevelId above zero.
 */
using UnityEngine;

public class EventHelper
{
	public const string ScreenName_Launch = "comb1.0_studio";
	public const string ScreenName_Home = "comb1.0_home";
	public const string ScreenName_Story = "comb1.0_noncore_storypicture";
	public const string ScreenName_Map = "comb1.0_map";
    public const string ScreenName_Lv2 = "comb1.0_core_cleaning_room";

    /// <summary>
    /// Matched by index against MySceneManager.LevelScenes: the level scene at index i reports
    /// LevelScreenNames[i], so both arrays must stay in the same order.
    /// </summary>
    public static string[] LevelScreenNames = new string[] 
    {
        "comb1.0_noncore_sports",
        "comb1.0_minigame_soccer",
        "comb1.0_core_makeup",
        "comb1.0_core_design_dress",
		"comb1.0_core_party_decoration",
    };

	public EventHelper()
	{
	
	}

	public static void sendScreenEvent(string _eventName, bool isShowCBCP = false)
	{
		Debug.Log("ScreenEvent-------->" + _eventName);
        ModuleManager.Instance.EnterModule(_eventName, isShowCBCP);
    }

	public static void sendEventByScene(string _sceneName)
	{
		bool bBlockCBCP = UnlockManager.instance.isAdsUnlocked || UnlockManager.instance.isFullUnlocked;
		if (_sceneName.Equals ("LaunchPage")) {
			sendScreenEvent (EventHelper.ScreenName_Launch, false);
		} else if (_sceneName.Equals ("HomePage")) {
			sendScreenEvent (ScreenName_Home, !bBlockCBCP);
        } else if (_sceneName.Equals ("StoryPage")) {
            sendScreenEvent (ScreenName_Story, false);
		} else if (_sceneName.Equals ("MapPage")) {
			sendScreenEvent (ScreenName_Map, !bBlockCBCP && GameData.Instance.CurrentLevelId > 0);
		} else{
			for (int i = 0; i < MySceneManager.LevelScenes.Length; i++) {
				// A level scene whose index is past the end of LevelScreenNames sends nothing. So
				// does any scene name that matches no branch.
				if (_sceneName.Equals (MySceneManager.LevelScenes [i]) && i < LevelScreenNames.Length) {
					sendScreenEvent (LevelScreenNames [i], false);
					break;
				}
			}
		}
	}
}
