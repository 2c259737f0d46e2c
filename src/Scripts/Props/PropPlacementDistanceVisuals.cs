/*
 * Checks a candidate position against every allocated prop in the world. The position passes when
 * a prop of the anchor type lies within the anchor distance, or when no anchor is set, and no prop
 * of the avoided type other than the moving one lies closer than the avoid distance. Update must
 * run before IsPlacementAllowed so that the moving prop is known, and Cleanup forgets it again.
 */
using System;
using UnityEngine;

// Placement limits around other props (PropPlacementSettings): stay near an anchor, keep away from an avoided prop.
[Serializable]
public class PropPlacementDistanceVisuals
{
    [NonSerialized] private PropBehaviour movingProp;

    public void Initialize(Transform parent)
    {
    }

    public void Cleanup()
    {
        movingProp = null;
    }

    public void Update(Vector3 position, Vector3 normal, PropPlacementSettings settings, PropBehaviour movingProp)
    {
        this.movingProp = movingProp;
    }

    public unsafe bool IsPlacementAllowed(Vector3 position, PropPlacementSettings settings, out string errorText)
    {
        errorText = "";
        // Without settings there are no limits to check.
        if (settings == null)
            return true;

        World world = PiperMain.p.game.world;
        Prop* moving = movingProp != null ? movingProp.propHandle.tryGetPointer() : null;
        // With no anchor prototype, the anchor rule counts as met from the start.
        bool anchorFound = settings.anchorId == PropPrototypeId.None;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated)
                continue;

            // A prop anchored to its own kind may move within reach of where it stands.
            float distance = Vector3.Distance(position, prop->position);
            if (prop->prototypeId == settings.anchorId && distance <= settings.anchorMaxDistance)
                anchorFound = true;

            // The moving prop is skipped so that it does not block itself, and the first avoided
            // prop that is too close ends the scan with an error.
            if (prop != moving && settings.avoidId != PropPrototypeId.None && prop->prototypeId == settings.avoidId && distance < settings.avoidMinDistance)
            {
                errorText = $"Too close to {PropPrototypes.instance[settings.avoidId].name}";
                return false;
            }
        }

        // Example: with anchorMaxDistance 10 and the nearest anchor 12 m away, this returns "Must
        // be within 10m of …".
        if (!anchorFound)
        {
            errorText = $"Must be within {settings.anchorMaxDistance}m of {PropPrototypes.instance[settings.anchorId].name}";
            return false;
        }
        return true;
    }
}
