// The host's part: the Level3 scene (placeholder until written).
public static class Level3Scene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
