// The host's part: the Level2 scene (placeholder until written).
public static class Level2Scene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
