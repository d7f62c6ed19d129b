// Stand-in for the JellyMesh soft-body asset (Mudloop): the component on each reference point, reporting trigger contacts.
using System;
using UnityEngine;

/// <summary>Component on each jelly reference point.</summary>
public class JellyMeshReferencePoint : MonoBehaviour
{
    /// <summary>Raised when a reference point enters a trigger collider.</summary>
    public static event Action<JellyMesh.JellyCollider> OnJellyTriggerEnter;

    private void OnTriggerEnter(Collider other)
    {
        OnJellyTriggerEnter?.Invoke(new JellyMesh.JellyCollider(other));
    }
}
