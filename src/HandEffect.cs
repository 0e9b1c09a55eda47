/// <summary>
/// Two named hand effects: a pipe being placed and a pipe being cut.
/// </summary>
public enum HandEffect {
    PipePlaced,
    PipeCut,
}
