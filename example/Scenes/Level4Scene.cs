// The host's part: the Level4 scene (placeholder until written).
public static class Level4Scene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
