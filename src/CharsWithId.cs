using System;

/// <summary>
/// A character: its id and its jelly prefab.
/// </summary>
[Serializable]
public class CharsWithId
{
    public CharId charId;
    public JellyMesh mesh;
}
