/// <summary>
/// Flags choosing which tooltips a TooltipProvider builds; Normal is the only one.
/// </summary>
[System.Flags]
public enum TooltipRequestTags {
    Normal = 1,
}
