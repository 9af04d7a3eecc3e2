/// <summary>
/// Tag names given to the player body and the camera-bounding box.
/// </summary>
public static class Tags
{
    public const string Player = "Player";
    public const string CameraConfiner = "CameraConfiner";
}
