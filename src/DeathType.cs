/// <summary>
/// How the character died.
/// </summary>
public enum DeathType
{
    Collision,
    Falling
}
