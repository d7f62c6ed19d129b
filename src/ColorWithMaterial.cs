/*
 * Serializable pairing of a color type with its material and display color.
 */
using System;
using UnityEngine;

[Serializable] 
public class ColorWithMaterial
{
    public ColorType type;
    public Material mat;
    public Color color;
}
