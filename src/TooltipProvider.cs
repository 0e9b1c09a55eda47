using System.Collections.Generic;
using UnityEngine.UIElements;

/// <summary>Builds the tooltips shown while the cursor rests on this object.</summary>
public interface TooltipProvider {
    public List<VisualElement> createTooltips(TooltipRequestTags requestedTags);

    public void updateTooltips(TooltipRequestTags requestedTags);
}
