/// <summary>
/// Screen identifiers.
/// </summary>
public enum ScreenId
{
    Main,
    Game,
    CharSelect,
    CharUnlock,
    CharRepaint,
    Result
}
