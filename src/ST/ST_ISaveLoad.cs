/// <summary>
/// A section of the save data, called by ST_GameData for the key it was registered under.
/// </summary>
public interface ST_ISaveLoad {
    void Load(ST_GameData iGameData);
    void Save(ST_GameData iGameData);
    void ResetBegin(ST_GameData iGameData);
    void ResetEnd(ST_GameData iGameData);
}
