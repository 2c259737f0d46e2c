/*
 * Builds and animates the on-screen objectives log from live world state. Each update, while no
 * transition is running, `updateInner` hides every pooled quest item and walks the quest methods
 * in a fixed order; the first one that returns true sets the heading and fills items through
 * `addQuestItem`. Each quest method also advances `mainQuestStage` when its goal is met, so later
 * calls skip it. `update` compares the heading before and after this pass: it either reveals the
 * log for the first time or runs a timed cross-fade. It also drives the music state from the
 * `musicStarted` flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UIElements;

public class QuestLogElement : VisualElement
{
    public new class UxmlFactory : UxmlFactory<QuestLogElement> { }
    
    /// <summary>
    /// Single DOTween sequence shared by the reveal and cross-fade animations; each of those kills
    /// it before building a new one, so only one runs at a time.
    /// </summary>
    private Sequence _tween;
    /// <summary>
    /// Tracks the toggle direction for `ToggleVisibility`; it starts false, so the first toggle
    /// shows the log.
    /// </summary>
    private bool visible;
    /// <summary>
    /// Set while a cross-fade runs; `update` skips quest evaluation until the sequence's last
    /// callback clears it.
    /// </summary>
    private bool _isTransitioning;
    private World world => PiperMain.p.game.world;
    
    private Label heading;
    private Label substrateProgressLabel;
    private Label machineMakerProgressLabel;
    
    /// <summary>
    /// Pool of item elements that grows on demand and is never shrunk; unused entries are hidden,
    /// not removed.
    /// </summary>
    private List<QuestItemElement> questItems = new List<QuestItemElement>();
    /// <summary>
    /// Next pool slot `addQuestItem` will fill; `updateInner` resets it to 0 each pass.
    /// </summary>
    private int questItemsIndex;

    public bool shouldShowSubstrateProgress = false;
    public bool shouldShowLifeSupportProgress = false;

    private void SetHeading(string text)
    {
        heading.text = text.ToUpper();
    }
    
    /// <summary>
    /// Only moves the stage forward when it still equals `fromStage`, so repeated calls on later
    /// frames cannot skip stages. For example, at stage 0, calling with 0 sets it to 1, and a
    /// second call with 0 does nothing.
    /// </summary>
    private void AdvanceMainQuestStage(int fromStage)
    {
        if (world.data.goalData.mainQuestStage == fromStage)
        {
            world.data.goalData.mainQuestStage = fromStage + 1;
        }
    }
    
    /// <summary>
    /// Rebuilt on every evaluation pass: `updateInner` clears it and `questOpenHackSpikeDoor` may
    /// set it again.
    /// </summary>
    public bool musicStarted = false;
    
    public QuestLogElement()
    {
        var objectiveHeading = new Label("OBJECTIVES");
        objectiveHeading.AddToClassList("objectives-header");
        Add(objectiveHeading);
        // The heading starts empty; `update` treats a change from empty to non-empty as the moment
        // the log first appears.
        heading = new Label("") { name = "quest-heading" };
        heading.AddToClassList("hudtext-large-bold");
        Add(heading);
        _tween = DOTween.Sequence();
        
        // The log starts hidden; `ToggleVisibility` brings it on screen.
        this.AddToClassList("offscreen");
    }
    
    
    void addQuestItem(string title, string description = "", bool completed = false)
    {
        // Creates a new element only when the pass needs more items than earlier passes did;
        // otherwise the existing slot is reused.
        if (questItemsIndex >= questItems.Count)
        {
            var item = new QuestItemElement();
            questItems.Add(item);
            Add(item);
        }
        
        var questItem = questItems[questItemsIndex];
        questItem.title = title;
        questItem.description = description;
        questItem.setCompleted(completed);
        // Re-shows the slot, which `updateInner` hid at the start of the pass.
        questItem.style.display = DisplayStyle.Flex;

        questItemsIndex++;
    }

    // Quest 1 - open 3 hackspike doors
    bool questOpenHackSpikeDoor()
    {
        // Counts open doors in any sector; music starts once more than 3 are open, whatever the
        // quest stage.
        var count = getOpenedHackSpikeDoorCount();
        if (count > 3) musicStarted = true;

        if (world.data.goalData.mainQuestStage > 0) return false;

        // With 3 or more doors open, this stage is finished: the stage advances and control falls
        // through to the next quest.
        if (count > 2)
        {
            AdvanceMainQuestStage(0);
            return false;
        }

        SetHeading("Waking up");

        addQuestItem("Leave the cryogenic storage room", "", count > 0);
        addQuestItem("Pass through decontamination", "", ShowerBypassed());
        return true;
    }
    
    // Quest 2 - open the service hatches and build 4 pipe connections
    bool questReplaceBrokenPipes()
    {
        // Completes when all 4 pipe nodes counted by `PipePuzzleCount` are satisfied.
        if (world.data.goalData.mainQuestStage > 1) return false;

        if (PipePuzzleCount() == 4)
        {
            AdvanceMainQuestStage(1);
            return false;
        }

        getOpenedHackSpikeDoorCount();

        SetHeading("Escape the Hab");

        addQuestItem($"Open service hatches ({HabHatchesOpened()}/5)", "", HabHatchesOpened() > 4);
        addQuestItem($"Build pipe connections ({PipePuzzleCount()}/4)", "", PipePuzzleCount() == 4);
        return true;
    }

    /// <summary>
    /// Counts collected parts across the hab panels: part 0 on four panel types and part 1 on
    /// `HabPanel4`. The quest text expects a total of 5.
    /// </summary>
    private unsafe int HabHatchesOpened()
    {
        var count = 0;
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated)
            {
                if (slab->prototypeId == PropPrototypeId.HabPanel1 ||
                    slab->prototypeId == PropPrototypeId.HabPanel2 ||
                    slab->prototypeId == PropPrototypeId.HabPanel3 ||
                    slab->prototypeId == PropPrototypeId.HabPanel8)
                {
                    if (slab->data.multiPart.getCollected(0)) count++;
                }

                if (slab->prototypeId == PropPrototypeId.HabPanel4)
                {
                    if (slab->data.multiPart.getCollected(1)) count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// True as soon as any allocated `HabPanel5` slab has upgrade slot 0 set.
    /// </summary>
    private unsafe bool ShowerBypassed()
    {
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated && slab->prototypeId == PropPrototypeId.HabPanel5 && slab->getUpgraded(0))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Adds up satisfied nodes 0 to 3 over every allocated `HabPanel3`, giving 4 when one such
    /// panel has all four satisfied.
    /// </summary>
    private unsafe int PipePuzzleCount()
    {
        var count = 0;
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated && slab->prototypeId == PropPrototypeId.HabPanel3)
            {
                for (var i = 0; i < 4; i++)
                {
                    if (world.get(slab->getNode(i))->satisfied) count++;
                }
            }
        }
        return count;
    }

    // Quest 3 - go to the substrate maker and take the substrate
    bool questGoToSubstrateMaker()
    {
        if (world.data.goalData.mainQuestStage > 2) return false;

        // Needs both the visit flag and the substrate having been seen in the inventory before the
        // stage advances.
        if (world.data.goalData.hasBeenToSubstrateMaker && world.data.inventory.getSeen(InventoryItemPrototypeId.Substrate))
        {
            AdvanceMainQuestStage(2);
            return false;
        }
        
        
        SetHeading("Unlock tech");

        addQuestItem("Go to the substrate maker", "", world.data.goalData.hasBeenToSubstrateMaker);
        addQuestItem("Take the Tech Substrate", "", world.data.inventory.getSeen(InventoryItemPrototypeId.Substrate));
        return true;
    }

    // For quest purposes: count the opened doors, optionally within one sector
    unsafe int getOpenedHackSpikeDoorCount(SectorId neededSector = SectorId.None)
    {
        int doorsOpen = 0;
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated)
            {
                switch (slab->prototypeId)
                {
                    case PropPrototypeId.DoorSingleItem:
                    case PropPrototypeId.DoorMaint:
                    case PropPrototypeId.DoorGarageItem:
                    case PropPrototypeId.DoorHatch:
                    case PropPrototypeId.DoorSingleGlass:
                    case PropPrototypeId.DoorTriplePanel:
                        if (slab->data.door.doorOpen)
                        {
                            if (neededSector == SectorId.None || slab->data.door.sector == neededSector)
                                doorsOpen++;
                        }

                        break;
                }

                
            }
        }

        return doorsOpen;
    }
    
    /// <summary>
    /// Same count, limited to the `DoorGarageItem` prototype.
    /// </summary>
    unsafe int getOpenedGarageDoorCount(SectorId neededSector = SectorId.None)
    {
        int doorsOpen = 0;
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated)
            {
                if (slab->prototypeId == PropPrototypeId.DoorGarageItem)
                {
                    if (slab->data.door.doorOpen)
                    {
                        if (neededSector == SectorId.None || slab->data.door.sector == neededSector)
                            doorsOpen++;
                    }
                }

                
            }
        }

        return doorsOpen;
    }

    // Quest 4 - build a research node, overclock the substrate maker and research vent deconstruction
    bool questExplore()
    {
        if (world.data.goalData.mainQuestStage > 3) return false;

        // Only the final research item decides completion; the earlier items are shown as progress
        // only.
        if (world.data.researchData.getUnlocked(ResearchId.VentDeconstruction))
        {
                AdvanceMainQuestStage(3);
                return false;
        }

        SetHeading("The second Substrate");

        addQuestItem("Find Data Bypass", "", AnyDataPanelUpgraded());
        addQuestItem("Build a Research node", "", AnyResearchNodeBuilt());
        addQuestItem("Research machine modification", "Make sure to insert a Substrate.", world.data.researchData.getUnlocked(ResearchId.MachineModification));
        addQuestItem("Overclock the substrate maker", "Each overclocker that is connected will speed up the process of making a Substrate.", getSatisfiedOverclockers() > 0);
        addQuestItem("Research Vent Deconstruction", "",
            world.data.researchData.getUnlocked(ResearchId.VentDeconstruction));
        return true;
    }
    
    unsafe bool AnyDataPanelUpgraded()
    {
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated && slab->prototypeId == PropPrototypeId.DataPanel && slab->getUpgraded(0))
                return true;
        }
        return false;
    }

    unsafe bool AnyResearchNodeBuilt()
    {
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated && slab->prototypeId == PropPrototypeId.ResearchNode)
                return true;
        }
        return false;
    }

    // Quest 5 - gain Maintenance access and craft a Hack Spike
    bool questExplore2()
    {
        if (world.data.goalData.mainQuestStage > 4) return false;

        if (world.data.inventory.getSeen(InventoryItemPrototypeId.HackSpike))
        {
                AdvanceMainQuestStage(4);
                return false;
        }
        
        SetHeading("Want it done right?");
        addQuestItem("Find the Maintenance Access Server", "", world.IsAccessServerCracked(SectorId.Maintenance));
        addQuestItem("Reach Maintenance Access 1", "", world.getSectorAccessLevel(SectorId.Maintenance) > 0);
        addQuestItem("Open up the second workshop", "", getOpenedGarageDoorCount(SectorId.Maintenance) > 0);
        addQuestItem("Craft a Hack spike", "Hack Spikes can be crafted in a Keysmith.", world.data.inventory.getSeen(InventoryItemPrototypeId.HackSpike));
        return true;
    }

    /// <summary>
    /// Counts allocated `EndGoalSink` slabs whose node 0 is satisfied.
    /// </summary>
    unsafe int getSatisfiedOverclockers()
    {
        var count = 0;
        for (var index = 0; index < world.props.slabs.size; index++)
        {
            var slab = world.props.slabs.get(index);
            if (slab->slabHeader.allocated)
            {
                if (slab->prototypeId == PropPrototypeId.EndGoalSink)
                {
                    if (world.get(slab->getNode(0))->satisfied)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    
    // Quest 6 - IGF Demo
    // Research power cell manufacture
    bool researchPowerCells()
    {
        // Stage 6 is checked after stage 5 (`igfStorageQuest`) in `updateInner`, so this quest
        // shows only after the storage stage has advanced.
        if (world.data.goalData.mainQuestStage > 6) return false;

        if (world.data.researchData.getUnlocked(ResearchId.PowerCellManufacture))
        {
                AdvanceMainQuestStage(6);
                return false;
        }
        
        SetHeading("Indie Game Fest Quest");
        addQuestItem("Research Fix foam harvesting", "Found in the tunnels above Fabrication.", world.data.researchData.getUnlocked(ResearchId.FixFoamHarvesting));
        addQuestItem("Research Organics processing", "Found in Green Conduits above Fabrication.", world.data.researchData.getUnlocked(ResearchId.OrganicsProcessing));
        addQuestItem("Research Nanite processing", "Found under the crane in Storage.", world.data.researchData.getUnlocked(ResearchId.Nanites));
        addQuestItem("Research Power Cell manufacture", "", world.data.researchData.getUnlocked(ResearchId.PowerCellManufacture));
        return true;
    }

    // Quest 7 - IGF Demo
    bool igfStorageQuest()
    {
        if (world.data.goalData.mainQuestStage > 5) return false;

        // Advances once more than 2 doors in the Storage sector are open.
        if (getOpenedHackSpikeDoorCount(SectorId.Storage) > 2)
        {
            AdvanceMainQuestStage(5);
            return false;
        }
        
        SetHeading("Taking inventory");
        addQuestItem("Find and crack the Storage Access Server", "", world.IsAccessServerCracked(SectorId.Storage));
        addQuestItem("Explore the Storage area", "Gain access faster using Decrypters, built at the Access Server.", getOpenedHackSpikeDoorCount(SectorId.Storage) > 2);

        return true;
    }
    
    // Quest 8 - IGF Demo
    bool igfVictory()
    {
        // Always returns true, so `updateInner` stops here whenever every earlier quest returns
        // false.
        SetHeading("Thank you for playing");
        addQuestItem("Ask for access to the public playtest", "", false);
        return true;
    }
    
    bool questUpdateOpenDoor()
    {
        // there's any door opened. this quest is served.
        if (getOpenedHackSpikeDoorCount(SectorId.LifeSupport) > 0 || world.data.goalData.hasBeenToLifeSupport) return false;
        
        SetHeading("Tackling security");
        addQuestItem("Craft and use a Hack Spike", "Hack Spikes can be made in the Fabricator", getOpenedHackSpikeDoorCount() > 5);
        addQuestItem("Explore the Storage area", "", getOpenedHackSpikeDoorCount(SectorId.Storage) > 2);
        addQuestItem("Get into the Security checkpoint", "", world.data.goalData.hasBeenToSecurity);
        addQuestItem("Gain access to Life Support", "", getOpenedHackSpikeDoorCount(SectorId.LifeSupport) > 0);
        return true;
    }

    bool questUpdateActivateLifeSupport()
    {
        // This quest clears only when both the visit and the first life-support threshold flags
        // are set.
        if (world.data.goalData.hasBeenToLifeSupport && world.data.goalData.lifeSupportHasBeenOverFirstThreshold) return false;

        SetHeading("Fix life support");
        addQuestItem("Go to the life support machine", "", world.data.goalData.hasBeenToLifeSupport);
        if (world.data.goalData.hasBeenToLifeSupport)
        {
            // This flag is reset at the start of each pass, so it stays true only while this quest
            // is active and the machine has been reached.
            shouldShowLifeSupportProgress = true;
        }
        addQuestItem("Raise life support to " + Utils.formatSecondsAsTime(Constants.lifeSupportFirstThresholdTime), "",
            false);
        return true;
    }
    
    void questUpdateFinal()
    {
        SetHeading("YOU'RE WINNER");
    }

    /// <summary>
    /// Snapshot of one pooled item, used to hold old and new contents apart during a cross-fade.
    /// </summary>
    private struct ItemState
    {
        public string title;
        public string description;
        public bool completed;
        public bool visible;
    }

    /// <summary>
    /// Captures every pooled item, hidden ones included, so indices line up with `questItems`.
    /// </summary>
    private List<ItemState> SaveItemStates()
    {
        var states = new List<ItemState>();
        foreach (var item in questItems)
        {
            states.Add(new ItemState
            {
                title = item.title,
                description = item.description,
                completed = item.isCompleted,
                visible = item.style.display == DisplayStyle.Flex
            });
        }
        return states;
    }

    /// <summary>
    /// Writes a snapshot back slot by slot; pool slots beyond the snapshot's length are hidden.
    /// </summary>
    private void RestoreItemStates(List<ItemState> states)
    {
        for (var i = 0; i < questItems.Count; i++)
        {
            if (i < states.Count)
            {
                questItems[i].title = states[i].title;
                questItems[i].description = states[i].description;
                questItems[i].setCompleted(states[i].completed);
                questItems[i].style.display = states[i].visible ? DisplayStyle.Flex : DisplayStyle.None;
            }
            else
            {
                questItems[i].style.display = DisplayStyle.None;
            }
        }
    }

    /// <summary>
    /// Builds one timed sequence. Visible items slide off 0.08 s apart. After a further 0.55 s the
    /// heading and contents are swapped and the new items are placed off screen. After another 0.15
    /// s the new visible items slide on, 0.08 s apart, and 0.55 s later the transition flag is
    /// cleared. For example, with 3 old items and 2 new ones, the swap happens at 0.79 s, the items
    /// appear at 0.94 s and 1.02 s, and the flag clears at 1.65 s.
    /// </summary>
    private void AnimateObjectiveChange(string newHeading, List<ItemState> newItems)
    {
        _tween.Kill();
        _tween = DOTween.Sequence();

        var timer = 0f;

        foreach (var item in questItems)
        {
            if (item.style.display == DisplayStyle.Flex)
            {
                // Copies the loop variable so each callback moves its own item.
                var captured = item;
                _tween.InsertCallback(timer, () => captured.SetOffScreen());
                timer += 0.08f;
            }
        }

        var fadeEnd = timer + 0.55f;
        _tween.InsertCallback(fadeEnd, () =>
        {
            SetHeading(newHeading);
            for (var i = 0; i < questItems.Count; i++)
            {
                if (i < newItems.Count && newItems[i].visible)
                {
                    questItems[i].title = newItems[i].title;
                    questItems[i].description = newItems[i].description;
                    questItems[i].setCompleted(newItems[i].completed);
                    questItems[i].style.display = DisplayStyle.Flex;
                    questItems[i].SetOffScreen();
                }
                else
                {
                    questItems[i].style.display = DisplayStyle.None;
                }
            }
        });

        var showStart = fadeEnd + 0.15f;
        var showCount = 0;
        for (var i = 0; i < newItems.Count; i++)
        {
            if (newItems[i].visible)
            {
                var capturedIndex = i;
                var showTime = showStart + showCount * 0.08f;
                _tween.InsertCallback(showTime, () =>
                {
                    // Guards against the pool having fewer slots than the snapshot when the
                    // callback runs.
                    if (capturedIndex < questItems.Count)
                        questItems[capturedIndex].SetOnScreen();
                });
                showCount++;
            }
        }

        var totalTime = showStart + showCount * 0.08f + 0.55f;
        _tween.InsertCallback(totalTime, () => _isTransitioning = false);
        _tween.Play();
    }

    public void update()
    {
        // Remembers the flag from before this pass so a false-to-true change can be detected
        // below.
        var wasMusicStarted = musicStarted;
        if (!_isTransitioning)
        {
            var oldHeading = heading.text;
            var oldItems = SaveItemStates();

            // Run all quest logic — they populate questItems with new state
            updateInner();

            // On the first non-empty heading, the log is revealed with `ToggleVisibility` instead
            // of cross-faded.
            if (oldHeading == "" && heading.text != "")
            {
                // Objectives appear: reveal the log and its items
                ToggleVisibility();
            }
            else if (oldHeading != "" && heading.text != oldHeading)
            {
                // Objective changed: animate cross-fade
                var newHeading = heading.text;
                // The new contents are captured, then the old ones are put back, so the items
                // visibly change only when the animation swaps them.
                var newItems = SaveItemStates();

                // Restore old state so items that stay visible don't reload
                heading.text = oldHeading;
                RestoreItemStates(oldItems);

                _isTransitioning = true;
                AnimateObjectiveChange(newHeading, newItems);
            }
        }
        
        
        // This runs even during a transition; `musicStarted` then keeps its value from the last
        // evaluation pass. The first update where it becomes true requests the first track, and
        // later updates request Playing.
        if (musicStarted)
        {
            if (!wasMusicStarted)
            {
                PiperMain.p.game.musicManager.setState(MusicState.PlayFirstTrack);
            }
            else
            {
                PiperMain.p.game.musicManager.setState(MusicState.Playing);
            }
        }
        else
        {
            PiperMain.p.game.musicManager.setState(MusicState.Stopped);
        }
        
    }
    

    private void updateInner()
    {
        // Hides every slot first so only items added in this pass stay visible.
        for (int index = 0; index < questItems.Count; index++)
        {
            questItems[index].style.display = DisplayStyle.None;
        }

        questItemsIndex = 0;

        shouldShowSubstrateProgress = false;
        shouldShowLifeSupportProgress = false;

        musicStarted = false;
        
        if (questOpenHackSpikeDoor()) return;

        if (questReplaceBrokenPipes()) return;

        if (questGoToSubstrateMaker()) return;

        // Set only once the first three quests are done; the earlier returns leave it false.
        shouldShowSubstrateProgress = true;

        if (questExplore()) return;

        if (questExplore2()) return;

        if (igfStorageQuest()) return;

        if (researchPowerCells()) return;

        if (questUpdateOpenDoor()) return;

        if (questUpdateActivateLifeSupport()) return;

        if (igfVictory()) return;

        questUpdateFinal();
    }
    

    /// <summary>
    /// Calling this function finds all the [QuestItemElement] children of this quest log
    /// and reverses their transition display state.
    /// </summary>
    /// <param name="skip">use true to skip the animation and directly toggle the display state.</param>
    public void ToggleVisibility(bool skip = false)
    {
        _tween.Kill();
        _tween = DOTween.Sequence();
        
        // toggle onscreen/offscreen state
        visible = !visible;

        if (visible)
        {
            // Shows the log first, then reveals each quest item child in order, 0.5 s apart unless
            // `skip` is true; non-item children are ignored.
            _tween.AppendCallback(SetOnScreen);
            foreach (var child in this.hierarchy.Children())
            {
                if (child is QuestItemElement)
                {
                    if (!skip) _tween.AppendInterval(0.5f);
                    _tween.AppendCallback(() => (child as QuestItemElement).SetOnScreen());
                }
            }

            _tween.Play();
        }
        else
        {
            // Hides the items in reverse order, then the log itself last.
            foreach (var child in this.hierarchy.Children().Reverse())
            {
                if (child is QuestItemElement)
                {
                    _tween.AppendCallback(() => (child as QuestItemElement).SetOffScreen());
                    if (!skip) _tween.AppendInterval(0.5f);
                }
            }

            _tween.AppendCallback(SetOffScreen);
            _tween.Play();
        }
    }

    /// <summary>
    /// Calling this function applies the .offscreen styles to the quest log.
    /// by default the quest log starts with the offscreen class applied.
    /// </summary>
    public void SetOffScreen()
    {
        AddToClassList("offscreen");
    }

    /// <summary>
    /// Calling this function removes the .offscreen styles from the quest log.
    /// </summary>
    public void SetOnScreen()
    {
        RemoveFromClassList("offscreen");
    }
}
