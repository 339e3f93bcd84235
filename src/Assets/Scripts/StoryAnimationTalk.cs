/*
 * One line of story dialogue for UIController's talk player: the side whose text box shows it, the
 * text, a voice path, and the seconds waited before it and shown for.
 */
using UnityEngine;

/// <summary>
/// 一句剧情对话：哪一边说、文字、语音、延迟与时长
/// </summary>
public class StoryAnimationTalk
{
    public enum Side
    {
        Left,
        Right
    }

    public Side side;
    public string text;
    public string voicePath;
    public float delay;
    public float duration;

    //voice调用处都是null，nameSprite不用
    public StoryAnimationTalk(Side side, string text, string voicePath, AudioClip voice, Sprite nameSprite, float delay, float duration)
    {
        this.side = side;
        this.text = text;
        this.voicePath = voicePath;
        this.delay = delay;
        this.duration = duration;
    }

    //只有声音
    public StoryAnimationTalk(string voicePath, float delay, float duration)
    {
        // Side keeps its default of Left and text stays null, so the talk player plays only the
        // voice.
        this.voicePath = voicePath;
        this.delay = delay;
        this.duration = duration;
    }
}
