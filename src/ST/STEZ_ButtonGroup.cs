/// <summary>
/// A button made of buttons: a press of a child (or of a nested group) is recorded as the caller
/// and the group reports itself to its controller in its place.
/// </summary>
public class STEZ_ButtonGroup : STEZ_ButtonAction {
    private STEZ_ButtonAction mCaller;

    /// <summary>
    /// The child pressed last (the group itself when it was pressed directly).
    /// </summary>
    public STEZ_ButtonAction GetCaller() {
        return mCaller;
    }

    internal void SetCaller(STEZ_ButtonAction iCaller) {
        mCaller = iCaller;
    }
}
