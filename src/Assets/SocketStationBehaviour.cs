/*
 * Socket station variant of the slot crafter that is refundable and movable. It makes its
 * UpgradeAddPart child visible on reset, and shows each upgrade node object only while the upgrade
 * at the same index is installed.
 */
using UnityEngine;

public class SocketStationBehavior : SlotCrafterBehavior, IAmMovable {
	public GameObject[] upgradeNodeObjects;

	public override bool IsRefundable => true;

	public SocketStationBehavior() : base(PropPrototypeId.SocketStation) { }

	public override void resetVisualisation(bool isNewlyPlacedByPlayer) {
		base.resetVisualisation(isNewlyPlacedByPlayer);

		GetComponentInChildren<UpgradeAddPart>(true).SetAllowVisibility(true);
	}

	unsafe public override void updateVisualisation() {
		base.updateVisualisation();
		
		if (upgradeNodeObjects == null) return;
		
		for (int i = 0; i < upgradeNodeObjects.Length; i++) {
			bool active = propHandle.p->getUpgraded(i);
			upgradeNodeObjects[i].SetActive(active);
		}
	}

	public PropHandle GetHandle() {
		return propHandle;
	}

	public GameObject GetGameObject() {
		return gameObject;
	}
}
