/*
 * One AudioManager, made on first use and kept across scene loads, serves every caller. Effects
 * share a single AudioSource, added on the first effect and fed by PlayOneShot after an optional
 * delay, so effects can overlap. Each music path keeps its own AudioSource in _musics, reused when
 * that path plays again, until StopMusicByPath stops, destroys and drops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and looping music; clips come from Resources by path, a missing clip plays
/// nothing.
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager _instance;

    public static AudioManager Instance
    {
        get
        {
            if (!_instance)
            {
                var go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    AudioSource _effects;
    readonly Dictionary<string, AudioSource> _musics = new Dictionary<string, AudioSource>();

    // Returns the clip's length, 0 without a clip.
    public float PlaySoundEffect(string path, float volume = 1, float delay = 0)
    {
        Debug.Log("sound: " + path);
        var clip = Resources.Load<AudioClip>(path);
        if (!clip)
            return 0;
        StartCoroutine(PlayEffect(clip, volume, delay));
        // The length is returned at once and leaves the delay out.
        return clip.length;
    }

    IEnumerator PlayEffect(AudioClip clip, float volume, float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        if (!_effects)
            _effects = gameObject.AddComponent<AudioSource>();
        _effects.PlayOneShot(clip, volume);
    }

    public void PlayMusic(string path, float volume = 1, bool loop = true, bool stopOthers = false)
    {
        Debug.Log("music: " + path);
        if (stopOthers)
        {
            // Keys are copied first because StopMusicByPath removes entries, which would break
            // enumerating the dictionary itself.
            foreach (var key in new List<string>(_musics.Keys))
                StopMusicByPath(key);
        }
        // Reached after stopOthers has run, so a missing clip still leaves all music stopped.
        var clip = Resources.Load<AudioClip>(path);
        if (!clip)
            return;
        AudioSource source;
        if (!_musics.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            _musics[path] = source;
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (_musics.TryGetValue(path, out source))
        {
            source.Stop();
            Destroy(source);
            _musics.Remove(path);
        }
    }
}
