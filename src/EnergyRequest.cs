/// <summary>
/// Pairs a FacebookUser with two flags; IsSelected always starts false and IsGame defaults to
/// false.
/// </summary>
public class EnergyRequest {
    public FacebookUser User;
    public bool IsGame;
    public bool IsSelected;

    public EnergyRequest(FacebookUser iUser) : this(iUser, false) {}

    public EnergyRequest(FacebookUser iUser, bool iIsGame) {
        User = iUser;
        IsGame = iIsGame;
        IsSelected = false;
    }
}
