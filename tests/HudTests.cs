/*
 * Boots small scenes through GameFixture, drives them with the same text commands a console takes,
 * and asserts on the screen text the screen command prints. Each test places its props inside the
 * boot callback so they exist before PiperMain starts, then moves the player, advances frames or
 * writes world data directly before reading the screen again. Checks match newline-separated text,
 * so both a line's wording and the line that follows it matter.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The HUD: tooltips of what the crosshair points at, the quest log and its music, the sector rows.
public unsafe class HudTests
{
    private static World world => GameFixture.world;

    /// <summary>
    /// A new StringWriter per call means the returned text holds only this command's output, not
    /// that of earlier commands.
    /// </summary>
    private static string Run(string command)
    {
        var output = new StringWriter();
        Commands.Run(command, output);
        return output.ToString();
    }

    [Fact]
    public void TooltipFollowsTheAimedProp()
    {
        GameFixture.Boot(() =>
        {
            Level.Place<PropBehaviour>(PropPrototypeId.Consolidator, 0, 0);
            Level.Place<CollectableItemBehavior>(PropPrototypeId.CollectablePowerCell, 8, 0);
        });

        Run("goto Consolidator");
        Assert.Contains("Consolidator\nPROP\n", Run("screen"));

        // Checking that Consolidator is absent afterwards shows the tooltip is replaced when the
        // aim changes, not added to.
        Run("goto CollectablePowerCell");
        string screen = Run("screen");
        Assert.Contains("Power Cell\nPROP\n", screen);
        Assert.DoesNotContain("Consolidator", screen);

        // After the view is turned by look 0 -90 nothing should be named, so the tooltip follows
        // the current aim rather than the last prop hit.
        Run("look 0 -90");
        Assert.DoesNotContain("Power Cell", Run("screen"));
    }

    [Fact]
    public void EveryPropsTooltipsBuildAndUpdate()
    {
        GameFixture.Boot(() =>
        {
            // Each prop sits at x equal to ten times its enum value, for example value 3 at x 30,
            // which keeps them apart; None is skipped.
            foreach (PropPrototypeId id in Enum.GetValues<PropPrototypeId>())
            {
                if (id != PropPrototypeId.None)
                    Level.Place<PropBehaviour>(id, (int)id * 10, 0);
            }
        });

        // There is no assertion: the test passes if creating and updating every provider's
        // tooltips for both Normal and PropRefund tags throws nothing. Passing true to
        // GetComponentsInChildren includes inactive children.
        foreach (PropBehaviour behaviour in PiperMain.p.behaviours.Values)
        {
            foreach (TooltipProvider provider in behaviour.GetComponentsInChildren<TooltipProvider>(true))
            {
                foreach (TooltipRequestTags tags in new[] { TooltipRequestTags.Normal, TooltipRequestTags.PropRefund })
                {
                    provider.createTooltips(tags);
                    provider.updateTooltips(tags);
                }
            }
        }
    }

    [Fact]
    public void QuestLogTicksObjectivesThenShowsTheNextStageWithTheMusic()
    {
        PropBehaviour[] doors = new PropBehaviour[4];
        GameFixture.Boot(() =>
        {
            for (int i = 0; i < doors.Length; i++)
                doors[i] = Level.Place<PropBehaviour>(PropPrototypeId.DoorSingleItem, i * 4, 0);
        });
        // Opens a door by writing its first upgrade slot through the prop's pointer, without going
        // through input.
        void open(PropBehaviour door) => door.propHandle.p->setUpgraded(0, true);

        Assert.Contains("WAKING UP\n[ ] Leave the cryogenic storage room\n", Run("screen"));
        open(doors[0]);
        // One frame is enough for the first objective to show as ticked, while the music is still
        // expected to be stopped.
        GameFixture.Frames(1);
        Assert.Contains("[x] Leave the cryogenic storage room\n", Run("screen"));
        Assert.Equal(MusicState.Stopped, PiperMain.p.game.musicManager.state);

        foreach (PropBehaviour door in doors)
            open(door);
        // After all four doors open, three seconds are waited for the log to reach stage 1, drop
        // the cryogenic lines and start the music.
        GameFixture.Seconds(3);
        string screen = Run("screen");
        Assert.Contains("ESCAPE THE HAB\n[ ] Open service hatches (0/5)\n[ ] Build pipe connections (0/4)\n", screen);
        Assert.DoesNotContain("cryogenic", screen);
        Assert.Equal(1, world.data.goalData.mainQuestStage);
        Assert.Equal(MusicState.Playing, PiperMain.p.game.musicManager.state);
    }

    [Fact]
    public void SubstrateReadoutShowsOnceTheQuestLogAsks()
    {
        GameFixture.Boot(() => Level.Place<PropBehaviour>(PropPrototypeId.SubstrateMaker, 0, 0));
        Assert.DoesNotContain("SUBSTRATE", Run("screen"));

        // Setting the stage to 3 directly is enough for the substrate readout to appear after one
        // frame; the pattern accepts any percentage.
        world.data.goalData.mainQuestStage = 3;
        GameFixture.Frames(1);
        Assert.Matches("[0-9]+%\nSUBSTRATE\n", Run("screen"));
    }

    [Fact]
    public void LifeSupportReadoutShowsOnceThePlayerHasBeenToLifeSupportInItsQuest()
    {
        GameFixture.Boot(() => Level.Place<PropBehaviour>(PropPrototypeId.LifeSupport, 20, 0));
        // Stage 7 alone shows TACKLING SECURITY but not the life support readout; the readout and
        // FIX LIFE SUPPORT appear only after a visit to the machine.
        world.data.goalData.mainQuestStage = 7;
        GameFixture.Seconds(3);
        Assert.Contains("TACKLING SECURITY\n", Run("screen"));
        Assert.DoesNotContain("\nLIFE SUPPORT\n", Run("screen"));

        Run("goto LifeSupport");
        GameFixture.Seconds(3);
        string screen = Run("screen");
        Assert.Contains("FIX LIFE SUPPORT\n[x] Go to the life support machine\n", screen);
        // The expected timer text is built from the same PropLogic and Utils calls instead of a
        // fixed string, so it follows the world's current state.
        Assert.Contains(Utils.formatSecondsAsTime(PropLogic.calculateLifeSupportSecondsRemaining(world)) + "\nLIFE SUPPORT\n", screen);
    }

    [Fact]
    public void SectorRowCountsDownOnceItsServerIsCracked()
    {
        PropBehaviour server = null;
        GameFixture.Boot(() => server = Level.Place<PropBehaviour>(PropPrototypeId.AccessServer, 0, 0));
        Assert.Contains("MAINTENANCE 0 -> 1\nIDLE\n", Run("screen"));

        // Unlike the door test, the crack goes through the input action manager like a player
        // action; two frames let the row change from IDLE to a countdown.
        PiperMain.p.game.inputActionManager.add(new SetPropUpgradeSlotData { prop = new PropNetworkIdentifier(server), index = 0, upgraded = true });
        GameFixture.Frames(2);
        string counting = Run("screen");
        Assert.Matches("MAINTENANCE 0 -> 1\n[0-9:]+\n", counting);

        // Runs one frame whose length is the server's last cycle converted from ticks to seconds,
        // so the cycle completes and the row moves on to 1 -> 2.
        Engine.Frame(server.propHandle.p->data.accessServer.lastCycleLength / (float)Constants.TICKS_PER_SECOND);
        GameFixture.Frames(1);
        Assert.Contains("MAINTENANCE 1 -> 2\n", Run("screen"));
    }
}
