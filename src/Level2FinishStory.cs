/// <summary>
/// Told as Level1Story tells its lines: the character crossfades to clip n - 1 on line n.
/// </summary>
public class Level2FinishStory : Level1Story
{
}
