/*
 * Move mode lets the player pick up a movable prop, preview it as a hologram on the surface under
 * the cursor, and move it there, or take units off a stack and place them as a new prop or drop
 * them onto another matching stack. ModeUpdate runs one frame of a two-state loop keyed on
 * selectedSomething. When nothing is held, it shows hover prompts, runs hold-to-delete on the
 * right button and grabs on left click. When something is held, it handles cancel, stack-target
 * detection and surface placement. World changes are queued as actions on inputActionManager, and
 * after each commit or cancel the hold fields are reset so the next frame starts in the picking
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using UIElements = UnityEngine.UIElements;

public class MoveObjectInteraction : InteractionMode
{
    /// <summary>
    /// Kept as a network identifier rather than a pointer, so ModeUpdate can check each frame
    /// through tryGet whether the moved prop still exists.
    /// </summary>
    private PropNetworkIdentifier currentlyMoving;

    /// <summary>
    /// Reach for both picking and placing; the base interactDistance is only used here by
    /// ObjectOfInterestUnderCursor.
    /// </summary>
    public float interactionRange = 10;

    /// <summary>
    /// Passed to distanceVisuals.Update; stays null during stack grabs and is only set on the
    /// in-mode click path.
    /// </summary>
    private PropBehaviour _movingPropBehaviour = null; //for rendering distances while moving

    /// <summary>
    /// Switches ModeUpdate between its picking and placing branches, and makes TryOverrideTooltips
    /// hide all tooltips while true.
    /// </summary>
    private bool selectedSomething;
    /// <summary>
    /// Yaw in degrees applied after surface alignment; it accumulates scroll input and is not reset
    /// between moves.
    /// </summary>
    public float rotationAmount = 37;
    /// <summary>
    /// Degrees per unit of scroll delta, e.g. a scroll of 1 turns the hologram by 6 degrees.
    /// </summary>
    private const float rotateSpeed = 6f;
    public GameObject movedPropPrefab;
    public GameObject stackingPropPrefab;
    /// <summary>
    /// Draws placement-distance feedback and judges IsPlacementAllowed; it is cleaned up whenever a
    /// hold ends or the surface is invalid.
    /// </summary>
    public PropPlacementDistanceVisuals distanceVisuals;

    /// <summary>
    /// Looked up per prototype when a hold starts; stays null when Constants.propPlacementSettings
    /// has no entry for it.
    /// </summary>
    private PropPlacementSettings _settings = null;

    // Stack grab state (for lifting an item out of a stackable)
    private bool _isStackGrab;
    /// <summary>
    /// While _isStackGrab is set, this identifier is the one checked for existence each frame
    /// instead of currentlyMoving.
    /// </summary>
    private PropNetworkIdentifier _sourceStackIdentifier;
    private PropPrototypeId _stackGrabPrototype;
    /// <summary>
    /// Set at grab time and clamped to between 1 and the source stack size; sent as the amount in
    /// both stack actions.
    /// </summary>
    private byte _stackGrabAmount;

    // Hold-to-delete state (shift+right-click)
    private const float deleteHoldTime = 1.5f;
    /// <summary>
    /// Divided by deleteHoldTime for crosshair progress, e.g. 0.75 s held shows 0.5.
    /// </summary>
    private float _deleteHoldTimer;
    /// <summary>
    /// Null when no delete hold is running; pointing at another movable or releasing the right
    /// button cancels the hold.
    /// </summary>
    private IAmMovable _deleteHoldTarget;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "move-mode";
    }

    public override string GetEnglishName()
    {
        return "Move Machine mode";
    }

    /// <summary>
    /// A shared empty list, so holding something hides every tooltip without building a new list
    /// each frame.
    /// </summary>
    private static readonly List<UIElements.VisualElement> noTooltips = new();

    public override bool TryOverrideTooltips(out List<UIElements.VisualElement> tooltips)
    {
        if (selectedSomething)
        {
            tooltips = noTooltips;
            return true;
        }

        tooltips = null;
        return false;
    }

    public override TooltipRequestTags RequestedTooltipTags => TooltipRequestTags.PropRefund;

    private void Awake()
    {
        // Gives the distance visuals this mode's transform before any Update or Cleanup call.
        distanceVisuals.Initialize(transform);
    }

    private GameObject _activeHologram;
    private HologramProp _activeHologramProp;
    private HologramStack _activeHologramStack;

    /// <summary>
    /// Drops any previous hologram first, so at most one exists; _activeHologramStack is set only
    /// for stack grabs, so it is used only on stack-grab paths.
    /// </summary>
    private void CreateHologram(PropPrototypeId prototypeId, bool forStack)
    {
        DestroyActiveHologram();
        GameObject prefab = forStack ? stackingPropPrefab : movedPropPrefab;
        _activeHologram = Instantiate(prefab, transform);
        _activeHologramProp = _activeHologram.GetComponentInChildren<HologramProp>();
        _activeHologramStack = forStack ? _activeHologram.GetComponentInChildren<HologramStack>() : null;
        _activeHologramProp.SpawnHologram(prototypeId);
    }

    /// <summary>
    /// Works when no hologram exists and always clears all three references, which later null
    /// checks rely on.
    /// </summary>
    private void DestroyActiveHologram()
    {
        if (_activeHologram != null)
            Destroy(_activeHologram);
        _activeHologram = null;
        _activeHologramProp = null;
        _activeHologramStack = null;
    }

    /// <summary>
    /// Besides the base HUD reset, drops any held item, running delete hold and highlight, so the
    /// next activation starts in the picking state.
    /// </summary>
    public override void DeactivateMode()
    {
        base.DeactivateMode();
        selectedSomething = false;
        DestroyActiveHologram();
        distanceVisuals.Cleanup();

        _deleteHoldTarget = null;
        _deleteHoldTimer = 0;
        _isStackGrab = false;
        _stackGrabAmount = 0;
        gameHud.ClearCrosshairProgress();
        ChangeHighlight(null);
    }

    /// <summary>
    /// Reuses the player controller's raycast hits instead of casting again; returns null when
    /// there is no hit, the first hit is beyond interactionRange, or its transform has no
    /// IAmMovable.
    /// </summary>
    IAmMovable CheckMovableEndUnderCursor()
    {
        FirstPersonController p = PiperMain.p.game.playerObject;
        if (p.raycastHitsCount == 0)
        {
            return null;
        }

        RaycastHit hit = p.raycastHits[0];

        if (hit.distance > interactionRange)
        {
            return null;
        }

        return hit.transform.GetComponent<IAmMovable>();
    }


    /// <summary>
    /// Resolves the handle to a network identifier, enters the holding state, spawns a plain
    /// hologram for the prototype and loads its placement settings.
    /// </summary>
    public unsafe void StartMovingPropByHandle(PropHandle handle)
    {
        currentlyMoving = new PropNetworkIdentifier(PiperMain.p.game.world.get(handle));
        selectedSomething = true;
        CreateHologram(currentlyMoving.propPrototypeId, false);
        Constants.propPlacementSettings.TryGetValue(currentlyMoving.propPrototypeId, out _settings);
    }

    /// <summary>
    /// Only refreshes the highlight while nothing is held; the grab paths clear it, so it stays off
    /// during placement.
    /// </summary>
    public override void UpdateHighlight()
    {
        if (!selectedSomething)
        {
            IAmMovable movableUnderCursor = CheckMovableEndUnderCursor();
            ChangeHighlight(movableUnderCursor?.GetGameObject());
        }
    }

    /// <summary>
    /// Returns true only on frames where a click grabbed something or cancelled a hold; committed
    /// placements, stack drops and deletions return false.
    /// </summary>
    public override unsafe bool ModeUpdate()
    {
        base.ModeUpdate();
        
        // Prompts are cleared first each frame, so a branch that sets none leaves them empty.
        gameHud.ChangeLeftClickPrompt("", true);
        gameHud.ChangeRightClickPrompt("", true);

        // Check if item still exists 
        if (selectedSomething && (_isStackGrab ? _sourceStackIdentifier : currentlyMoving).tryGet(PiperMain.p.game.world) == null)
        {
            // The source vanished (the stack for a stack grab, otherwise the moved prop), so the
            // hold is dropped without queuing any action.
            selectedSomething = false;
            _isStackGrab = false;
            DestroyActiveHologram();
            distanceVisuals.Cleanup();
            return false;
        }

        if (!selectedSomething)
        {
            // Attempting to select a new item to move
            if (cameFromSuperTool)
            {
                // Deconstruct tool enemy, etc switches to deconstruct sub mode here
                FindObjectOfType<InteractionModeSelector>().SkipToMode(0);
            }

            IAmMovable movableUnderCursor = CheckMovableEndUnderCursor();
            // Set when a delete hold is cancelled this frame; it stops a new hold from starting in
            // that same frame.
            bool clearDeleteDelay = false;

            // Cancel shift+right-click delete hold if conditions are no longer met
            if (_deleteHoldTarget != null)
            {
                // Cancels when the cursor moved to another movable (or to nothing) or the right
                // button is no longer down.
                if (movableUnderCursor != _deleteHoldTarget || !InputFixed.GetMouseButton(1))
                {
                    _deleteHoldTarget = null;
                    _deleteHoldTimer = 0;
                    gameHud.ClearCrosshairProgress();
                    clearDeleteDelay = true;
                }
            }

            if (movableUnderCursor != null)
            {
                World world = PiperMain.p.game.world;
                PropHandle propHandle = movableUnderCursor.GetHandle();
                // Reads the prototype through the world's Prop pointer to label both prompts.
                PropPrototypeId prototypeId = world.get(propHandle)->prototypeId;

                // Stack grab zones take units off the stack instead of moving the whole prop.
                bool isStackGrab = movableUnderCursor is IAmStackGrabZone;
                string moveText = isStackGrab ? "Take from stack" : $"Move ({prototypeId})";
                gameHud.ChangeLeftClickPrompt(moveText, true, "");

                bool allowRemove = movableUnderCursor.CanBeDeletedViaMove();

                if (allowRemove)
                {
                    string objectName = PropPrototypes.instance[prototypeId].name;
                    gameHud.ChangeRightClickPrompt("Remove " + objectName, true, "", true);

                    // Start hold-to-delete when right-clicking a valid deletable target
                    if (_deleteHoldTarget == null && !clearDeleteDelay && InputFixed.GetMouseButtonDown(1))
                    {
                        _deleteHoldTarget = movableUnderCursor;
                        _deleteHoldTimer = 0;
                    }

                    // Update hold-to-delete progress
                    if (_deleteHoldTarget == movableUnderCursor)
                    {
                        // Accumulates frame time; at 60 fps about 90 frames reach the 1.5 s
                        // threshold.
                        _deleteHoldTimer += Time.deltaTime;
                        gameHud.SetCrosshairProgress(_deleteHoldTimer / deleteHoldTime);

                        if (_deleteHoldTimer >= deleteHoldTime)
                        {
                            // Delete fully completed - remove and refund
                            PiperMain.p.game.inputActionManager.add(new RemovePropWithCraftCostRefundData
                            {
                                prop = new PropNetworkIdentifier(Utils.getPropBehaviour(movableUnderCursor.GetGameObject().transform))
                            });
                            // Clearing the target right after queuing stops the removal from being
                            // queued again on the next frame.
                            _deleteHoldTarget = null;
                            _deleteHoldTimer = 0;
                            gameHud.ClearCrosshairProgress();
                        }
                    }
                }

                if (InputFixed.GetMouseButtonDown(0))
                {
                    // Clicked: Grab prop if possible, and render hologram
                    if (isStackGrab)
                    {
                        Prop* sourceProp = world.get(propHandle);
                        _sourceStackIdentifier = new PropNetworkIdentifier(sourceProp);
                        _stackGrabPrototype = sourceProp->prototypeId;
                        int grabIndex = ((IAmStackGrabZone)movableUnderCursor).GetGrabIndex();
                        // Takes units from the grab index up to the top. With stackSize 5: index 1
                        // gives 5 (the whole stack, the interface default), index 3 gives 3, and
                        // index 7 gives -1, clamped to 1.
                        _stackGrabAmount = (byte)Mathf.Clamp(sourceProp->data.stackable.stackSize - grabIndex + 1, 1, sourceProp->data.stackable.stackSize);
                        _isStackGrab = true;
                        selectedSomething = true;
                        CreateHologram(_stackGrabPrototype, true);
                        Constants.propPlacementSettings.TryGetValue(_stackGrabPrototype, out _settings);
                    }
                    else
                    {
                        //not yet selected
                        _movingPropBehaviour = Utils.getPropBehaviour(movableUnderCursor.GetGameObject().transform);
                        StartMovingPropByHandle(propHandle);
                    }
                    // Clears the highlight and any delete hold so nothing from the picking state
                    // carries into the holding state.
                    ChangeHighlight(null);
                    _deleteHoldTarget = null;
                    _deleteHoldTimer = 0;
                    gameHud.ClearCrosshairProgress();
                    
                    //bypass attempting to place
                    return true;
                }
            }
            
            // Reached when no grab happened this frame; a null movable clears the highlight.
            ChangeHighlight(movableUnderCursor?.GetGameObject());
            return false;
        }

        // Currently holding item: let player choose a location
        if (selectedSomething)
        {
            gameHud.ChangeRightClickPrompt("Cancel placement", true);

            // Cancel move or stack grab
            if (InputFixed.GetMouseButtonDown(1))
            {
                // Cancel queues nothing: the prop or stack never left its place, only the preview
                // is discarded.
                selectedSomething = false;
                _movingPropBehaviour = null;
                _isStackGrab = false;
                _stackGrabAmount = 0;
                DestroyActiveHologram();
                distanceVisuals.Cleanup();

                ChangeHighlight(null);
                return true;
            }

            // Stack target detection: while stack-grabbing, hovering a stackable
            // with the same prototype + free space + different identity swaps the
            // hologram preview onto that stack so the player can drop items in directly.
            StackableCrateBehaviour stackTarget = null;
            // Set when a matching stack is hovered but lacks room; that frame then neither stacks
            // nor places on a surface.
            bool stackTargetFull = false;
            if (_isStackGrab)
            {
                FirstPersonController p = PiperMain.p.game.playerObject;
                if (p.raycastHitsCount > 0 && p.raycastHits[0].distance <= interactionRange)
                {
                    IAmMovable hit = p.raycastHits[0].transform.GetComponent<IAmMovable>();
                    // A valid stack target must be stackable with a StackableCrateBehaviour and a
                    // non-null handle, must resolve in the world, must share the grabbed prototype
                    // and must not be the source stack itself.
                    StackableCrateBehaviour stackable = (hit != null && hit.isStackable)
                        ? hit.GetGameObject().GetComponent<StackableCrateBehaviour>()
                        : null;
                    if (stackable != null && !stackable.propHandle.Equals(PropHandle.Null))
                    {
                        World world = PiperMain.p.game.world;
                        Prop* targetProp = world.tryGet(stackable.propHandle);
                        Prop* sourceProp = _sourceStackIdentifier.tryGet(world);
                        if (targetProp != null && sourceProp != null
                            && targetProp->prototypeId == _stackGrabPrototype
                            && !stackable.propHandle.Equals(sourceProp->getHandleToSelf()))
                        {
                            // Room check, e.g. a target holding 3 of max 5 accepts a grab of 2 but
                            // not 3.
                            if (targetProp->data.stackable.stackSize + _stackGrabAmount <= targetProp->data.stackable.maxStackSize)
                            {
                                stackTarget = stackable;
                            }
                            else
                            {
                                stackTargetFull = true;
                            }
                        }
                    }
                }
            }

            if (stackTarget != null)
            {
                // Fetched again here; a size of 0 is used if the target no longer resolves.
                Prop* targetProp = PiperMain.p.game.world.tryGet(stackTarget.propHandle);
                int targetStackSize = targetProp != null ? targetProp->data.stackable.stackSize : 0;
                _activeHologram.SetActive(true);
                _activeHologram.transform.position = stackTarget.transform.position;
                _activeHologram.transform.rotation = stackTarget.transform.rotation;
                // The preview starts at the target's current size and spans the grabbed amount,
                // whereas free placement starts it at 0.
                _activeHologramStack.SetVisibleRange(targetStackSize, _stackGrabAmount);
                _activeHologramProp.SetState(true);
                gameHud.ChangeLeftClickPrompt("Stack", true, "");

                if (InputFixed.GetMouseButtonDown(0))
                {
                    // The action is queued only if the target still resolves, but the hold is
                    // reset either way.
                    if (targetProp != null)
                    {
                        PiperMain.p.game.inputActionManager.add(new StackToStackData
                        {
                            sourceStack = _sourceStackIdentifier,
                            targetStack = new PropNetworkIdentifier(targetProp),
                            amount = _stackGrabAmount
                        });
                    }

                    distanceVisuals.Cleanup();
                    ChangeHighlight(null);
                    currentlyMoving = default;
                    _movingPropBehaviour = null;
                    _isStackGrab = false;
                    _stackGrabAmount = 0;
                    DestroyActiveHologram();
                    selectedSomething = false;
                }
            }
            else if (stackTargetFull)
            {
                // The hologram is hidden but the hold continues, so the player can aim elsewhere.
                _activeHologram.SetActive(false);
                gameHud.ChangeLeftClickPrompt("Stack", false, "Not enough space in stack");
            }
            else
            {
                // Free placement on the surface under the cursor, within interactionRange.
                var placement = Utils.GetAttachSurfaceAtCursor(interactionRange);
                if (!placement.valid)
                {
                    // An invalid surface hides the preview and distance visuals but keeps the
                    // hold.
                    distanceVisuals.Cleanup();
                    _activeHologram.SetActive(false);
                    gameHud.ChangeLeftClickPrompt("Place", false, "Can't place here");
                    return false;
                }

                distanceVisuals.Update(placement.position, placement.normal, _settings, _movingPropBehaviour);
                bool doesPlacementFitReqs = distanceVisuals.IsPlacementAllowed(placement.position, _settings, out string errorText);

                // Scrolling rotates only in this branch, never while hovering a stack target.
                rotationAmount += InputFixed.mouseScrollDelta.y * rotateSpeed;

                _activeHologram.SetActive(true);
                // Lifted 0.01 along the normal; LookAt aims forward along the normal, the 90
                // degree X turn swings the up axis onto it, and rotationAmount then spins around
                // it.
                _activeHologram.transform.position = placement.position + placement.normal * 0.01f;
                _activeHologram.transform.LookAt(placement.position + placement.normal);
                _activeHologram.transform.Rotate(new Vector3(90, 0, 0));
                _activeHologram.transform.Rotate(new Vector3(0, rotationAmount, 0));
                if (_isStackGrab)
                {
                    _activeHologramStack.SetVisibleRange(0, _stackGrabAmount);
                }
                _activeHologramProp.SetState(doesPlacementFitReqs);
                HologramInInteractionRange();

                // Empty when allowed; otherwise the distance visuals' error text, falling back to
                // "Can't place here" when that text is empty.
                string leftClickHint = doesPlacementFitReqs ? "" : (errorText.Length > 0 ? errorText : "Can't place here");
                gameHud.ChangeLeftClickPrompt("Place", doesPlacementFitReqs, leftClickHint);

                if (!doesPlacementFitReqs)
                {
                    return false;
                }

                // Place item
                if (InputFixed.GetMouseButtonDown(0))
                {
                    // A stack grab creates a new prop from the stack's units, while a plain move
                    // relocates the existing prop; both use the hologram's final Euler angles.
                    if (_isStackGrab)
                    {
                        PiperMain.p.game.inputActionManager.add(new PropFromStackData
                        {
                            sourceStack = _sourceStackIdentifier,
                            position = placement.position,
                            eulerRotation = _activeHologram.transform.eulerAngles,
                            amount = _stackGrabAmount
                        });
                    }
                    else
                    {
                        PiperMain.p.game.inputActionManager.add(new MovePropData
                        {
                            prop = currentlyMoving,
                            position = placement.position,
                            eulerRotation = _activeHologram.transform.eulerAngles
                        });
                    }

                    // Same reset as after a stack drop, returning to the picking state on the next
                    // frame.
                    distanceVisuals.Cleanup();
                    ChangeHighlight(null);
                    currentlyMoving = default;
                    _movingPropBehaviour = null;
                    _isStackGrab = false;
                    _stackGrabAmount = 0;
                    DestroyActiveHologram();
                    selectedSomething = false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Measures from this mode's transform to the hologram; false when no hologram exists.
    /// </summary>
    bool HologramInInteractionRange()
    {
        if (_activeHologram == null)
        {
            return false;
        }

        Vector3 fpcPosition = transform.position;
        return (Vector3.Distance(fpcPosition, _activeHologram.transform.position) < interactionRange);
    }
    
    /// <summary>
    /// True only when the first hit is within interactDistance (not interactionRange) and its
    /// IAmMovable answers isSuperAccessable, which returns false unless an implementer overrides
    /// it.
    /// </summary>
    public override bool ObjectOfInterestUnderCursor()
    {
        FirstPersonController p = PiperMain.p.game.playerObject;

        return (p.raycastHitsCount > 0 &&
                p.raycastHits[0].distance <= interactDistance &&
                p.raycastHits[0].collider.GetComponent<IAmMovable>() != null &&
                p.raycastHits[0].collider.GetComponent<IAmMovable>().isSuperAccessable());
    }
}
