using UnityEngine;

/// <summary>
/// A MonoBehaviour with one static instance, set by the subclass in its Awake.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; protected set; }
}
