using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A story told line by line through the bottom text. A story's StartStory calls base.StartStory()
/// and then starts its first line itself with StartCoroutine(StartDialogue()); the base takes that
/// coroutine over as the running line and starts each next line when the running one ends or next
/// is tapped. After the last line OnStoryFinish runs.
/// </summary>
public class LevelStoryBase : MonoBehaviour
{
    public enum DD { LEFT, RIGHT }

    public Sprite[] headIcons;
    public StoryBottomText bottomText;
    // The story's lines, set on the story in the scene.
    public List<SoundTimeLinePlayer.TimeLineData> lines;

    public event Action OnStoryEnd;

    protected List<SoundTimeLinePlayer.TimeLineData> _datas;
    protected List<DD> _direction;
    protected int _totalDialogueCount;

    Coroutine _line;
    bool _firstLinePending;
    bool _finished;

    protected virtual void Start()
    {
        // A story enabled just before StartStory has read its data there already.
        if (_datas == null)
        {
            ReadData();
        }
    }

    public virtual void StartStory()
    {
        if (_datas == null)
        {
            ReadData();
        }
        _finished = false;
        _firstLinePending = true;
        bottomText.OnNextClick += Skip;
    }

    protected virtual void ReadData()
    {
        _datas = new List<SoundTimeLinePlayer.TimeLineData>(lines);
        _totalDialogueCount = _datas.Count;
    }

    protected virtual IEnumerator StartDialogue()
    {
        yield break;
    }

    /// <summary>
    /// Hides MonoBehaviour.StartCoroutine for the stories: the first coroutine started after
    /// base.StartStory() is the first line and becomes the running line; others start as usual.
    /// </summary>
    protected new Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!_firstLinePending)
        {
            return base.StartCoroutine(routine);
        }
        _firstLinePending = false;
        return PlayLine(routine);
    }

    Coroutine PlayLine(IEnumerator line)
    {
        _line = base.StartCoroutine(RunLine(line));
        return _line;
    }

    // Steps the line in this coroutine (not nested), so stopping it stops the line.
    IEnumerator RunLine(IEnumerator line)
    {
        while (line.MoveNext())
        {
            yield return line.Current;
        }
        NextLine();
    }

    void NextLine()
    {
        if (_datas.Count > 0)
        {
            PlayLine(StartDialogue());
        }
        else
        {
            OnStoryFinish();
        }
    }

    public virtual void Skip()
    {
        if (_line != null)
        {
            StopCoroutine(_line);
        }
        NextLine();
    }

    public virtual void SkipAll()
    {
        StopAllCoroutines();
        OnStoryFinish();
    }

    protected virtual void OnStoryFinish()
    {
        bottomText.OnNextClick -= Skip;
        bottomText.HideText();
        if (_finished)
        {
            return;
        }
        _finished = true;
        if (OnStoryEnd != null)
        {
            OnStoryEnd();
        }
    }
}
