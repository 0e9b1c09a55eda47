/// <summary>
/// Implemented by objects a mode can highlight; PlaceableLampBehavior stores it in a flag.
/// </summary>
public interface IGetHighlighted {
    public void HighlightOn();

    public void HighlightOff();
}
