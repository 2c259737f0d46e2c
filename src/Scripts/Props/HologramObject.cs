/*
 * Shows or hides its own game object and records whether the previewed placement is valid.
 */
using UnityEngine;

public class HologramObject : MonoBehaviour
{
    public bool valid;

    public void HologramVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void SetState(bool valid)
    {
        this.valid = valid;
    }
}
