/*
 * Input slot of a stacking maker that takes Obtainium. resetVisualization must run before
 * SetSlotMaxSize: it builds the map of step indicators, keyed by each child's integer name, that
 * SetSlotMaxSize chooses from. SetAmount clamps the count and shows it on the chosen indicator.
 * Interaction labels how much can be inserted and queues an InsertMakerInputData action.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using UnityEngine;

public class StackInputSlot : MachinePart, IInteractable {
	public BaseIndicator hasItemIndicator;
	public BaseStepIndicator itemAmountIndicator;
	private Dictionary<int, BaseStepIndicator> stackIndicators;

	public int amount;
	public int maxAmount;

	public override void resetVisualization() {
		base.resetVisualization();
		stackIndicators = new Dictionary<int, BaseStepIndicator>();
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			// Every child must be named as an integer; a non-numeric name makes int.Parse throw,
			// and a repeated number makes Add throw.
			int id = int.Parse(child.gameObject.name);
			stackIndicators.Add(id, child.GetComponent<BaseStepIndicator>());
		}
	}

	public void SetAmount(int newAmount) {
		// Clamped only from above; for example, maxAmount 5 with newAmount 8 stores 5.
		amount = Math.Min(newAmount, maxAmount);
		if (hasItemIndicator != null) {
			hasItemIndicator.SetState(amount > 0);
		}
		itemAmountIndicator.SetState(amount);
	}

	public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage) {
		Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;

		int currentInput = 0;
		int maxInput = 0;

		if (prop->prototypeId == PropPrototypeId.VendingMachine) {
			maxInput = prop->data.itemMaker.maxInput;
			currentInput = prop->data.itemMaker.inputCount;
		} else {
			// Only VendingMachine props are handled; any other prototype reaches a release
			// assertion.
			SUtil.ReleaseAssert(false, "");
		}

		int heldObtainium = PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium);
		// Insertable amount is the smaller of free space and held stock; for example, max 10,
		// current 7, held 5 gives 3.
		int insertAmount = Math.Min(maxInput - currentInput, heldObtainium);

		if (insertAmount == 0) {
			text = "Insert " + InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].name;
			actionEnabled = false;
			errorMessage = "";
			return;
		}

		text = $"Insert {InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].name} x{insertAmount}";
		actionEnabled = true;
		errorMessage = "";
	}

	public HandGesture GetHandGesture() {
		return HandGestures.IfUsable(this, HandGesture.PutItem);
	}

	public bool TryGetHandItem(out InventoryItemPrototypeId item, out bool available) {
		item = InventoryItemPrototypeId.Obtainium;
		available = HandGestures.HasItem(item, 1);
		return true;
	}

	public void Interact(InteractionMode interactionMode) {
		Debug.Log("Interacted with StackInput");
		PiperMain.p.game.inputActionManager.add(new InsertMakerInputData {
			prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
		});
	}

	public void SetSlotMaxSize(int newMax) {
		maxAmount = newMax;

		// Disable all indicators, the seek out the correct indicator to use for bounds of num of items in slot

		foreach ((int keySize, BaseStepIndicator baseIndicator) in stackIndicators) {
			// Hides every indicator so that only the one chosen below stays active.
			baseIndicator.gameObject.SetActive(false);
		}

		BaseStepIndicator newIndicator = null;
		// The first indicator found going down is the largest keyed at most newMax.
		for (int i = newMax; i > 0; i--) {
			if (stackIndicators.ContainsKey(i) && newIndicator == null) {
				newIndicator = stackIndicators[i];
			}
		}

		if (newIndicator == null) {
			// Falls back to the last entry when no indicator is keyed at most newMax.
			newIndicator = stackIndicators.Last().Value;
		}

		itemAmountIndicator = newIndicator;

		itemAmountIndicator.gameObject.SetActive(true);
		// Reapplies the current amount so the new indicator matches the old one.
		itemAmountIndicator.SetState(amount);
	}

	public bool IsInteractable(InteractionMode interactionMode) {
		return true;
	}

	public GameObject GetGameObject() {
		return gameObject;
	}
}
