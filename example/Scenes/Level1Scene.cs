// The host's part: the Level1 scene (placeholder until written).
public static class Level1Scene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
