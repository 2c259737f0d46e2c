/*
 * Builds the HUD once in Awake and refreshes it every frame: quest log, substrate and life support
 * readouts, sector rows and tooltips. Tooltips come from the active interaction mode's overrides
 * when it gives any. Otherwise they come from the nearest prop in reach along the player's raycast
 * hits. They are rebuilt only when the target, the requested tags or the dirty mark change, while
 * the shown ones are updated every frame. Interaction modes drive the click prompts and crosshair
 * through the public setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class GameHud : MonoBehaviour
{
    private Label modeLabel;
    private Label leftClickLabel;
    private Label rightClickLabel;
    private Label scrollWheelLabel;
    private VisualElement crosshair;
    private Label crosshairProgressLabel;
    private VisualElement tooltipContainer;
    private QuestLogElement questLog;
    private StatReadoutElement substrateReadout;
    private StatReadoutElement lifeSupportReadout;
    private readonly List<SectorRowElement> sectorRows = new List<SectorRowElement>();
    private InteractionModeSelector selector;

    private CrosshairStyle crosshairStyle;
    private bool tooltipsHidden;
    private float tooltipDistance = 5f;
    private bool tooltipDirty;
    private ulong tooltipDirtyTick;
    /// <summary>
    /// The provider whose tooltips are shown, or null when there is none or when a mode's overrides
    /// are shown.
    /// </summary>
    private TooltipProvider tooltipTarget;
    private TooltipRequestTags tooltipTags;

    void Awake()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        root.AddToClassList("hud");

        questLog = new QuestLogElement();
        root.Add(questLog);

        substrateReadout = new StatReadoutElement("SUBSTRATE");
        // Readouts start hidden, and Update shows them when the quest log asks.
        substrateReadout.style.display = DisplayStyle.None;
        root.Add(substrateReadout);

        lifeSupportReadout = new StatReadoutElement("LIFE SUPPORT");
        lifeSupportReadout.style.display = DisplayStyle.None;
        root.Add(lifeSupportReadout);

        var sectors = new VisualElement { name = "sectors" };
        root.Add(sectors);
        // One row per sector other than None, in enum order; UpdateSectorRows walks them in this
        // same order.
        foreach (SectorId sector in Enum.GetValues(typeof(SectorId)))
        {
            if (sector == SectorId.None)
                continue;
            var row = new SectorRowElement(sector);
            sectorRows.Add(row);
            sectors.Add(row);
        }

        modeLabel = new Label { name = "mode-text" };
        modeLabel.AddToClassList("hudtext-large-bold");
        root.Add(modeLabel);

        crosshair = new VisualElement { name = "crosshair" };
        crosshair.AddToClassList("crosshair");
        root.Add(crosshair);
        crosshairProgressLabel = new Label { name = "crosshair-progress" };
        crosshairProgressLabel.AddToClassList("hudtext");
        crosshair.Add(crosshairProgressLabel);
        SetCrosshairStyle(CrosshairStyle.None);
        ClearCrosshairProgress();

        tooltipContainer = new VisualElement { name = "tooltips" };
        tooltipContainer.AddToClassList("tooltip-container");
        root.Add(tooltipContainer);

        leftClickLabel = CreatePrompt(root, "left-click-prompt");
        rightClickLabel = CreatePrompt(root, "right-click-prompt");
        scrollWheelLabel = CreatePrompt(root, "scroll-wheel-prompt");
    }

    void Update()
    {
        // Updated first, so the show flags read below are current for this frame.
        questLog.update();

        World world = PiperMain.p.game.world;
        substrateReadout.style.display = questLog.shouldShowSubstrateProgress ? DisplayStyle.Flex : DisplayStyle.None;
        if (questLog.shouldShowSubstrateProgress)
        {
            // Shows READY while any substrate is available, otherwise the next substrate's
            // completion, so 0.42 reads 42%.
            substrateReadout.Value = PropLogic.getAvailableSubstrates(world) > 0
                ? "READY"
                : $"{PropLogic.GetNextSubstrateCompletion(world) * 100f:F0}%";
        }

        lifeSupportReadout.style.display = questLog.shouldShowLifeSupportProgress ? DisplayStyle.Flex : DisplayStyle.None;
        if (questLog.shouldShowLifeSupportProgress)
            lifeSupportReadout.Value = Utils.formatSecondsAsTime(PropLogic.calculateLifeSupportSecondsRemaining(world));

        UpdateSectorRows(world);

        UpdateTooltips(world);
    }

    private void UpdateTooltips(World world)
    {
        if (selector == null)
            selector = FindObjectOfType<InteractionModeSelector>();
        InteractionMode mode = selector != null ? selector.modes[selector.currentModeIndex] : null;
        // Mode overrides take priority. The target is cleared so that normal tooltips are rebuilt
        // when the overrides stop.
        if (mode != null && mode.TryOverrideTooltips(out List<VisualElement> overrides))
        {
            tooltipTarget = null;
            // Compares elements by reference, so the container is refilled only when the override
            // list holds other elements or a different order.
            if (!tooltipContainer.Children().SequenceEqual(overrides))
                ShowTooltips(overrides);
            return;
        }

        TooltipRequestTags tags = mode != null ? mode.RequestedTooltipTags : TooltipRequestTags.Normal;
        TooltipProvider target = tooltipsHidden ? null : FindTooltipTarget(world);
        if (target == null)
        {
            if (tooltipTarget != null || tooltipContainer.Children().Any())
                ClearTooltip();
            return;
        }

        if (target != tooltipTarget || tags != tooltipTags || tooltipDirty)
        {
            tooltipTarget = target;
            tooltipTags = tags;
            // Marked on interaction: stays dirty until a tick has applied the queued action.
            tooltipDirty &= world.data.currentTick == tooltipDirtyTick;
            // Rebuilt on every frame the mark is set. Example: marked at tick 100, each frame
            // still at tick 100 rebuilds and stays dirty. The first frame at tick 101 rebuilds
            // once more and clears the mark.
            ShowTooltips(target.createTooltips(tags));
        }
        // Runs every frame so the shown values stay live between rebuilds.
        target.updateTooltips(tags);
    }

    // Among the hits in reach, the first part that gives tooltips, else the first prop; only props in the world.
    private unsafe TooltipProvider FindTooltipTarget(World world)
    {
        FirstPersonController player = PiperMain.p.game.playerObject;
        TooltipProvider propTarget = null;
        // Hits are sorted nearest first, so the loop ends at the first hit beyond tooltipDistance.
        for (int i = 0; player != null && i < player.raycastHitsCount && player.raycastHits[i].distance <= tooltipDistance; i++)
        {
            Transform hit = player.raycastHits[i].transform;
            TooltipProvider provider = hit.GetComponentInParent<TooltipProvider>();
            PropBehaviour prop = hit.GetComponentInParent<PropBehaviour>();
            // Scene objects whose prop the world no longer holds are skipped.
            if (provider == null || prop == null || world.tryGet(prop.propHandle) == null)
                continue;
            if (provider is MachinePart)
                return provider;
            // Keeps the nearest prop, but a machine part found farther away within reach still
            // wins: a prop at 2 units and a part at 3 give the part.
            propTarget ??= provider;
        }
        return propTarget;
    }

    private void ShowTooltips(List<VisualElement> tooltips)
    {
        tooltipContainer.Clear();
        foreach (VisualElement tooltip in tooltips)
            tooltipContainer.Add(tooltip);
    }

    // A sector is discovered once the world holds its access server (or it has a level); the row counts down to
    // that server's next level while decrypting.
    private unsafe void UpdateSectorRows(World world)
    {
        // Indexed by each sector's numeric value; the slot stays empty for a sector without an
        // access server.
        var servers = new AccessServerPropData?[sectorRows.Count];
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            // The data union is read as accessServer only for allocated AccessServer props. A
            // later server of the same sector replaces an earlier one.
            if (prop->slabHeader.allocated && prop->prototypeId == PropPrototypeId.AccessServer && prop->data.accessServer.sector != SectorId.None)
                servers[(int)prop->data.accessServer.sector] = prop->data.accessServer;
        }

        foreach (SectorRowElement row in sectorRows)
        {
            int level = world.getSectorAccessLevel(row.sector);
            AccessServerPropData? server = servers[(int)row.sector];
            if (server == null && level == 0)
                continue;
            // Without a server there is no level-up tick, which is written as ulong.MaxValue, and
            // no effort. The row counts as decrypting only when it has both a tick and positive
            // effort.
            ulong nextLevelUpTick = server?.nextLevelUpTick ?? ulong.MaxValue;
            int lastEffort = server?.lastEffort ?? 0;
            row.UpdateRow(level, nextLevelUpTick, lastEffort, world.data.currentTick, nextLevelUpTick != ulong.MaxValue && lastEffort > 0);
        }
    }

    private static Label CreatePrompt(VisualElement root, string name)
    {
        var label = new Label { name = name };
        label.AddToClassList("hudtext");
        label.AddToClassList("prompt");
        label.style.display = DisplayStyle.None;
        root.Add(label);
        return label;
    }

    private static void SetPrompt(Label label, string key, string text, bool enabled, string hint)
    {
        // A disabled prompt without a hint shows "disabled", e.g. "LMB: Open (disabled)". Empty
        // text hides the prompt, which is how modes clear it.
        if (!enabled && string.IsNullOrEmpty(hint))
            hint = "disabled";
        label.text = string.IsNullOrEmpty(hint) ? $"{key}: {text}" : $"{key}: {text} ({hint})";
        label.style.display = string.IsNullOrEmpty(text) ? DisplayStyle.None : DisplayStyle.Flex;
        label.EnableInClassList("disabled", !enabled);
    }

    public void ChangeModeText(string text)
    {
        modeLabel.text = text;
    }

    public void ChangeLeftClickPrompt(string text, bool enabled, string hint = "")
    {
        SetPrompt(leftClickLabel, "LMB", text, enabled, hint);
    }

    // hold: the action completes when the button is held (hold-to-remove).
    public void ChangeRightClickPrompt(string text, bool enabled, string hint = "", bool hold = false)
    {
        SetPrompt(rightClickLabel, hold ? "RMB (hold)" : "RMB", text, enabled, hint);
    }

    public void ChangeScrollWheelPrompt(string text, bool enabled)
    {
        SetPrompt(scrollWheelLabel, "Scroll", text, enabled, "");
    }

    /// <summary>
    /// hidden stops the target search; distance is the reach for tooltip targets, 5 units by
    /// default.
    /// </summary>
    public void SetTooltipValues(bool hidden, float distance)
    {
        tooltipsHidden = hidden;
        tooltipDistance = distance;
    }

    public void MarkTooltipDirty()
    {
        tooltipDirty = true;
        // Records the tick, so UpdateTooltips can tell when a later tick has applied the queued
        // action.
        tooltipDirtyTick = PiperMain.p.game.world.data.currentTick;
    }

    public void ClearTooltip()
    {
        tooltipContainer.Clear();
        tooltipTarget = null;
        // Also drops a pending dirty mark, since no target is left to rebuild.
        tooltipDirty = false;
    }

    public void SetCrosshairStyle(CrosshairStyle style)
    {
        // Class names are crosshair- plus the lowercased style name. The old class is removed
        // first, so only one applies.
        crosshair.RemoveFromClassList("crosshair-" + crosshairStyle.ToString().ToLowerInvariant());
        crosshairStyle = style;
        crosshair.AddToClassList("crosshair-" + style.ToString().ToLowerInvariant());
    }

    public void SetCrosshairProgress(float progress)
    {
        // Clamped to 0..1 and drawn as ten cells: 0.47 gives five cells and "[#####.....] 47%".
        // Math.Round rounds halves to even, so 0.25 gives two cells.
        progress = Math.Clamp(progress, 0f, 1f);
        int filled = (int)Math.Round(progress * 10);
        crosshairProgressLabel.text = $"[{new string('#', filled)}{new string('.', 10 - filled)}] {progress * 100f:F0}%";
        crosshairProgressLabel.style.display = DisplayStyle.Flex;
    }

    public void ClearCrosshairProgress()
    {
        crosshairProgressLabel.text = "";
        crosshairProgressLabel.style.display = DisplayStyle.None;
    }
}
