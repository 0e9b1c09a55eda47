/// <summary>Moves as much Obtainium into an item maker as fits.</summary>
public class InsertMakerInputData {
    public PropNetworkIdentifier prop;
}
