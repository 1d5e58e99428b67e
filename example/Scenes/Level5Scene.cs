// The host's part: the Level5 scene (placeholder until written).
public static class Level5Scene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
