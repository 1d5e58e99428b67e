using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Level6Tests : GameTest
{
    static Level6Story Story => FinishPageManager.Instance.gameViewController.story;

    static void RunUntil(string line, float max = 60)
    {
        for (var end = Time.time + max; !Logged(line) && Time.time < end;) FrameDriver.RunFrame();
        Assert.True(Logged(line), line);
    }

    static void ShowLine(int n) => RunUntil("story line: Level6 line " + n);

    // The player taps the bottom text's next on each line until line n shows.
    static void TapTo(int n)
    {
        StartScene("Level6", 6);
        for (var i = 1; i < n; i++)
        {
            ShowLine(i);
            Press(StoryBottomText.Instance, "NextBtn");
        }
        ShowLine(n);
    }

    [Fact]
    public void Level6_TellsTheStory_ThenTheNextTexts_AnAdAndGoesToTheMap()
    {
        StartScene("Level6", 6);
        var ui = FinishPageManager.Instance.uiController;
        var arms = Story.arms;
        for (var n = 1; n <= 14; n++)
        {
            ShowLine(n);
            Assert.Contains(arms, a => a.gameObject.activeSelf && a.animator.currentState == "lv6_" + n);
            Assert.Equal(n < 6, arms[0].gameObject.activeSelf || arms[1].gameObject.activeSelf);
            Assert.Equal(n < 13, arms[2].gameObject.activeSelf);
        }
        Run(Level6Scene.LineClip + 0.6f);
        Assert.True(Story.next.gameObject.activeSelf);

        Host.Tap(Story.next);
        RunUntil("ads: show MEDIATION_INTERSTITIAL", 15);
        for (var i = 0; i < 6; i++) Assert.True(Logged("sound: Sounds/LV6/next" + i));
        var texts = (string[])typeof(Level6Story).GetField("nextStrings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Story);
        Assert.Equal(texts.Last(), Story.nextText.text);
        Assert.Equal(-768 * 5, Story.nextDisplay.anchoredPosition.x, 1);
        Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
        Run(2.5f);
        Assert.Equal(new[] { AdType.MEDIATION_INTERSTITIAL }, AdsManager.Instance.Requests);
        Assert.All(new[] { ui.btnHome, ui.btnStore, ui.btnMoregame }, b => Assert.Equal(-60, b.anchoredPosition.y, 1));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Equal("MapPage", Host.CurrentScene);
    }

    [Fact]
    public void AdsRemoved_NoInterstitialIsAsked_AndTheLevelStillEnds()
    {
        PluginManager.Instance.SetAdRemovedForTest(true);
        StartScene("Level6", 6);
        ShowLine(1);
        Host.Tap(GameObject.Find("SkipBtn").transform);
        Host.Tap(Story.next);
        Run(15);
        Assert.Empty(AdsManager.Instance.Requests);
        Assert.Equal(("xxx", false), ModuleManager.Instance.Entered.Single());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Equal("MapPage", Host.CurrentScene);
    }

    // A line ends when its voice and half a second have passed, or at once on the bottom text's next;
    // the next line shows after its 0.3s lead-in, and the one after that only when it ends in turn.
    [Theory]
    [InlineData(false, 0.3f + Level6Scene.LineClip + 0.5f)]
    [InlineData(true, 0.3f)]
    public void ALine_MovesOn_ByItself_OrOnTheBottomTextsNext(bool tapNext, float after)
    {
        StartScene("Level6", 6);
        ShowLine(1);
        if (tapNext) Press(StoryBottomText.Instance, "NextBtn");
        Run(after - 0.05f);
        Assert.False(Logged("story line: Level6 line 2"));
        Run(0.1f);
        Assert.True(Logged("story line: Level6 line 2"));
        Run(1.6f);
        Assert.False(Logged("story line: Level6 line 3"));
    }

    [Fact]
    public void SkipAll_EndsTheStory_AndShowsNext()
    {
        StartScene("Level6", 6);
        ShowLine(3);
        Host.Tap(GameObject.Find("SkipBtn").transform);
        Assert.False(StoryBottomText.Instance.gameObject.activeSelf);
        Assert.True(Story.next.gameObject.activeSelf);
        Assert.Null(GameObject.Find("SkipBtn"));
        Press(StoryBottomText.Instance, "NextBtn");
        Run(30);
        Assert.False(Logged("story line: Level6 line 4"));
        Assert.Equal("Level6", Host.CurrentScene);
    }

    // Level6 raises OnStoryEnd after the last line once next's texts are done; a second tap on next
    // must not end the level twice.
    [Fact]
    public void OnStoryEnd_IsRaisedOnce_AfterTheLastLine()
    {
        TapTo(14);
        Run(0.1f);
        Assert.False(Story.next.gameObject.activeSelf);
        Press(StoryBottomText.Instance, "NextBtn");
        Run(0.1f);
        Assert.True(Story.next.gameObject.activeSelf);
        Run(5);
        Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
        Host.Tap(Story.next);
        Host.Tap(Story.next);
        Run(15);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Equal("MapPage", Host.CurrentScene);
    }

    // Lines 1 and 14 name the first and last of the four heads; line 4 (number 0) and line 12
    // (number 5) are out of range and keep the head of the line before.
    [Theory]
    [InlineData(1, "AlanHead")]
    [InlineData(4, "MiaHead")]
    [InlineData(12, "EricHead")]
    [InlineData(14, "CoachHead")]
    public void HeadIcon_IsPickedByTheLinesNumber_AndKeptWhenOutOfRange(int line, string head)
    {
        TapTo(line);
        Assert.Equal(head, StoryBottomText.Instance.headIcon.sprite.name);
    }
}
