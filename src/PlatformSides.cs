/// <summary>
/// Which side parts of a platform are used.
/// </summary>
public enum PlatformSides
{
    None,
    Left,
    Right,
    Both,
    Random,
    FromPrevious
}
