/// <summary>
/// Handed from DungeonLevelManager to the level scene, which reads it once loaded.
/// </summary>
public static class LevelParameters
{
    public static bool StartingLeft;
}
