/*
 * Serializable grouping of a crane transform with its part transforms and renderers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CraneConfig 
{
    public Transform crane;
    public List<Transform> parts;
    public List<Renderer> pipkas;
}
