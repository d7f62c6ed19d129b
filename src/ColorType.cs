/// <summary>
/// Colours a jelly can be painted in.
/// </summary>
public enum ColorType
{
    Amber,
    Lime,
    Cherry,
    Ocean
}
