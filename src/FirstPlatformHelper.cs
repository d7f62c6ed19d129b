using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the first platform: the listeners that the character select screen carries along.
/// </summary>
public class FirstPlatformHelper : MonoBehaviour
{
    [SerializeField]
    private List<PlatformPhysicListener> listeners;

    public List<PlatformPhysicListener> Listeners
    {
        get
        {
            return listeners;
        }
    }
}
