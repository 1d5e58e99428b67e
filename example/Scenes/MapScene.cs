// The host's part: the Map scene (placeholder until written).
public static class MapScene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
