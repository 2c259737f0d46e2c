using System;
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

    public CrosshairStyle crosshairStyle { get; private set; } = CrosshairStyle.None;

    // Read by the per-frame tooltip logic.
    public bool tooltipFlag { get; private set; }
    public float tooltipDistance { get; private set; }
    public bool tooltipDirty { get; private set; }

    void Awake()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        root.AddToClassList("hud");

        questLog = new QuestLogElement();
        root.Add(questLog);

        substrateReadout = new StatReadoutElement("SUBSTRATE");
        substrateReadout.style.display = DisplayStyle.None;
        root.Add(substrateReadout);

        lifeSupportReadout = new StatReadoutElement("LIFE SUPPORT");
        lifeSupportReadout.style.display = DisplayStyle.None;
        root.Add(lifeSupportReadout);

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
        if (PiperMain.p == null || PiperMain.p.game == null)
            return;

        questLog.update();

        World world = PiperMain.p.game.world;
        substrateReadout.style.display = questLog.shouldShowSubstrateProgress ? DisplayStyle.Flex : DisplayStyle.None;
        if (questLog.shouldShowSubstrateProgress)
        {
            substrateReadout.Value = PropLogic.getAvailableSubstrates(world) > 0
                ? "READY"
                : $"{PropLogic.GetNextSubstrateCompletion(world) * 100f:F0}%";
        }

        lifeSupportReadout.style.display = questLog.shouldShowLifeSupportProgress ? DisplayStyle.Flex : DisplayStyle.None;
        if (questLog.shouldShowLifeSupportProgress)
            lifeSupportReadout.Value = Utils.formatSecondsAsTime(PropLogic.calculateLifeSupportSecondsRemaining(world));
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

    public void SetTooltipValues(bool flag, float distance)
    {
        tooltipFlag = flag;
        tooltipDistance = distance;
    }

    public void MarkTooltipDirty()
    {
        tooltipDirty = true;
    }

    public void ClearTooltip()
    {
        tooltipContainer.Clear();
    }

    public void SetCrosshairStyle(CrosshairStyle style)
    {
        crosshair.RemoveFromClassList("crosshair-" + crosshairStyle.ToString().ToLowerInvariant());
        crosshairStyle = style;
        crosshair.AddToClassList("crosshair-" + style.ToString().ToLowerInvariant());
    }

    public void SetCrosshairProgress(float progress)
    {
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
