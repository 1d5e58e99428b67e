using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Voice lines: plays a clip (through AudioManager), shows its text in the story's bottom text and
/// calls back when the clip has played.
/// </summary>
public class AudioHelper : MonoBehaviour
{
    static AudioHelper _instance;

    public static AudioHelper Instance
    {
        get
        {
            if (!_instance)
            {
                var go = new GameObject("AudioHelper");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioHelper>();
            }
            return _instance;
        }
    }

    // Returns the clip's length, 0 without a clip.
    public float PlaySoundEffect(string path, float volume = 1, float delay = 0)
    {
        return AudioManager.Instance.PlaySoundEffect(path, volume, delay);
    }

    public float PlaySoundEffectWithText(string path, string text, bool isRight, Action onEnd)
    {
        if (StoryBottomText.Instance)
            StoryBottomText.Instance.ShowText(text, isRight);
        float length = PlaySoundEffect(path);
        StartCoroutine(CallLater(length, onEnd));
        return length;
    }

    IEnumerator CallLater(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null)
            callBack();
    }
}
