/*
 * Shows per-sector progress of upgraded access servers, using one SectorRowElement per entry in
 * the sector name table, built once and indexed by SectorId. UpdateElement scans the world's prop
 * slabs. For each allocated, upgraded access server it sends that sector's best access level, next
 * level-up tick, last effort and the current tick to the sector's row, and records the level for
 * HasDiscoveredAnySector. Visibility pairs the display style with an "offscreen" class, so showing
 * and hiding can be styled as transitions.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

public class AccessServerProgressListElement : VisualElement {
    public class UxmlFactory : UxmlFactory<AccessServerProgressListElement> { }

    private readonly Dictionary<SectorId, SectorRowElement> _rows = new Dictionary<SectorId, SectorRowElement>();
    private readonly Dictionary<SectorId, int> _sectorLevels = new Dictionary<SectorId, int>();

    public bool HasDiscoveredAnySector => _sectorLevels.Count > 0;

    public AccessServerProgressListElement() {
        AddToClassList("access-server-progress-list");
        // Starts hidden and offscreen; SetVisible changes the class only when visibility actually
        // flips.
        AddToClassList("offscreen");
        style.display = DisplayStyle.None;
        for (int i = 0; i < Constants.sectorNames.Length; i++) {
            SectorId sector = (SectorId)i;
            var row = new SectorRowElement(sector);
            Add(row);
            _rows[sector] = row;
        }
    }

    public void SetVisible(bool visible) {
        bool wasVisible = style.display == DisplayStyle.Flex;
        style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
        // On a hidden-to-shown change the class is removed 50 ms later rather than together with
        // the display change; hiding adds it back at once.
        if (visible && !wasVisible)
            schedule.Execute(() => RemoveFromClassList("offscreen")).StartingIn(50);
        else if (!visible && wasVisible)
            AddToClassList("offscreen");
    }

    public void SetPreview() {
        SetVisible(true);
        int level = 1;
        foreach (SectorRowElement row in _rows.Values) {
            // Preview levels cycle 1 to 7 over the rows: after 7, (7 % 7) + 1 gives 1 again. Only
            // level-1 rows show unopened gates.
            row.UpdateRow(level, 5400ul * (ulong)level, 1, 0, level == 1);
            level = (level % 7) + 1;
        }
    }

    public void DebugToggleVisible() {
        bool visible = style.display == DisplayStyle.Flex;
        SetVisible(!visible);
    }

    public void ResetForRespawn() {
        SetVisible(false);
        foreach (SectorRowElement row in _rows.Values)
            row.ResetForRespawn();
    }

    public unsafe void UpdateElement(World world) {
        // Cleared on every call, so a sector whose server is gone stops counting as discovered,
        // though its row keeps its last values.
        _sectorLevels.Clear();
        for (int i = 0; i < world.props.slabs.size; i++) {
            Prop* p = world.props.slabs.get(i);
            if (p->slabHeader.allocated && p->prototypeId == PropPrototypeId.AccessServer && p->getUpgraded(0)) {
                SectorId sector = p->data.accessServer.sector;
                int bestLevel = world.getSectorAccessLevel(sector);
                // True when the best access level for the sector is higher than the highest door
                // level already opened there.
                bool hasUnopenedAccessCardGates = bestLevel > world.getHighestOpenedDoorAccessLevel(sector);
                _rows[sector].UpdateRow(
                    bestLevel,
                    p->data.accessServer.nextLevelUpTick,
                    p->data.accessServer.lastEffort,
                    world.data.currentTick,
                    hasUnopenedAccessCardGates);
                _sectorLevels[sector] = bestLevel;
            }
        }
    }
}
