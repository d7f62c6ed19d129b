/// <summary>
/// Character ids.
/// </summary>
public enum CharId
{
    None,
    Jelly1,
    Jelly2,
    Jelly3,
    Jelly4,
    Facebook,
    Twitter
}
