/*
 * Shared base for modes that place a new prop of prototype currentlyPlacing on the surface under
 * the cursor. Each ModeUpdate frame checks affordability against the inventory, asks subclasses
 * for extra rules through IsPlacementAllowed and OnPlacementUpdate, and rejects spots where a prop
 * is hit before the placement point. It then positions one persistent hologram and, on left click,
 * hands the spot to DispatchPlacement, which by default queues a PlacePropWithCostData action. The
 * hologram model and workshop tooltip are built from currentlyPlacing at ActivateMode and torn
 * down at DeactivateMode, so they reflect the prototype as of activation.
 */
using System.Collections.Generic;
using UnityEngine;
using UIElements = UnityEngine.UIElements;

public abstract class ObjectPlacerBase : InteractionMode
{
    public GameObject hologramInstance;

    protected int currentPlaceableIndex;
    public PropPrototypeId currentlyPlacing;
    public float maxPlacementDistance = 10f;
    public float rotationAmount = 37;
    private const float rotateSpeed = 6f;

    protected WorkshopTooltip _workshopTooltip;
    private List<UIElements.VisualElement> _overrideTooltips;

    public override void ActivateMode()
    {
        Debug.Log(GetEnglishName() + " activated");
        base.ActivateMode();
        hologramInstance.GetComponentInChildren<HologramProp>().SpawnHologram(currentlyPlacing);

        // Built once per activation; TryOverrideTooltips returns this same list every frame and
        // refreshes its content first.
        _overrideTooltips = BuildOverrideTooltips();
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        hologramInstance.GetComponentInChildren<HologramProp>().DestroyHologram();
        OnDeactivateCleanup();

        _overrideTooltips = null;
        enabled = false;
    }

    /// <summary>
    /// Always true, so while active this mode's list replaces the HUD's normal tooltips.
    /// </summary>
    public override bool TryOverrideTooltips(out List<UIElements.VisualElement> tooltips)
    {
        UpdateOverrideTooltips();
        tooltips = _overrideTooltips;
        return true;
    }

    protected virtual List<UIElements.VisualElement> BuildOverrideTooltips()
    {
        _workshopTooltip = WorkshopTooltip.Create(currentlyPlacing);

        var list = new List<UIElements.VisualElement>();
        list.Add(_workshopTooltip);
        return list;
    }

    protected virtual void UpdateOverrideTooltips()
    {
        _workshopTooltip?.Update(currentlyPlacing, Constants.GetResearchThatUnlocks(currentlyPlacing));
    }

    public override bool ModeUpdate()
    {
        base.ModeUpdate();
        gameHud.ChangeRightClickPrompt("", true);
        gameHud.ChangeLeftClickPrompt("", true);
        gameHud.ChangeScrollWheelPrompt("", true);

        if (cameFromSuperTool)
        {
            gameHud.ChangeRightClickPrompt("Cancel", true);
        }

        var prototype = PropPrototypes.instance[currentlyPlacing];

        // Affordable when the inventory holds at least craftCost of the cost item, e.g. 3 held
        // against a cost of 3 passes.
        var hasReqItems = PiperMain.p.game.world.data.inventory.getCount(prototype.craftCostItemId) >= prototype.craftCost;

        var placement = Utils.GetAttachSurfaceAtCursor(maxPlacementDistance);
        OnPlacementUpdate(placement);

        bool customPlacementAllowed = true;
        string errorText = "";
        if (placement.valid)
        {
            customPlacementAllowed = IsPlacementAllowed(placement, out errorText);
            if (customPlacementAllowed)
            {
                float distance = Vector3.Distance(Camera.main.transform.position, placement.position);
                // A prop found by CheckPropUnderCursor within the camera-to-point distance lies in
                // front of the spot, so placement is refused as blocked.
                if (Utils.CheckPropUnderCursor(distance) != null)
                {
                    customPlacementAllowed = false;
                    errorText = "Placement blocked";
                }
            }
        }

        bool placementAllowed = placement.valid && hasReqItems && customPlacementAllowed;

        // Affordability is reported first; only an affordable item shows the custom or blocked
        // error text.
        string leftClickHint = hasReqItems
            ? (customPlacementAllowed ? "" : errorText)
            : "Can't afford";
        gameHud.ChangeLeftClickPrompt("Place", placementAllowed, leftClickHint);
        gameHud.SetCrosshairStyle(placementAllowed ? CrosshairStyle.None : CrosshairStyle.RedPlus);
        // The hologram tint ignores placement.valid, because invalid surfaces hide the hologram
        // further down.
        hologramInstance.GetComponentInChildren<HologramProp>().SetState(hasReqItems && customPlacementAllowed);

        // From a super tool, right click returns to mode 0 instead of placing.
        if (cameFromSuperTool && InputFixed.GetMouseButtonDown(1))
        {
            FindObjectOfType<InteractionModeSelector>().SkipToMode(0);
            return false;
        }

        //Not a free surface
        if (!placement.valid)
        {
            gameHud.ChangeLeftClickPrompt("Place", false, "Can't place here");
            hologramInstance.SetActive(false);
            return false;
        }

        gameHud.ChangeScrollWheelPrompt("Rotate", true);
        // Each unit of scroll adds rotateSpeed degrees, e.g. a scroll of 2 adds 12 degrees.
        rotationAmount += InputFixed.mouseScrollDelta.y * rotateSpeed;

        hologramInstance.SetActive(true);
        // Lifted 0.01 off the surface, aligned so its up axis follows the normal, then turned by
        // rotationAmount around that axis.
        hologramInstance.transform.position = placement.position + placement.normal * 0.01f;
        hologramInstance.transform.LookAt(placement.position + placement.normal); // point down vector away from surface
        hologramInstance.transform.Rotate(new Vector3(90, 0, 0));
        hologramInstance.transform.Rotate(new Vector3(0, rotationAmount, 0));
        hologramInstance.transform.localScale = Vector3.one; //reset scale incase of visual bugs

        if (!placementAllowed)
        {
            return false;
        }

        // Reached only when the surface is valid, the item is affordable and no rule blocked it;
        // returns true after dispatching.
        if (InputFixed.GetMouseButtonDown(0))
        {
            DispatchPlacement(placement);
            return true;
        }

        return false;
    }

    /** Override extra placement restrictions here for subclasses e.g. within rooms */
    protected virtual bool IsPlacementAllowed(Utils.PlacementInfo placement, out string reason)
    {
        reason = "";
        return true;
    }

    protected virtual void OnPlacementUpdate(Utils.PlacementInfo placement)
    {
    }

    protected virtual void OnDeactivateCleanup()
    {
    }

    /// <summary>
    /// Override to queue a different action; the default uses the hologram's Euler angles so the
    /// placed prop matches the preview.
    /// </summary>
    protected virtual void DispatchPlacement(Utils.PlacementInfo placement)
    {
        PiperMain.p.game.inputActionManager.add(new PlacePropWithCostData
        {
            propPrototypeId = currentlyPlacing,
            position = placement.position,
            eulerRotation = hologramInstance.transform.eulerAngles
        });
    }
}
