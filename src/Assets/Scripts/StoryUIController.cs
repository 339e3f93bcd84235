/*
 * Opens the story page. It clears the current level id, plays the background music and types the
 * intro line. One second after typing ends, the line and the shade fade out, and the story starts
 * as the shade fade begins. When the story ends, the page returns to the map once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryUIController : UIController
{
    public AudioClip bgMusic;
    public StoryAnimation storyAnimation;
    public Image shade;
    public Text msg;
    string m_msg1 = "Previously on Cheerleader's Revenge";
    bool m_changeScene = false;
    protected override void InitLevel()
    {
        GameData.Instance.CurrentLevelId = 0;
        AudioManager.Instance.PlayBgMusic(bgMusic, true);

        storyAnimation.OnPlayEnd += OnPlayEnd;
        ShowMsg();
    }

    void ShowMsg()
    {
        AudioManager.Instance.PlaySoundEffect("LvStory/previouslycheerleader", 1, 0);
        AudioManager.Instance.PlayMusic("UI/typing", 1, true, false);
        // Typing lasts 0.06 s per character, so the 35-character line takes 2.1 s.
        msg.DOText(m_msg1, m_msg1.Length*0.06f).SetEase(Ease.Linear).
            OnComplete(delegate()
            {
                msg.DOFade(0f, 0.3f).SetDelay(1f);
               shade.DOFade(0, 0.3f).SetDelay(1f).OnStart(delegate ()
               {
                   StartCoroutine(storyAnimation.StartStory(0));
                   AudioManager.Instance.StopMusicByPath("UI/typing");
               }).OnComplete(delegate ()
               {
                   shade.gameObject.SetActive(false);
               });
           });
            
          
           
    }
    void OnPlayEnd()
    {
        gotoMap();
    }

    void gotoMap()
    {
        // Keeps backToMap from running twice if OnPlayEnd arrives again.
        if (m_changeScene)
        {
            return;
        }
        m_changeScene = true;
        backToMap(true);
    }
}
