using UnityEngine;

// Shows one child object per item of the owning respawning-salvage prop that is ready to take.
public class ItemSocket : MonoBehaviour
{
    public unsafe void UpdateVisuals()
    {
        PropBehaviour behaviour = Utils.getPropBehaviour(transform);
        Prop* prop = behaviour != null ? behaviour.propHandle.tryGetPointer() : null;
        if (prop == null)
            return;

        for (int i = 0; i < transform.childCount; i++)
        {
            bool ready = i < prop->data.refreshable.maxAmount && prop->data.refreshable.getCollected(i);
            transform.GetChild(i).gameObject.SetActive(ready);
        }
    }
}
