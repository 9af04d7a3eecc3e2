/// <summary>
/// Handed from DungeonLevelManager to the staircase scene, which reads it once loaded.
/// </summary>
public static class StaircaseParameter
{
    public static int UpperLevel;
    public static int LowerLevel;
    public static bool StartingAtUpperLevel;
}
