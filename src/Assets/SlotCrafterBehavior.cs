/*
 * Drives the view of a slot-based crafter. The recipe choice lives in the prop data:
 * UpdateRecipeSetup copies it into recipeIndex and shows only the matching model under Recipes.
 * Player actions (slot clicks, the super interaction and recipe cycling) are queued as input
 * actions instead of changing prop data here. updateVisualisation also feeds a progress indicator
 * from the next craft tick. createTooltips builds named labels and one status element per upgrade
 * slot, and updateTooltips fills them by name and by index on each refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class SlotCrafterBehavior : AnimatedMachineBehaviour {
	/// <summary>
	/// Local copy of the stored recipe, refreshed on every reset and visual update; NextRecipe
	/// steps it before sending the change.
	/// </summary>
	protected int recipeIndex;
	public BaseContinuousIndicator progressIndicator;

	public override void resetVisualisation(bool isNewlyPlacedByPlayer) {
		base.resetVisualisation(isNewlyPlacedByPlayer);
		UpdateRecipeSetup();
	}

	unsafe void UpdateRecipeSetup() {
		recipeIndex = propHandle.p->data.slotCrafter.recipe;
		var currentRecipe = GetCurrentRecipe(propHandle);
		// With no valid recipe or no Recipes child, the existing model visibility is left
		// unchanged.
		if (currentRecipe == null) return;

		var recipesList = transform.Find("Recipes");
		if (recipesList == null) return;

		for (int i = 0; i < recipesList.childCount; i++) {
			var child = recipesList.GetChild(i);
			// Child objects are matched by name against the recipe's output id text.
			child.gameObject.SetActive(child.name == currentRecipe.outputId.ToString());
		}
	}

	public void InteractWithSlot(int slotIndex) {
		// Slot interactions carry the prop's network identifier and slot index into the input
		// queue.
		PiperMain.p.game.inputActionManager.add(new SlotCrafterSlotInteractionData {
			prop = new PropNetworkIdentifier(this),
			slotIndex = slotIndex
		});
	}

	public void SuperInteraction() {
		PiperMain.p.game.inputActionManager.add(new SlotCrafterSuperSlotInteractionData {
			prop = new PropNetworkIdentifier(this),
		});
	}

	public void NextRecipe() {
		var recipeCount = Constants.slotCrafterRecipes[PropPrototypeId].Count;
		// Wraps around: with three recipes, index 2 goes to 0.
		recipeIndex = (recipeIndex + 1) % recipeCount;
		PiperMain.p.game.inputActionManager.add(new SlotCrafterChangeRecipeData {
			prop = new PropNetworkIdentifier(this),
			recipe = recipeIndex
		});
	}

	unsafe public override void updateVisualisation() {
		base.updateVisualisation();
		UpdateRecipeSetup();

		if (progressIndicator == null) return;
		
		float progress = 0f;
		var currentRecipe = GetCurrentRecipe(propHandle);
		
		if (propHandle.p->data.slotCrafter.nextMakeTick < ulong.MaxValue && currentRecipe != null) {
			var maxDuration = PropLogic.getSlotCrafterCraftTime(PiperMain.p.game.world, propHandle.p, currentRecipe);
			// This is the fraction still left, not the fraction done: with a craft time of 100
			// ticks and the next make 30 ticks away it is 0.3. It stays 0 when idle (nextMakeTick
			// at ulong.MaxValue) or when there is no recipe.
			progress = (propHandle.p->data.slotCrafter.nextMakeTick - PiperMain.p.game.world.data.currentTick) / (float)maxDuration;
		}
		
		progressIndicator.SetState(progress);
	}
	
	unsafe protected override bool IsConnected() {
		var node = propHandle.p->getNode(0).p;
		return node->satisfied;
	}

	unsafe protected override bool IsSatisfied() {
		var anySlotFilled = false;
		// Working needs a slot that has input but no output yet, plus a powered node 0.
		for (var i = 0; i < propHandle.p->data.slotCrafter.slotCount; i++) {
			if (propHandle.p->data.slotCrafter.getInput(i) && !propHandle.p->data.slotCrafter.getOutput(i)) {
				anySlotFilled = true;
			}
		}
		
		return IsConnected() && anySlotFilled;
	}
	
	public bool AnyRecipeAvailable() {
		// n.b. this is called before the propHandle is available
		return true;
	}
	
	public static unsafe SlotCrafterRecipe GetCurrentRecipe(PropHandle propHandle) {
		// Returns null when the prototype has no recipe list or the stored index is out of range,
		// so callers must check.
		if (!Constants.slotCrafterRecipes.TryGetValue(propHandle.p->prototypeId, out var recipes)) {
			return null;
		}

		var recipeIndex = propHandle.p->data.slotCrafter.recipe;
		if (recipeIndex < 0 || recipeIndex >= recipes.Count) {
			return null;
		}
		
		return recipes[recipeIndex];
	}
	
	protected SlotCrafterBehavior(PropPrototypeId propPrototypeId) : base(propPrototypeId) {}

	private List<UpgradeStatusElement> _upgradeElements = new();

	public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
	{
		// A refund request returns only the refund tooltip, or nothing when not refundable,
		// without calling the base.
		if (requestedTags.HasFlag(TooltipRequestTags.PropRefund))
		{
			if (!IsRefundable)
				return new List<VisualElement>();

			return new List<VisualElement>
			{
				PropRefundInfoTooltip.CreateForSlotCrafter(propHandle)
			};
		}

		var elements = base.createTooltips(requestedTags);

		if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return elements;

		addActiveStatusTooltip(_propTooltip);

		var separator = new VisualElement();
		separator.AddToClassList("tooltip-rule");
		_propTooltip.extraContent.Add(separator);

		var craftingHeader = new Label { text = "Currently crafting:" };
		craftingHeader.AddToClassList("hudtext");
		craftingHeader.AddToClassList("tooltip-section-header");
		_propTooltip.extraContent.Add(craftingHeader);

		var craftingLabel = new Label { name = "crafting-item" };
		craftingLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(craftingLabel);

		var timerLabel = new Label { name = "crafting-timer" };
		timerLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(timerLabel);

		addFluidOnlyNeedTooltip(propHandle, _propTooltip);

		var upgradeSlots = PropPrototypes.instance[PropPrototypeId].upgradeSlots;
		// Rebuilt in upgradeSlots order so updateTooltips can pair each element with its slot by
		// index.
		_upgradeElements.Clear();
		if (upgradeSlots.Count > 0)
		{
			var upgradeSeparator = new VisualElement();
			upgradeSeparator.AddToClassList("tooltip-rule");
			_propTooltip.extraContent.Add(upgradeSeparator);

			var upgradeHeader = new Label { text = "Upgrades:" };
			upgradeHeader.AddToClassList("hudtext");
			upgradeHeader.AddToClassList("tooltip-section-header");
			_propTooltip.extraContent.Add(upgradeHeader);

			foreach (var slot in upgradeSlots)
			{
				var upgradeElement = new UpgradeStatusElement();
				upgradeElement.upgradeName = slot.upgradeName;
				upgradeElement.upgradeDesc = slot.desc;
				upgradeElement.SetItem(slot.itemType);
				upgradeElement.SetActive(false);
				upgradeElement.SetNodeRequired(slot.nodeIndex >= 0);
				_upgradeElements.Add(upgradeElement);
				_propTooltip.extraContent.Add(upgradeElement);
			}
		}

		// Only a non-null recipe tooltip is added.
		var recipeInfo = RecipeInfoTooltip.Create(GetCurrentRecipe(propHandle));
		if (recipeInfo != null)
		{
			elements.Add(recipeInfo);
		}

		return elements;
	}

	unsafe public override void updateTooltips(TooltipRequestTags requestedTags) {
		base.updateTooltips(requestedTags);

		if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return;

		var hasPower = propHandle.p->getNode(0).p->satisfied;
		// Null-conditional lookups let this run even when the tooltip or its elements are absent.
		var activeStatus = _propTooltip?.Q<StatusElement>("satisfied");
		if (activeStatus != null)
		{
			activeStatus.status = hasPower ? "Active" : "Inactive";
			activeStatus.SetCorrectness(hasPower);
		}

		var craftingItemLabel = _propTooltip?.extraContent.Q<Label>("crafting-item");
		var recipe = GetCurrentRecipe(propHandle);
		if (craftingItemLabel != null && recipe != null)
		{
			var itemProto = InventoryItemPrototypes.instance[recipe.outputId];
			craftingItemLabel.text = $"{itemProto.name} x{recipe.outputAmount}";
		}

		var craftingTimerLabel = _propTooltip?.extraContent.Q<Label>("crafting-timer");
		if (craftingTimerLabel != null)
		{
			craftingTimerLabel.text = FormatTimeRemaining(propHandle);
		}

		updateFluidOnlyNeedTooltip(propHandle, _propTooltip);

		var world = PiperMain.p.game.world;
		var prop = propHandle.p;
		var upgradeSlots = PropPrototypes.instance[PropPrototypeId].upgradeSlots;
		// Bounded by both counts so a mismatch between slots and built elements cannot index past
		// either list.
		for (int i = 0; i < upgradeSlots.Count && i < _upgradeElements.Count; i++)
		{
			var slot = upgradeSlots[i];
			_upgradeElements[i].SetActive(prop->getUpgraded(slot.group));

			if (slot.nodeIndex >= 0 && prop->nodeCount > slot.nodeIndex)
			{
				var node = world.get(prop->getNode(slot.nodeIndex));
				// Uses the first Input connection point on the slot's node.
				ConnectionPoint* input = null;
				for (int j = 0; j < node->connectionPointCount; j++)
				{
					var cp = world.get(node->getConnectionPoint(j));
					if (cp->connectionType == ConnectionPointType.Input)
					{
						input = cp;
						break;
					}
				}

				var fluid = FluidPrototypeId.None;
				string status;
				bool correct;
				// Status order: no input or no link gives Not Connected, a link carrying no fluid
				// gives Empty Pipe, a satisfied node gives Connected, and anything else gives
				// Wrong Fluid.
				if (input == null || input->connectedTo == null)
				{
					status = "Not Connected";
					correct = false;
				}
				else
				{
					fluid = world.get(input->connectedTo)->currentItemType;
					if (fluid == FluidPrototypeId.None)
					{
						status = "Empty Pipe";
						correct = false;
					}
					else if (node->satisfied)
					{
						status = "Connected";
						correct = true;
					}
					else
					{
						status = "Wrong Fluid";
						correct = false;
					}
				}

				_upgradeElements[i].SetNodeStatus(fluid, status, correct);
			}
		}
	}

	static unsafe string FormatTimeRemaining(PropHandle propHandle)
	{
		// ulong.MaxValue marks that no craft is scheduled.
		if (propHandle.p->data.slotCrafter.nextMakeTick >= ulong.MaxValue)
			return "Idle";

		// Divided as double to keep fractions; e.g. at 30 ticks per second, 90 ticks left gives 3
		// seconds.
		var seconds = (propHandle.p->data.slotCrafter.nextMakeTick - PiperMain.p.game.world.data.currentTick) / (double)Constants.TICKS_PER_SECOND;
		return $"Ready in {Utils.formatSecondsAsTime(seconds)}";
	}
}
