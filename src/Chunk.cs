using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of level: the platforms spawned one after the other.
/// </summary>
public class Chunk : MonoBehaviour
{
    [SerializeField]
    private List<Platform> platforms;
    [SerializeField]
    private bool canBeMirrored;

    public List<Platform> Platforms
    {
        get
        {
            return platforms;
        }
    }

    public bool CanBeMirrored
    {
        get
        {
            return canBeMirrored;
        }
    }
}
