using UnityEngine;

// The placement preview of a prop: which prototype it shows and whether the spot is valid.
public class HologramProp : MonoBehaviour
{
    public PropPrototypeId shownPrototype;
    public bool valid;

    public void SpawnHologram(PropPrototypeId id)
    {
        shownPrototype = id;
    }

    public void DestroyHologram()
    {
        shownPrototype = PropPrototypeId.None;
    }

    public void SetState(bool valid)
    {
        this.valid = valid;
    }
}
