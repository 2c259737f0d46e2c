/*
 * Lets the player teleport between pads that share a group, once the pad's fluid node is
 * satisfied. Update caches that satisfied flag each frame for the verb. On its first run it also
 * tints every child mesh with the material for the pad's group.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Serialization;

public class TeleportPadBehavior : PropBehaviour, IInteractable
{
    [FormerlySerializedAs("group")]
    public int editorOnly_group;

    [FormerlySerializedAs("fluidRequired")]
    public FluidPrototypeId editorOnly_fluidRequired;

    private bool satisfied = false;
    public Material[] groupMaterials;
    private bool matSet = false;

    public TeleportPadBehavior() : base(PropPrototypeId.TeleportPad)
    {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        text = "Teleport";
        actionEnabled = satisfied;
        errorMessage = satisfied ? "" : "Missing fluid input";
    }

    public void Interact(InteractionMode interactionMode)
    {
        unsafe
        {
            Prop* prop = propHandle.p;

            // Interact reads the node directly rather than the cached flag, and does nothing if
            // the node is unsatisfied.
            if(!prop->getNode(0).p->satisfied)
            {
                return;
            }

            World world = PiperMain.p.game.world;
            // Scans every allocated prop slot for another TeleportPad in the same group and
            // teleports to the first one found. With more than two pads in a group, the
            // destination is the lowest slot that is not this pad.
            for(int i = 0; i < world.props.slabs.size; i++)
            {
                Prop* p = world.props.slabs.get(i);

                if(p->slabHeader.allocated && p->prototypeId == PropPrototypeId.TeleportPad && p->data.telepad.group == prop->data.telepad.group && p != prop)
                {
                    PiperMain.p.game.playerObject.teleportViaPad(p->position);
                    return;
                }
            }
            SUtil.ReleaseAssert(false, "A player interacted with a pad and no destinations were found, this should never happen");
        }
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public override unsafe void Update()
    {
        base.Update();

        Prop* prop = propHandle.p;

        // This runs once per behaviour instance, and group must be a valid index into
        // groupMaterials.
        if(!matSet)
        {
            matSet = true;
            MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer rend in rends)
            {
                rend.material = groupMaterials[prop->data.telepad.group];
            }
        }

        satisfied = PiperMain.p.game.world.get(prop->getNode(0))->satisfied;
    }
}
