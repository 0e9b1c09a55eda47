/*
 * Same collect flow as the stepped output slot, but the amount is shown as a fraction of
 * maxAmount. Collecting also clears the HUD tooltip and plays a particle burst sized by the amount
 * taken. SetAmount keeps the collider enabled only while the slot is non-empty.
 */
using System;
using UnityEngine;

public class StackOutputSlotContinuous : MachinePart, IInteractable {
	public BaseIndicator hasItemIndicator;
	public BaseContinuousIndicator itemAmountContinuousIndicator;
	public InventoryItemPrototypeId containedItem;
	
	public ParticleSystem collectedSystem;

	public int amount;
	public int maxAmount;

	public void SetAmount(int newAmount) {
		amount = Math.Min(newAmount, maxAmount);
		if (hasItemIndicator != null) {
			hasItemIndicator.SetState(amount > 0);
		}
		if (itemAmountContinuousIndicator != null) {
			// The float cast keeps the fraction from truncating; for example, 3 of 12 gives 0.25.
			itemAmountContinuousIndicator.SetState((float)amount / maxAmount);
		}

		GetComponent<Collider>().enabled = amount > 0;
	}

	public bool IsFull() {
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
		// Clears the tooltip because the slot is about to become empty.
		FindAnyObjectByType<GameHud>().ClearTooltip();
		if (collectedSystem != null) {
			// Sized before SetAmount(0) resets the amount: 10 particles per item, so 4 items give
			// a burst of 40.
			collectedSystem.emission.SetBurst(0, new ParticleSystem.Burst(0, 10 * amount));
			collectedSystem.Play();
		}
		
		SetAmount(0);
	}

	public bool IsInteractable(InteractionMode interactionMode) {
		return amount > 0;
	}
	
	public GameObject GetGameObject() {
		return gameObject;
	}

	public override void resetVisualization() {
		base.resetVisualization();
	}
}
