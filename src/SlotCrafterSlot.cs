/*
 * One slot of a slot-crafting machine. Every query reads this slot's input and output flags
 * through the owning SlotCrafterBehavior's prop pointer, using `_editorOnlySlotIndex`, along with
 * the machine's current recipe. From these it derives the action label, hand gesture, hologram
 * state and tooltips. Interaction is handed back to SlotCrafterBehavior: with the input modifier
 * held it calls SuperInteraction, otherwise InteractWithSlot for this slot. createTooltips stores
 * which of three states it built, so updateTooltips can tell the HUD when the slot has moved to
 * another state.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UIElements;

public class SlotCrafterSlot : MachinePart, IInteractable, IGetHighlighted, TooltipProvider {
	public int _editorOnlySlotIndex;

	public HologramObject hologram;

	private RecipeInfoTooltip _tooltip;

	private SlotTooltipState _tooltipState;

	/// <summary>
	/// True only when the inventory holds at least the required count for every (item, amount)
	/// pair. For example, needing (X, 3) while holding 2 gives false. A recipe with no input pairs
	/// gives true, because All over an empty sequence is true.
	/// </summary>
	private static bool HasAllInputs(SlotCrafterRecipe recipe) {
		return recipe.inputs.All(i => PiperMain.p.game.world.data.inventory.getCount(i.Item1) >= i.Item2);
	}

	/// <summary>
	/// For example, verb "Take" with amount 2 gives "Take 2 " followed by the item prototype's
	/// name.
	/// </summary>
	private static string SingleItemVerb(string verb, InventoryItemPrototypeId itemId, int amount) {
		return $"{verb} {amount} {InventoryItemPrototypes.instance[itemId].name}";
	}

	public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage) {
		var machineBehavior = owner.GetComponent<SlotCrafterBehavior>();
		var propHandle = machineBehavior.propHandle;
		var prop = propHandle.p;
		var hasInput = prop->data.slotCrafter.getInput(_editorOnlySlotIndex);
		var hasOutput = prop->data.slotCrafter.getOutput(_editorOnlySlotIndex);
		var recipe = SlotCrafterBehavior.GetCurrentRecipe(propHandle);
		// canStart is only the negation of recipe.HasInput. The branches below combine it with the
		// slot's own input and output flags.
		var canStart = !recipe.HasInput;
		errorMessage = "";

		// hide button if not needed
		if (hasOutput) {
			// A filled output takes precedence over every other state, so the action is always to
			// take the recipe's output amount.
			text = SingleItemVerb("Take", recipe.outputId, recipe.outputAmount);
			actionEnabled = true;
		} else if (hasInput && canStart) {
			// The input flag is set while the recipe reports no input, so the label is shown but
			// the action is disabled.
			text = "Crafting";
			actionEnabled = false;
		} else if (hasInput) {
			// With exactly one input pair, the label names that item and amount. With several
			// pairs, it falls back to a generic label.
			text = recipe.inputs.Length == 1
				? SingleItemVerb("Take", recipe.inputs[0].Item1, recipe.inputs[0].Item2)
				: "Empty input";
			actionEnabled = true;
		} else if (canStart) {
			text = "Start";
			actionEnabled = true;
		} else {
			text = recipe.inputs.Length == 1
				? SingleItemVerb("Put", recipe.inputs[0].Item1, recipe.inputs[0].Item2)
				: "Fill input";
			// This is the only branch that depends on the player's inventory. It is enabled only
			// when every input pair is covered.
			actionEnabled = HasAllInputs(recipe);
			if (!actionEnabled) {
				errorMessage = "Missing required items";
			}
		}

		// further overrides
		if (PiperMain.p.input.GetModifier()) {
			// The modifier overrides whatever the branches chose. This matches Interact, which
			// routes to SuperInteraction under the same modifier.
			text = "Superfill";
			actionEnabled = true;
			errorMessage = "";
		}
	}

	/// <summary>
	/// Follows the same precedence as GetPrimaryVerb: output gives Collect, input with a recipe
	/// lacking input gives Lowered, any other input gives Collect, no flags with no recipe input
	/// gives Press, and otherwise PutItem. The modifier is not considered here.
	/// </summary>
	public unsafe HandGesture GetHandGesture() {
		var machineBehavior = owner.GetComponent<SlotCrafterBehavior>();
		var prop = machineBehavior.propHandle.p;
		var recipe = SlotCrafterBehavior.GetCurrentRecipe(owner.GetComponent<SlotCrafterBehavior>().propHandle);
		var hasInput = prop->data.slotCrafter.getInput(_editorOnlySlotIndex);
		if (prop->data.slotCrafter.getOutput(_editorOnlySlotIndex)) {
			return HandGesture.Collect;
		}

		if (hasInput) {
			if (!recipe.HasInput) {
				return HandGesture.Lowered;
			}
			return HandGesture.Collect;
		}

		if (!recipe.HasInput) {
			return HandGesture.Press;
		}

		return HandGesture.PutItem;
	}

	public bool TryGetHandItem(out InventoryItemPrototypeId item, out bool available) {
		var recipe = SlotCrafterBehavior.GetCurrentRecipe(owner.GetComponent<SlotCrafterBehavior>().propHandle);
		if (!recipe.HasInput) {
			item = InventoryItemPrototypeId.None;
			available = false;
			return false;
		}

		// The hand-held check is made per pair, stopping at the first pair not held. When every
		// pair is held, FirstOrDefault yields the tuple's default value, and the comparison with
		// None below decides availability.
		var missing = recipe.inputs.FirstOrDefault(i => !HandGestures.HasItem(i.Item1, i.Item2));
		available = missing.Item1 == InventoryItemPrototypeId.None;
		// Shows the first input when everything is held, otherwise the first missing item.
		item = available ? recipe.inputs[0].Item1 : missing.Item1;
		return true;
	}

	public void Interact(InteractionMode interactionMode) {
		if (PiperMain.p.input.GetModifier()) {
			owner.GetComponent<SlotCrafterBehavior>().SuperInteraction();
			return;
		}
		owner.GetComponent<SlotCrafterBehavior>().InteractWithSlot(_editorOnlySlotIndex);
	}

	public bool IsInteractable(InteractionMode interactionMode) {
		return true;
	}

	public GameObject GetGameObject() {
		return gameObject;
	}

	public void HighlightOn() {
		if (hologram != null) {
			hologram.HologramVisibility(true);
			// The hologram state comes from CanAddOrIsOccupied.
			hologram.SetState(CanAddOrIsOccupied());
		}
	}

	public void HighlightOff() {
		if (hologram != null) {
			hologram.HologramVisibility(false);
		}
	}

	/// <summary>
	/// True when the slot already holds input or output, when the recipe needs no input, or when
	/// the inventory covers all inputs. It is false only for an empty slot whose recipe inputs
	/// cannot be paid.
	/// </summary>
	private unsafe bool CanAddOrIsOccupied() {
		var machineBehavior = owner.GetComponent<SlotCrafterBehavior>();
		var propHandle = machineBehavior.propHandle;
		var prop = propHandle.p;
		var hasInput = prop->data.slotCrafter.getInput(_editorOnlySlotIndex);
		var hasOutput = prop->data.slotCrafter.getOutput(_editorOnlySlotIndex);
		if (hasInput || hasOutput) {
			return true;
		}

		var recipe = SlotCrafterBehavior.GetCurrentRecipe(propHandle);
		return !recipe.HasInput || HasAllInputs(recipe);
	}

	public unsafe List<VisualElement> createTooltips(TooltipRequestTags requestedTags) {
		// Only Normal tooltip requests produce content. Any other request yields an empty list.
		if ((requestedTags & TooltipRequestTags.Normal) == 0) {
			return new List<VisualElement>();
		}

		var machineBehavior = owner.GetComponent<SlotCrafterBehavior>();
		var propHandle = machineBehavior.propHandle;
		var recipe = SlotCrafterBehavior.GetCurrentRecipe(propHandle);
		var hasOutput = propHandle.p->data.slotCrafter.getOutput(_editorOnlySlotIndex);
		var hasInput = propHandle.p->data.slotCrafter.getInput(_editorOnlySlotIndex);
		if (hasOutput) {
			// _tooltip is kept only in the Recipe state, so updateTooltips refreshes have-status
			// only for the recipe tooltip.
			_tooltip = null;
			_tooltipState = SlotTooltipState.Output;
			return new List<VisualElement> { ItemInfoTooltip.Create(recipe.outputId) };
		} else if (hasInput && recipe.HasInput) {
			_tooltip = null;
			_tooltipState = SlotTooltipState.Input;
			var tooltips = new List<VisualElement>();
			foreach (var input in recipe.inputs) {
				tooltips.Add(ItemInfoTooltip.Create(input.Item1));
			}

			return tooltips;
		} else {
			_tooltipState = SlotTooltipState.Recipe;

			_tooltip = RecipeInfoTooltip.Create(recipe, propHandle);
			return new List<VisualElement> { _tooltip };
		}
	}

	public unsafe void updateTooltips(TooltipRequestTags requestedTags) {
		// Runs regardless of requestedTags, unlike createTooltips.
		_tooltip?.UpdateHaveStatus();

		var machineBehavior = owner.GetComponent<SlotCrafterBehavior>();
		var propHandle = machineBehavior.propHandle;
		var hasOutput = propHandle.p->data.slotCrafter.getOutput(_editorOnlySlotIndex);
		var hasInput = propHandle.p->data.slotCrafter.getInput(_editorOnlySlotIndex);
		var recipe = SlotCrafterBehavior.GetCurrentRecipe(propHandle);
		// Recomputes the state with the same precedence as createTooltips. The HUD is marked dirty
		// only when the state differs from the one last built.
		var updatedState = hasOutput
			? SlotTooltipState.Output
			: hasInput && recipe.HasInput
				? SlotTooltipState.Input
				: SlotTooltipState.Recipe;
		if (updatedState != _tooltipState) {
			_tooltipState = updatedState;
			FindAnyObjectByType<GameHud>().MarkTooltipDirty();
		}
	}

	public override void resetVisualization() {
		base.resetVisualization();
		if (hologram != null) {
			HighlightOff();
		}
	}

	public override unsafe void updateVisualization() {
		base.updateVisualization();
		var prop = owner.GetComponent<SlotCrafterBehavior>().propHandle.p;
		var hasInput = prop->data.slotCrafter.getInput(_editorOnlySlotIndex);
		var hasOutput = prop->data.slotCrafter.getOutput(_editorOnlySlotIndex);
		// Requires children named "Output" and "Input" under this transform. Each child is shown
		// exactly while its flag is set.
		transform.Find("Output").gameObject.SetActive(hasOutput);
		transform.Find("Input").gameObject.SetActive(hasInput);
	}

	private enum SlotTooltipState {
		Recipe,
		Input,
		Output
	}
}
