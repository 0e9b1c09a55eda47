/// <summary>
/// Each value is unlocked or not in World.ResearchData.
/// </summary>
public enum ResearchId {
    Base,
    Lights,
    DisintegrationTool,
    Disassembly,
}
