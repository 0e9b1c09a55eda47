using UnityEngine;
using UnityEngine.UIElements;

/// <summary>An icon with an outline; the icon element holds content and takes a tint.</summary>
public class PulseIcon : VisualElement {
    public VisualElement IconElement { get; } = new VisualElement();
    public Color Tint { get; private set; }

    public PulseIcon(VectorImage icon, VectorImage outline, string className) {
        AddToClassList(className);
        IconElement.AddToClassList(className + "-icon");
        Add(IconElement);
    }

    public void SetTint(Color color) {
        Tint = color;
    }
}
