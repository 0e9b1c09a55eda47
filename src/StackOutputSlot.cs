/*
 * Output slot holding up to maxAmount of containedItem. SetAmount updates the indicators and
 * enables the slot's collider only while it holds something. Collecting through Interact or
 * ClearToInventory queues a CollectMakerOutputData action and zeroes the local amount at once,
 * without waiting for the action.
 */
using System;
using UnityEngine;

public class StackOutputSlot : MachinePart, IInteractable {
	public BaseIndicator hasItemIndicator;
	public StackingIndicator itemAmountIndicator;
	public InventoryItemPrototypeId containedItem;

	public int amount;
	public int maxAmount;

	public void SetAmount(int newAmount) {
		// Clamped only from above; values over maxAmount are cut to it.
		amount = Math.Min(newAmount, maxAmount);
		if (hasItemIndicator != null) {
			hasItemIndicator.SetState(amount > 0);
		}
		if (itemAmountIndicator != null) {
			itemAmountIndicator.SetState(amount);
		}

		// Requires a Collider on this object; an empty slot cannot be hit.
		GetComponent<Collider>().enabled = amount > 0;
	}

	public bool IsFull() {
		// Exact equality is enough, because SetAmount never stores more than maxAmount.
		return amount == maxAmount;
	}

	public void ClearToInventory() {
		PiperMain.p.game.inputActionManager.add(new CollectMakerOutputData { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()) });
		SetAmount(0);
	}

	public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage) {
		var itemProto = InventoryItemPrototypes.instance[containedItem];
		text = $"Take {itemProto.name} x{amount}";
		actionEnabled = true;
		errorMessage = "";
	}

	public HandGesture GetHandGesture() {
		return HandGestures.IfUsable(this, HandGesture.Collect);
	}

	public void Interact(InteractionMode interactionMode) {
		PiperMain.p.game.inputActionManager.add(new CollectMakerOutputData {
			prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
		});
		SetAmount(0);
	}

	public bool IsInteractable(InteractionMode interactionMode) {
		return amount > 0;
	}

	public GameObject GetGameObject() {
		return gameObject;
	}
}
