/*
 * Contract for objects that build tooltip elements for the requested tags and refresh them later.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

public interface TooltipProvider
{
    List<VisualElement> createTooltips(TooltipRequestTags requestedTags);
    void updateTooltips(TooltipRequestTags requestedTags);
}
