/// <summary>A machine of crafting slots; each slot turns its recipe's inputs into output over the craft time.</summary>
public unsafe class SlotCrafterBehavior : PropBehaviour {
    public static SlotCrafterRecipe GetCurrentRecipe(PropHandle handle) {
        return Constants.slotCrafterRecipes[handle.p->prototypeId];
    }

    /// <summary>Takes the output, else takes the input back, else puts the inputs in (or starts a recipe without inputs).</summary>
    public void InteractWithSlot(int slot) {
        World world = PiperMain.p.game.world;
        World.Inventory inventory = world.data.inventory;
        Prop* p = propHandle.p;
        SlotCrafterRecipe recipe = GetCurrentRecipe(propHandle);
        if (p->data.slotCrafter.getOutput(slot)) {
            inventory.add(recipe.outputId, recipe.outputAmount);
            p->data.slotCrafter.setOutput(slot, false);
        } else if (p->data.slotCrafter.getInput(slot)) {
            // A recipe without inputs is crafting and has nothing to give back.
            if (recipe.HasInput) {
                inventory.addAll(recipe.inputs);
                p->data.slotCrafter.setInput(slot, false);
            }
        } else if (inventory.takeAll(recipe.inputs)) {
            p->data.slotCrafter.setInput(slot, true);
            p->data.slotCrafter.doneTick[slot] = world.data.currentTick + (ulong)(recipe.craftTime * Constants.ticksPerSecond);
        }
    }

    /// <summary>Superfill: every slot not already crafting is interacted with.</summary>
    public void SuperInteraction() {
        foreach (SlotCrafterSlot slot in GetComponentsInChildren<SlotCrafterSlot>(true)) {
            if (!propHandle.p->data.slotCrafter.getInput(slot._editorOnlySlotIndex)) {
                InteractWithSlot(slot._editorOnlySlotIndex);
            }
        }
    }
}
