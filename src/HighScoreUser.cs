/*
 * Plain serializable record of one ranking entry: IDs, name, rank and score.
 */
using System;

[Serializable]
public class HighScoreUser {
    public int UserID;
    public string FacebookID;
    public string Name;
    public int Rank;
    public int Score;
    public HighScoreUser() {}
}
