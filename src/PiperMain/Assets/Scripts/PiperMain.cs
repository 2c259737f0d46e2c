/*
 * Entry object of the game. Awake creates the prototype tables, the game and its world, the player
 * and the HUD, and turns every prop already in the scene into a world prop mapped back to its
 * object. Each frame, Update runs fixed-length ticks for the time that has passed. Then syncScene
 * brings scene objects in line with the world: it destroys objects of removed props, spawns
 * objects for new ones, and copies each prop's position and rotation onto its object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class PiperMain : MonoBehaviour
{
    public static PiperMain p;
    public Game game;
    /// <summary>
    /// Maps each world prop handle to its scene object; syncScene keeps this map in step with the
    /// allocated props.
    /// </summary>
    public Dictionary<PropHandle, PropBehaviour> behaviours = new Dictionary<PropHandle, PropBehaviour>();
    private float tickTime;

    private unsafe void Awake()
    {
        p = this;
        InventoryItemPrototypes.instance = new InventoryItemPrototypes();
        PropPrototypes.instance = new PropPrototypes();
        game = new Game();
        // Collected before the player and HUD are instantiated, so only objects already in the
        // scene become world props.
        PropBehaviour[] sceneProps = FindObjectsOfType<PropBehaviour>();
        game.playerObject = Instantiate(Resources.Load<FirstPersonController>("Player"));
        Instantiate(Resources.Load<UIDocument>("Hud"));

        World world = game.world;
        foreach (PropBehaviour behaviour in sceneProps)
        {
            PropHandle handle = world.props.allocate(new AllocatorContext());
            Prop* prop = world.get(handle);
            prop->prototypeId = behaviour.PropPrototypeId;
            prop->position = behaviour.transform.position;
            prop->eulerRotation = behaviour.transform.eulerAngles;
            writeEditorSettings(world, prop, behaviour);
            behaviour.propHandle = handle;
            behaviours[handle] = behaviour;
        }
        // A second pass, so visuals are reset only after every scene prop has its world prop and
        // handle.
        foreach (PropBehaviour behaviour in sceneProps)
            behaviour.resetVisualisation(false);
    }

    private static unsafe void writeEditorSettings(World world, Prop* prop, PropBehaviour behaviour)
    {
        // The first matching case wins, and these editor values are written before setupProp runs.
        switch (behaviour)
        {
            case CollectableItemBehavior collectable:
                // Only sector panels carry a sector; other collectables get None.
                prop->data.collectable = new CollectablePropData
                {
                    givenItem = collectable.editorOnly_givenItem,
                    amount = collectable.editorOnly_amount,
                    requiredId = collectable.editorOnly_requiredResearch,
                    sector = (collectable as SectorPanel)?._editorOnly_sectorId ?? SectorId.None
                };
                break;
            case RefreshableLootBehavior refreshable:
                prop->data.refreshable.givenItem = refreshable.editorOnly_itemGiven;
                prop->data.refreshable.maxAmount = refreshable.editorOnly_maxAmount;
                prop->data.refreshable.amountPerPull = refreshable.editorOnly_amountPerPull;
                // Sets the low maxAmount bits, one per unit: maxAmount 3 gives 0b111, or 7.
                prop->data.refreshable.collected = (1UL << refreshable.editorOnly_maxAmount) - 1;
                break;
            case DataPanelBehaviour dataPanel:
                prop->data.dataPanel = new DataPanelPropData
                {
                    researchId1 = dataPanel._editorOnly_researchId1,
                    researchId2 = dataPanel._editorOnly_researchId2,
                    researchId3 = dataPanel._editorOnly_researchId3
                };
                break;
            case TeleportPadBehavior telepad:
                prop->data.telepad.group = telepad.editorOnly_group;
                break;
            case DoorBehaviour door:
                prop->data.door.sector = door._editorOnly_sectorId;
                break;
        }

        PropLogic.setupProp(world, prop, new AllocatorContext());

        // Applied after setupProp; setStaticFluid walks the nodes and connection points the prop
        // has at that point.
        switch (behaviour)
        {
            case SourceSmallBehaviour source:
                setStaticFluid(world, prop, ConnectionPointType.Output, source.editorOnly_fluidType);
                break;
            case SourceSingleBehaviour source:
                setStaticFluid(world, prop, ConnectionPointType.Output, source.editorOnly_fluidType);
                break;
            case SourceMultiBehaviour source:
                setStaticFluid(world, prop, ConnectionPointType.Output, source.editorOnly_fluidType);
                break;
            case TeleportPadBehavior telepad:
                setStaticFluid(world, prop, ConnectionPointType.Input, telepad.editorOnly_fluidRequired);
                break;
            case StackableCrateBehaviour crate:
                prop->data.stackable.stackSize = crate._editorOnlyStartingStackSize;
                break;
        }
    }

    private static unsafe void setStaticFluid(World world, Prop* prop, ConnectionPointType direction, FluidPrototypeId fluid)
    {
        // Fixes the fluid on every connection point of the given direction across all of the
        // prop's nodes: outputs for sources, and the input a teleport pad requires.
        for (int i = 0; i < prop->nodeCount; i++)
        {
            Node* node = world.get(prop->getNode(i));
            for (int j = 0; j < node->connectionPointCount; j++)
            {
                ConnectionPoint* point = world.get(node->getConnectionPoint(j));
                if (point->connectionType == direction)
                    point->setStaticItemType(world, fluid);
            }
        }
    }

    private void Update()
    {
        tickTime += Time.deltaTime;
        float tickLength = 1f / Constants.TICKS_PER_SECOND;
        // Fixed-step loop: with a 0.05 s tick, a 0.12 s frame runs two ticks and carries 0.02 s to
        // the next frame, while a 0.03 s frame runs none.
        while (tickTime >= tickLength)
        {
            tickTime -= tickLength;
            game.tick();
        }
        syncScene();
    }

    // Keeps one live object per allocated prop, placed where the prop is, and lets each update its visuals.
    private unsafe void syncScene()
    {
        World world = game.world;
        Vector3 player = game.playerObject.transform.position;
        // Iterates a copy, because entries are removed from the dictionary inside the loop.
        foreach (var pair in behaviours.Where(pair => world.tryGet(pair.Key) == null).ToList())
        {
            behaviours.Remove(pair.Key);
            // Unity's null check skips objects already destroyed elsewhere. Deactivating first
            // takes the object out of the scene at once, because Destroy only completes at the end
            // of the frame.
            if (pair.Value)
            {
                pair.Value.gameObject.SetActive(false);
                Destroy(pair.Value.gameObject);
            }
        }

        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated)
                continue;
            PropHandle handle = prop->getHandleToSelf();
            if (!behaviours.TryGetValue(handle, out PropBehaviour behaviour))
            {
                // spawnProp places the new object itself, so the pose copy below is skipped.
                spawnProp(handle);
                continue;
            }
            behaviour.transform.position = prop->position;
            behaviour.transform.rotation = Quaternion.Euler(prop->eulerRotation);
            // Within 5 units (squared distance under 25) of a substrate maker or life support, the
            // matching goal flag is set, and |= keeps it set.
            if (((Vector3)prop->position - player).sqrMagnitude < 25f)
            {
                world.data.goalData.hasBeenToSubstrateMaker |= prop->prototypeId == PropPrototypeId.SubstrateMaker;
                world.data.goalData.hasBeenToLifeSupport |= prop->prototypeId == PropPrototypeId.LifeSupport;
            }
        }

        // Iterates a copy, so the dictionary can change while visuals update.
        foreach (PropBehaviour behaviour in behaviours.Values.ToList())
            behaviour.updateVisualisation();
    }

    public unsafe void spawnProp(PropHandle handle)
    {
        Prop* prop = game.world.get(handle);
        PropBehaviour behaviour = Instantiate(PropPrototypes.instance[prop->prototypeId].prefab);
        behaviour.transform.position = prop->position;
        behaviour.transform.rotation = Quaternion.Euler(prop->eulerRotation);
        behaviour.propHandle = handle;
        behaviours[handle] = behaviour;
        behaviour.resetVisualisation(true);
    }
}
