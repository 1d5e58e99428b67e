using System;

public class SoundTimeLinePlayer
{
    /// <summary>
    /// One story line: its voice clip, its text and a number the stories use as a 1-based head icon.
    /// </summary>
    [Serializable]
    public class TimeLineData
    {
        public string filePath;
        public string text;
        public float timeLine;
    }
}
