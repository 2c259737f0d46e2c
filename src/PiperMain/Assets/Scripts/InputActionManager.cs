/*
 * Queues player actions between ticks and applies them at the start of the next tick, in the order
 * they were queued. applyAll matches each boxed action by its struct type, looks up the prop it
 * names, and calls the matching world or prop logic. An action whose prop is gone, and a type with
 * no case, are dropped silently. The queue is emptied afterwards.
 */
using System.Collections.Generic;

public class InputActionManager
{
    // Queued player actions (the …Data structs, boxed), applied at the next tick.
    public readonly List<object> pending = new List<object>();

    /// <summary>
    /// The struct is boxed into the list, and the constraint keeps reference types out.
    /// </summary>
    public void add<T>(T action) where T : struct
    {
        pending.Add(action);
    }

    public unsafe void applyAll(World world)
    {
        foreach (object action in pending)
        {
            // Declared per action, so a previous action's prop never carries over.
            Prop* prop = null;
            // Stores the found prop in prop as a side effect, so a case guard that calls find
            // leaves prop ready for that case's body.
            Prop* find(PropNetworkIdentifier id) => prop = world.tryGet(id.propHandle, id.propPrototypeId);

            switch (action)
            {
                case CollectCollectableData a when find(a.prop) != null:
                    WorldLogic.collectCollectable(world, prop);
                    break;
                case CollectPartData a when find(a.prop) != null:
                    WorldLogic.collectPart(world, prop, a.partIndex);
                    break;
                // An index outside the prototype's upgrade slots drops the action.
                case SetPropUpgradeSlotData a when find(a.prop) != null && a.index >= 0 &&
                                                   a.index < PropPrototypes.instance[prop->prototypeId].upgradeSlots.Count:
                    PropLogic.trySetUpgradeSlot(world, prop, a.index, a.upgraded);
                    break;
                // Only negative slot indices are rejected here.
                case SlotCrafterSlotInteractionData a when find(a.prop) != null && a.slotIndex >= 0:
                    PropLogic.trySlotCrafterSlotInteract(world, prop, a.slotIndex);
                    break;
                case SlotCrafterSuperSlotInteractionData a when find(a.prop) != null:
                    // Runs the single-slot interaction on each slot in order, from 0 to slotCount
                    // minus 1.
                    for (int i = 0; i < prop->data.slotCrafter.slotCount; i++)
                        PropLogic.trySlotCrafterSlotInteract(world, prop, i);
                    break;
                case SlotCrafterChangeRecipeData a when find(a.prop) != null:
                    PropLogic.trySetSlotCrafterRecipe(world, prop, a.recipe);
                    break;
                // Actions that name no prop are applied without any lookup.
                case BuyItemData a:
                    WorldLogic.buyItem(world, a.itemToBuy);
                    break;
                case InsertMakerInputData a when find(a.prop) != null:
                    WorldLogic.insertMakerInput(world, prop);
                    break;
                case CollectMakerOutputData a when find(a.prop) != null:
                    PropLogic.tryCollectItems(world, prop);
                    break;
                case CollectUnpackerOutletData a when find(a.prop) != null:
                    WorldLogic.collectUnpackerOutlet(world, prop);
                    break;
                case CollectSubstrateData:
                    WorldLogic.collectSubstrate(world);
                    break;
                case PlacePropWithCostData a:
                    WorldLogic.tryPlaceProp(world, a.propPrototypeId, a.position, a.eulerRotation);
                    break;
                case PlaceResearchNodeData a:
                    WorldLogic.tryPlaceResearchNode(world, a.researchId, a.position, a.eulerRotation);
                    break;
                case MovePropData a when find(a.prop) != null:
                    WorldLogic.moveProp(world, prop, a.position, a.eulerRotation);
                    break;
                case RemovePropWithCraftCostRefundData a when find(a.prop) != null:
                    WorldLogic.removePropWithRefund(world, prop);
                    break;
                case DisintegratePropData a when find(a.prop) != null:
                    WorldLogic.disintegrate(world, prop);
                    break;
                case PropFromStackData a when find(a.sourceStack) != null:
                    WorldLogic.splitStack(world, prop, a.amount, a.position, a.eulerRotation);
                    break;
                // Both stacks must exist. prop holds the target, found with its prototype check,
                // while the source is fetched by its handle.
                case StackToStackData a when find(a.targetStack) != null && a.sourceStack.tryGet(world) != null:
                    WorldLogic.mergeStack(world, world.get(a.sourceStack.propHandle), prop, a.amount);
                    break;
            }
        }
        // Emptied after the loop, so each queued action is applied at most once.
        pending.Clear();
    }
}
