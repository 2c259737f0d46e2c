/*
 * A component that holds only a triangle Mesh and a TextAsset.
 */
using UnityEngine;

public class WireframeData : MonoBehaviour
{
    public Mesh triangleMesh;
    public TextAsset complexMesh;
}
