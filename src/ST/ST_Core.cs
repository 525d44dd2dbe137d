/// <summary>
/// Holds the framework's parameters.
/// </summary>
public class ST_Core : ST_Singleton<ST_Core> {
    public ST_Time.Parameters TimeParameters = new ST_Time.Parameters();
    public ST_UIManager.Parameters UIManagerParameters = new ST_UIManager.Parameters();
}
