/*
 * Builds one BoxType per mesh, writes it onto the prefab at the same index, fits that prefab's
 * mesh and colliders, and hands the array to the GameManager on this object. Each prefab needs a
 * MeshFilter, a Box and at least five BoxColliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxMeshsImport : MonoBehaviour
{
	//Public variables that can be assigned from editor
    public Mesh[] Meshs;
    public GameObject[] Prefabs;

    /// <summary>
    /// Import meshes by the editor script
    /// </summary>
    public void Import()
    {
        List<BoxType> boxTypes = new List<BoxType>();

        for (int i = 0; i < Meshs.Length; i++)
        {
            BoxType boxType = new BoxType();

            boxType.Id = i;
            boxType.Size = Meshs[i].bounds.size;
            // Shrinks each half extent by 0.1. Size (4, 2, 6) gives (1.9, 0.9, 2.9), CenterFix (0,
            // 1, 0) and Area 24.
            boxType.HalfSize = new Vector3(boxType.Size.x / 2.0f - 0.1f, boxType.Size.y / 2.0f - 0.1f, boxType.Size.z / 2.0f - 0.1f);
            boxType.CenterFix = new Vector3(0, boxType.Size.y / 2.0f, 0);
            boxType.Area = (int)(boxType.Size.x * boxType.Size.z);
            boxType.Prefab = Prefabs[i];
            boxTypes.Add(boxType);

            Prefabs[i].GetComponent<MeshFilter>().sharedMesh = Meshs[i];

            Prefabs[i].GetComponent<Box>().Type = boxType;

            BoxCollider[] bc = Prefabs[i].GetComponents<BoxCollider>();

            // Covers the body minus its bottom unit; height 2 puts it at y 1.5, spanning 1 to 2.
            bc[0].center = new Vector3(0, boxType.Size.y / 2.0f + 0.5f, 0);
            bc[0].size = boxType.Size - Vector3.up;

            // Unit cubes at the footprint corners, inset 0.5; width 4, depth 6 gives x ±1.5, z
            // ±2.5.
            bc[1].center = new Vector3(boxType.Size.x / 2.0f - 0.5f, 0.5f, boxType.Size.z / 2.0f - 0.5f);
            bc[2].center = new Vector3(boxType.Size.x / 2.0f - 0.5f, 0.5f, -(boxType.Size.z / 2.0f - 0.5f));
            bc[3].center = new Vector3(-(boxType.Size.x / 2.0f - 0.5f), 0.5f, boxType.Size.z / 2.0f - 0.5f);
            bc[4].center = new Vector3(-(boxType.Size.x / 2.0f - 0.5f), 0.5f, -(boxType.Size.z / 2.0f - 0.5f));

            for (int x = 1; x < 5; x++)
            {
                bc[x].size = new Vector3(1, 1, 1);
            }
        }

        GetComponent<GameManager>().BoxTypes = boxTypes.ToArray();
    }
}
/// <summary>
/// Every type of box have their own BoxType, representing it
/// </summary>
[System.Serializable]
public class BoxType
{
	//Everything for easier setup
    public int Id;
    public GameObject Prefab;
    public Vector3 Size;
    public Vector3 HalfSize;
    public Vector3 CenterFix;
    public int Area;
    public int Volume;
}
