/*
 * A lazily created singleton keeps one AudioSource per effect name on a root object that survives
 * scene loads. PlaySoundEffect creates the root and each name's source on first use and replays
 * that source later. EndSoundEffect stops the source, forgets it and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named sound effects (AudioClips under Resources/Audio), one source each, until ended.
/// </summary>
public class SoundEffectManager
{
    private static SoundEffectManager msSingleton;

    public static SoundEffectManager Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new SoundEffectManager();
            }
            return msSingleton;
        }
    }

    private GameObject mRoot;
    private Dictionary<string, AudioSource> mPlaying = new Dictionary<string, AudioSource>();

    public void PlaySoundEffect(string name)
    {
        if (mRoot == null)
        {
            mRoot = new GameObject("SoundEffectManager");
            Object.DontDestroyOnLoad(mRoot);
            // The root is null on first use or after it was destroyed; any old sources were
            // components of that root, so their entries are dropped.
            mPlaying.Clear();
        }
        AudioSource source;
        if (!mPlaying.TryGetValue(name, out source))
        {
            source = mRoot.AddComponent<AudioSource>();
            source.clip = Resources.Load("Audio/" + name, typeof(AudioClip)) as AudioClip;
            mPlaying.Add(name, source);
        }
        // Playing a name that is already playing restarts its one source.
        source.Play();
    }

    public void EndSoundEffect(string name)
    {
        AudioSource source;
        if (mRoot != null && mPlaying.TryGetValue(name, out source))
        {
            source.Stop();
            mPlaying.Remove(name);
            Object.Destroy(source);
        }
    }
}
