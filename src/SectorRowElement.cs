/*
 * Shows one sector's row in a list. The row stays hidden until UpdateRow fills in the name, level,
 * countdown and gates mark. ResetForRespawn hides it again and blanks every label.
 */
using UnityEngine.UIElements;

/// <summary>One sector's row in the access-server list: name, level, time to the next level, gates mark.</summary>
public class SectorRowElement : VisualElement {
    private readonly SectorId _sector;
    private readonly Label _name = new Label { name = "name" };
    private readonly Label _level = new Label { name = "level" };
    private readonly Label _time = new Label { name = "time" };
    private readonly Label _gates = new Label { name = "gates" };

    public SectorRowElement(SectorId sector) {
        _sector = sector;
        AddToClassList("sector-row");
        Add(_name);
        Add(_level);
        Add(_time);
        Add(_gates);
        ResetForRespawn();
    }

    public void UpdateRow(int level, ulong nextLevelUpTick, int lastEffort, ulong currentTick, bool hasUnopenedAccessCardGates) {
        style.display = DisplayStyle.Flex;
        // The sector's value is its index in Constants.sectorNames, which follows the enum order.
        _name.text = Constants.sectorNames[(sbyte)_sector].FirstCharacterToUpper();
        _level.text = "Level " + level;
        // Ticks left divided by ticks per second, rounded down. A tick already reached shows zero,
        // because the unsigned subtraction would otherwise wrap.
        ulong seconds = nextLevelUpTick > currentTick ? (nextLevelUpTick - currentTick) / Constants.ticksPerSecond : 0;
        // Minutes and two-digit seconds: 125 seconds shows as 2:05.
        _time.text = $"{seconds / 60}:{seconds % 60:00}";
        _gates.text = hasUnopenedAccessCardGates ? "!" : "";
    }

    public void ResetForRespawn() {
        style.display = DisplayStyle.None;
        _name.text = _level.text = _time.text = _gates.text = "";
    }
}
