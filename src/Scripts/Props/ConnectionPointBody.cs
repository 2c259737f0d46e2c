using UnityEngine;

public unsafe class ConnectionPointBody : MonoBehaviour
{
    public PipeType editorOnly_pipeType;
    public ConnectionPointType editorOnly_connectionPointType;
    public FluidPrototypeId editorOnly_fluidType;

    // The live point: node i / point j of the owning prop, where i and j are this body's places in the prefab lists.
    public ConnectionPoint* getConnectionPoint()
    {
        PropBehaviour behaviour = Utils.getPropBehaviour(transform);
        for (int i = 0; i < behaviour.myNodeBodies.Count; i++)
        {
            int j = behaviour.myNodeBodies[i].myConnectionPointBodies.IndexOf(this);
            if (j >= 0)
                return behaviour.propHandle.p->getNode(i).p->getConnectionPoint(j).p;
        }
        return null;
    }
}
