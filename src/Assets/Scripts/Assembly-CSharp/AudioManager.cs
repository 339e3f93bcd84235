/*
 * Plays one-shot effects, music tracked by id, and one background track, all on a singleton
 * created on first use and kept across scenes. Effects share one AudioSource. Each PlayMusic call
 * makes a child GameObject named after the path or clip name, with its own source, stored under a
 * new GUID string that the stop and get methods take. Update drops music that is not looping and
 * has finished. Every start checks GameData.Instance.AudioOn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理：音效、带id的音乐、背景音乐；声音关闭时不播放
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance = null;

    private AudioSource m_effectSource;
    private AudioSource m_bgSource;
    private Dictionary<string, AudioSource> m_musics = new Dictionary<string, AudioSource>();

    public static AudioManager Instance
    {
        get
        {
            // The first access creates the object; its Awake adds the effect and background
            // sources.
            if (m_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    void Awake()
    {
        m_effectSource = gameObject.AddComponent<AudioSource>();
        m_bgSource = gameObject.AddComponent<AudioSource>();
    }

    void Update()
    {
        // Keys are gathered first because StopMusicByGUID removes entries, and changing a
        // Dictionary while enumerating it throws. Non-looping music started with sound off never
        // plays, so it is removed here at the next frame and its id stops resolving.
        List<string> overs = new List<string>();
        foreach (var pair in m_musics)
        {
            if (!pair.Value.loop && !pair.Value.isPlaying)
                overs.Add(pair.Key);
        }
        foreach (string guid in overs)
        {
            StopMusicByGUID(guid);
        }
    }

    public void PlaySoundEffect(string path, float volume = 1, float delay = 0)
    {
        if (string.IsNullOrEmpty(path))
            return;

        // Resources.Load returns null for a missing path, and the clip overload then does nothing.
        PlaySoundEffect(Resources.Load<AudioClip>(path), volume, delay);
    }

    public void PlaySoundEffect(AudioClip clip, float volume = 1, float delay = 0)
    {
        if (clip == null || !GameData.Instance.AudioOn)
            return;

        if (delay > 0)
            StartCoroutine(DelayPlaySoundEffect(clip, volume, delay));
        else
            m_effectSource.PlayOneShot(clip, volume);
    }

    IEnumerator DelayPlaySoundEffect(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        // AudioOn is read again because it may change during the wait.
        if (GameData.Instance.AudioOn)
            m_effectSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// 播放音乐，返回用于停止的id；single为true时同一音乐正在播放则返回它的id
    /// </summary>
    public string PlayMusic(string path, float volume = 1, bool loop = false, bool single = false)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        return PlayMusic(Resources.Load<AudioClip>(path), path, volume, loop, single);
    }

    public string PlayMusic(AudioClip clip, float volume = 1, bool loop = false, bool single = false)
    {
        if (clip == null)
            return null;

        return PlayMusic(clip, clip.name, volume, loop, single);
    }

    private string PlayMusic(AudioClip clip, string path, float volume, bool loop, bool single)
    {
        // Reuse matches the GameObject name, so a path and a clip with that same name count as one
        // music.
        if (single)
        {
            foreach (var pair in m_musics)
            {
                if (pair.Value.gameObject.name == path)
                    return pair.Key;
            }
        }

        GameObject go = new GameObject(path);
        go.transform.SetParent(transform);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        if (GameData.Instance.AudioOn)
            source.Play();

        string guid = Guid.NewGuid().ToString();
        m_musics[guid] = source;
        return guid;
    }

    public void StopMusicByGUID(string guid)
    {
        AudioSource source = GetMusicByGUID(guid);
        if (source == null)
            return;

        source.Stop();
        // Destroying the GameObject takes its source with it; removing the entry makes the id
        // resolve to null from then on.
        Destroy(source.gameObject);
        m_musics.Remove(guid);
    }

    public void StopMusicByPath(string path)
    {
        List<string> guids = new List<string>();
        foreach (var pair in m_musics)
        {
            if (pair.Value.gameObject.name == path)
                guids.Add(pair.Key);
        }
        foreach (string guid in guids)
        {
            StopMusicByGUID(guid);
        }
    }

    public AudioSource GetMusicByGUID(string guid)
    {
        AudioSource source;
        // A null or empty id, or one never handed out or already stopped, yields null.
        if (string.IsNullOrEmpty(guid) || !m_musics.TryGetValue(guid, out source))
            return null;
        return source;
    }

    public void PlayBgMusic(AudioClip clip, bool loop = true)
    {
        if (clip == null)
            return;

        // The current track is stopped before the clip is swapped; background music loops by
        // default.
        m_bgSource.Stop();
        m_bgSource.clip = clip;
        m_bgSource.loop = loop;
        if (GameData.Instance.AudioOn)
            m_bgSource.Play();
    }

    /// <summary>
    /// 停止音效和音乐；stopBgMusic为true时也停止背景音乐
    /// </summary>
    public void StopAll(bool stopBgMusic)
    {
        // Stopping the shared effect source cuts every one-shot still playing on it. All music,
        // looped or not, is destroyed; the background track stops only when asked.
        m_effectSource.Stop();
        foreach (AudioSource source in m_musics.Values)
        {
            source.Stop();
            Destroy(source.gameObject);
        }
        m_musics.Clear();

        if (stopBgMusic)
            m_bgSource.Stop();
    }
}
