using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class CollectableItemBehavior : PropBehaviour, IInteractable
{
	[FormerlySerializedAs("givenItem")]
	public InventoryItemPrototypeId editorOnly_givenItem = InventoryItemPrototypeId.GreenSlate;

	[FormerlySerializedAs("amount")]
	public int editorOnly_amount = 1;

	public ResearchId editorOnly_requiredResearch = ResearchId.Base;

	public CollectableItemBehavior(PropPrototypeId propPrototypeId)
		: base(propPrototypeId)
	{
	}

	public virtual float interactionTime()
	{
		return 0f;
	}

	public unsafe virtual void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
	{
		Prop* ptr = propHandle.p;
		text = "Take " + InventoryItemPrototypes.instance[ptr->data.collectable.givenItem].name;
		string text2 = ErrorMessage();
		actionEnabled = text2 == "";
		errorMessage = text2;
	}

	public unsafe string ErrorMessage()
	{
		Prop* ptr = propHandle.p;
		if (!PiperMain.p.game.world.data.researchData.getUnlocked(ptr->data.collectable.requiredId))
		{
			return $"Requires research {ptr->data.collectable.requiredId}";
		}
		return "";
	}

	public unsafe void Interact(InteractionMode interactionMode)
	{
		Prop* ptr = propHandle.p;
		if (PiperMain.p.game.world.data.researchData.getUnlocked(ptr->data.collectable.requiredId))
		{
			PiperMain.p.game.inputActionManager.add(new CollectCollectableData
			{
				prop = new PropNetworkIdentifier(this)
			});
		}
	}

	public bool IsInteractable(InteractionMode interactionMode)
	{
		return ErrorMessage() == "";
	}

	public GameObject GetGameObject()
	{
		return base.gameObject;
	}

	public override System.Collections.Generic.List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
	{
		if (requestedTags.HasFlag(TooltipRequestTags.PropRefund))
		{
			if (!IsRefundable)
			{
				return new System.Collections.Generic.List<VisualElement>();
			}
			System.Collections.Generic.List<VisualElement> list = new System.Collections.Generic.List<VisualElement>();
			list.Add(PropRefundInfoTooltip.Create(propHandle));
			return list;
		}
		if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			return new System.Collections.Generic.List<VisualElement>();
		}
		System.Collections.Generic.List<VisualElement> list2 = new System.Collections.Generic.List<VisualElement>();
		list2.Add(PropRefundInfoTooltip.CreateForCollectable(propHandle));
		return list2;
	}

	public override void updateTooltips(TooltipRequestTags requestedTags)
	{
	}

	public virtual void StartVisuals()
	{
	}

	public virtual void EndVisuals()
	{
	}

	public virtual void UpdateVisuals()
	{
	}

	public virtual void ResetVisuals()
	{
	}

	public virtual bool IsBeingInteractedWith()
	{
		return false;
	}

	public virtual CrosshairStyle GetCrosshairStyle()
	{
		return CrosshairStyle.Collecting;
	}
}
