/*
 * Holds the body, spoiler and rim meshes and the decal texture groups a car is assembled from;
 * each DecalGroup is one texture array.
 */
using UnityEngine;

public class CarParts : MonoBehaviour
{
    public Mesh[] bodies;
    public Mesh[] spoilers;
    public Mesh[] rims;
    public DecalGroup[] decals;
}

[System.Serializable]
public class DecalGroup
{
    public Texture2D[] textures;
}
