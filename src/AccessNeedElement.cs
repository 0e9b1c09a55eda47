/*
 * A UI Toolkit row for one access requirement. It shows a tinted hex icon holding a monogram, a
 * fixed name label and a status line. SetAccess fills in the icon and the name, and SetStatus
 * separately sets the status text and its correct or incorrect styling.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class AccessNeedElement : VisualElement {
    public class UxmlFactory : UxmlFactory<AccessNeedElement> { }

    private readonly PulseIcon _hex;
    private readonly Label _monogram;
    private readonly Label _nameLabel;
    private readonly Label _statusLabel;

    public AccessNeedElement() {
        AddToClassList("item-need");
        AddToClassList("access-need");
        _hex = new PulseIcon(
            Resources.Load<VectorImage>("Icons/sector_hex"),
            Resources.Load<VectorImage>("Icons/sector_hex_outline"),
            "access-need-hex"
        );
        Add(_hex);
        _monogram = new Label();
        _monogram.AddToClassList("sector-hex-monogram");
        // The monogram goes inside the icon's inner element, not the row, so it is drawn over the
        // hex.
        _hex.IconElement.Add(_monogram);
        _nameLabel = new Label { name = "name" };
        Add(_nameLabel);
        _statusLabel = new Label { name = "status" };
        Add(_statusLabel);
    }

    public void SetAccess(SectorId sector, int level) {
        string sectorName = Constants.sectorNames[(sbyte)sector];
        // A sector with no entry in the colour map gets a gray tint.
        _hex.SetTint(Constants.sectorColors.TryGetValue(sector, out Color color) ? color : Color.gray);
        // The monogram is the upper-cased first letter of the sector name followed by the level; a
        // sector named "alpha" at level 3 reads "A3".
        _monogram.text = sectorName.Substring(0, 1).ToUpper() + level;
        _nameLabel.text = "Access";
    }

    public void SetStatus(string status, bool correct) {
        _statusLabel.text = status;
        // Both the row and its status label get the class pair, and exactly one of "correct" or
        // "incorrect" is on at a time.
        foreach (VisualElement element in new VisualElement[] { this, _statusLabel }) {
            element.EnableInClassList("correct", correct);
            element.EnableInClassList("incorrect", !correct);
        }
    }
}
