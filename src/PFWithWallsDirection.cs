/// <summary>
/// Direction the walls of a PlatformWithWalls move in.
/// </summary>
public enum PFWithWallsDirection
{
    LeftRight,
    Forward
}
