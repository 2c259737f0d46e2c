/*
 * Component that keeps whatever material is passed to SetMaterial in a public field.
 */
using UnityEngine;

public class DoorSectorMaterialChanger : MonoBehaviour
{
    public Material material;

    public void SetMaterial(Material material)
    {
        this.material = material;
    }
}
