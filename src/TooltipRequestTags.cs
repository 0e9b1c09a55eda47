[System.Flags]
public enum TooltipRequestTags {
    None = 0,
    Normal = 1,
}
