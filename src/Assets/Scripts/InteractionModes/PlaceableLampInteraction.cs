/*
 * Places lamps on valid surfaces within interactDistance and removes the lamp under the crosshair.
 * Placement needs at least one LightUnit in the inventory and is queued as a PlacePropWithCostData
 * action aligned to the surface normal; removal calls Disintegrate on the lamp directly.
 */
using UnityEngine;
using static PropWithCostBehaviour;

public class LightPlacerInteraction : InteractionMode
{
    public override ResearchId requiredResearch => ResearchId.Lights;

    public override string GetUIID()
    {
        return "light-mode";
    }

    public override string GetEnglishName()
    {
        return "Spawn Light mode";
    }

    public override bool ModeUpdate()
    {
        var placement = Utils.GetAttachSurfaceAtCursor(interactDistance);

        // Delete the looked at lamp
        PlaceableLampBehavior lampBehaviour = null;
        gameHud.ChangeLeftClickPrompt(placement.valid ? "Place Light" : "", true);
        // Only the first raycast hit is checked, so removal targets just the lamp directly under
        // the crosshair within interactDistance.
        if (PiperMain.p.game.playerObject.raycastHitsCount > 0 && PiperMain.p.game.playerObject.raycastHits[0].distance <= interactDistance)
        {
            lampBehaviour = Utils.getPropBehaviour<PlaceableLampBehavior>(PiperMain.p.game.playerObject.raycastHits[0].transform);
        }
        gameHud.ChangeRightClickPrompt(lampBehaviour != null ? "Remove Lamp" : "", true);

        //placing is allowed
        if (InputFixed.GetMouseButtonDown(0) && placement.valid && PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.LightUnit) > 0)
        {
            PiperMain.p.game.inputActionManager.add(new PlacePropWithCostData
            {
                propPrototypeId = PropPrototypeId.PlaceableLamp,
                position = placement.position,
                eulerRotation = Utils.alignObjectToSurface(placement.normal)
            });

            return true;
        }

        //lamp deletion is allowed
        if (InputFixed.GetMouseButtonDown(1) && lampBehaviour != null)
        {
            lampBehaviour.GetComponent<IDisintegrate>().Disintegrate(this);
            return true;
        }

        return false;
    }
}
