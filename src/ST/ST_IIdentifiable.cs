/// <summary>
/// Gives an entry's ID, the key that ST_IdentifiableMap files it under.
/// </summary>
public interface ST_IIdentifiable<T> {
    T GetID();
}
