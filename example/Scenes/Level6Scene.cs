// The host's part: the Level6 scene (placeholder until written).
public static class Level6Scene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
