/*
 * Owns the simulated world and the objects that show it. Each update first applies the queued
 * input actions, each checking and spending inventory before changing world data. The world then
 * steps as many ticks as the accumulated time calls for. Props exist both in the world and as a
 * copy of their registered prefab, linked by the handle's index in propObjects. Prop data is
 * reached by raw pointer into the world's slabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the world: applies the queued input actions, advances the tick at
/// Constants.ticksPerSecond and spawns and removes the objects of props.
/// </summary>
public unsafe class Game {
    public FirstPersonController playerObject;
    public World world = new World();
    public InputActionManager inputActionManager = new InputActionManager();
    /// <summary>Prefab of each prop kind, set by the scene.</summary>
    public Dictionary<PropPrototypeId, GameObject> propPrefabs = new Dictionary<PropPrototypeId, GameObject>();
    public Dictionary<int, PropBehaviour> propObjects = new Dictionary<int, PropBehaviour>();

    private double _time;

    public void update(float deltaTime) {
        foreach (object action in inputActionManager.takeAll()) {
            apply(action);
        }
        // Ticks follow total elapsed time: at 60 ticks a second, one 1/60 s frame steps one tick
        // and a single 0.5 s update steps 30.
        _time += deltaTime;
        // The small margin keeps float frame times from dropping a tick.
        while (world.data.currentTick < (ulong)(_time * Constants.ticksPerSecond + 1e-3)) {
            world.step();
        }
    }

    public PropBehaviour spawnProp(PropPrototypeId prototypeId, Vector3 position, Quaternion rotation) {
        PropHandle handle = world.spawnProp(prototypeId, position, rotation);
        // The copy has no parent, so it leaves the inactive holder; its name is reset from the
        // "(Clone)" default to the id, the name Scene.Look finds it by.
        GameObject gameObject = Object.Instantiate(propPrefabs[prototypeId]);
        gameObject.name = prototypeId.ToString();
        gameObject.transform.position = position;
        gameObject.transform.rotation = rotation;
        gameObject.SetActive(true);
        PropBehaviour behaviour = gameObject.GetComponent<PropBehaviour>();
        behaviour.Bind(handle);
        propObjects[handle.index] = behaviour;
        return behaviour;
    }

    public void removeProp(int index) {
        PropBehaviour behaviour = propObjects[index];
        propObjects.Remove(index);
        behaviour.PrepareForPool();
        Object.Destroy(behaviour.gameObject);
        world.removeProp(index);
    }

    public Prop* getProp(PropNetworkIdentifier prop) {
        return world.props.slabs.get(prop.index);
    }

    private void apply(object action) {
        World.Inventory inventory = world.data.inventory;
        switch (action) {
            case PlacePropWithCostData place: {
                // A kind with no cost entry gets an empty list and is placed for free; when
                // takeAll fails, nothing spawns.
                Constants.propCosts.TryGetValue(place.propPrototypeId, out var costs);
                costs ??= Array.Empty<(InventoryItemPrototypeId, int)>();
                if (!inventory.takeAll(costs)) {
                    return;
                }
                spawnProp(place.propPrototypeId, place.position, Quaternion.Euler(place.eulerRotation));
                break;
            }
            case CollectPartData collect: {
                Prop* p = getProp(collect.prop);
                CollectablePartData part = Constants.multiPartCollectableMap[p->prototypeId][collect.partIndex];
                // Already collected parts are skipped before the needed item is taken, so a repeat
                // action costs nothing.
                if (p->data.multiPart.getCollected(collect.partIndex)) {
                    return;
                }
                if (part.neededItem != InventoryItemPrototypeId.None && !inventory.take(part.neededItem, 1)) {
                    return;
                }
                p->data.multiPart.setCollected(collect.partIndex, true);
                inventory.addAll(part.refund);
                break;
            }
            case SetPropUpgradeSlotData upgrade: {
                Prop* p = getProp(upgrade.prop);
                // A Socket is only spent when turning an empty slot on; setting one already
                // upgraded, or switching one off, is free.
                if (upgrade.upgraded && !p->getUpgraded(upgrade.index) && !inventory.take(InventoryItemPrototypeId.Socket, 1)) {
                    return;
                }
                p->setUpgraded(upgrade.index, upgrade.upgraded);
                break;
            }
            case InsertMakerInputData insert: {
                ref Prop.ItemMakerData maker = ref getProp(insert.prop)->data.itemMaker;
                // Inserts as much Obtainium as both room and stock allow: with maxInput 10, 7
                // inside and 5 held, amount is 3.
                int amount = Math.Min(maker.maxInput - maker.inputCount, inventory.getCount(InventoryItemPrototypeId.Obtainium));
                if (amount > 0 && inventory.take(InventoryItemPrototypeId.Obtainium, amount)) {
                    maker.inputCount += amount;
                }
                break;
            }
            case CollectMakerOutputData collect: {
                ref Prop.ItemMakerData maker = ref getProp(collect.prop)->data.itemMaker;
                // Moves the whole output count of LightUnit in one step, then empties the maker.
                inventory.add(Constants.makerOutputItem, maker.outputCount);
                maker.outputCount = 0;
                break;
            }
        }
    }
}
