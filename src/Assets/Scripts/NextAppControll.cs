/*
 * Plays the closing text. After a second, it types every message except the last, each with a
 * typing loop, its own voice clip and a two second pause. It then fades in the last line, holds it
 * for three seconds and returns to the map.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class NextAppControll : UIController
{
    public AudioClip bgMusic;
    public Text msg;
    string[] m_msgs = { "What is the best way to get revenge on an ex?", "Look good and live a great life without him/her!", "------THE END------" };
    public AudioClip[] voices;


    protected override void Start()
    {
        base.Start();
        msg.text = string.Empty;
    }

    protected override void InitLevel()
    {
        StartCoroutine(ShowMsg());
    }

    IEnumerator ShowMsg()
    {
        yield return new WaitForSeconds(1);

        for (int i = 0; i < m_msgs.Length - 1; i++)
        {
            msg.text = string.Empty;
            // Typing takes 0.06 s per character, so the 45-character first line takes 2.7 s. The
            // OnStart callback reads i while the loop is still waiting on this tween, so voices[i]
            // matches the message being typed.
            yield return msg.DOText(m_msgs[i], m_msgs[i].Length * 0.06f)
                .SetEase(Ease.Linear).OnStart(delegate ()
                {
                    AudioManager.Instance.PlayMusic("UI/typing", 1, true, false);
                    AudioManager.Instance.PlaySoundEffect(voices[i], 1, 0);
                }).OnComplete(delegate ()
                {
                    AudioManager.Instance.StopMusicByPath("UI/typing");
                }).WaitForCompletion();
            yield return new WaitForSeconds(2);
        }
        yield return new WaitForSeconds(1);
        msg.color = new Color(1f, 1f, 1f, 0);
        msg.text = m_msgs[m_msgs.Length - 1];
        yield return msg.DOFade(1, 1f).WaitForCompletion();
        yield return new WaitForSeconds(3);
        backToMap(false);
    }

}
