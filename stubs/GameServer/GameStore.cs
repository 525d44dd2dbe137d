// Part of the stand-in for the game's server: what the server keeps. Users (each with the platform accounts bound to it),
// saved data, registered friends, invited friends and best scores. Kept in memory; when a file is named, it is read at
// start and rewritten after every change, so later runs find the same store.
// File shape: { "NextUserID": 3, "Users": [ { "ID": 1, "Name": "...", "Data": "<base64>",
//   "Bounds": [ {"Platform": "FACEBOOK", "PID": "..."} ], "Friends": [ ...accounts ], "Invited": [ ...accounts ],
//   "Scores": [ {"Stage": 1, "Level": 1, "Value": 1200} ] } ] }
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public class GameStore {
    public class Account {
        public string Platform;
        public string PID;

        public bool Is(string iPlatform, string iPID) {
            return Platform == iPlatform && PID == iPID;
        }
    }

    public class Score {
        public int Stage;
        public int Level;
        public int Value;
    }

    public class User {
        public int ID;
        public string Name = "";
        public string Data = "";
        public List<Account> Bounds = new List<Account>();
        public List<Account> Friends = new List<Account>();
        public List<Account> Invited = new List<Account>();
        public List<Score> Scores = new List<Score>();
    }

    /// <summary>One ranking line: the user, the best score and its rank (equal scores share a rank).</summary>
    public class Rank {
        public User User;
        public int Value;
        public int Place;
    }

    private class Content {
        public int NextUserID = 1;
        public List<User> Users = new List<User>();
    }

    private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
    private readonly object mLock = new object();
    private readonly string mPath;
    private Content mContent;

    /// <summary>A store in memory only (iPath null or empty), or kept in the file iPath.</summary>
    public GameStore(string iPath) {
        mPath = string.IsNullOrEmpty(iPath) ? null : iPath;
        mContent = new Content();
        if (mPath != null && File.Exists(mPath)) {
            try {
                mContent = JsonSerializer.Deserialize<Content>(File.ReadAllText(mPath), sOptions) ?? new Content();
            } catch (JsonException aException) {
                throw new InvalidDataException(mPath + ": " + aException.Message, aException);
            }
        }
    }

    public User Find(int iUserID) {
        lock (mLock) {
            return mContent.Users.FirstOrDefault(iUser => iUser.ID == iUserID);
        }
    }

    /// <summary>
    /// The user that the account is bound to. An unbound account is bound to iUserID when that user exists, else to a new
    /// user. A name given replaces the user's name.
    /// </summary>
    public User Bind(string iPlatform, string iPID, string iName, int iUserID) {
        lock (mLock) {
            User aUser = mContent.Users.FirstOrDefault(iUser => iUser.Bounds.Any(iBound => iBound.Is(iPlatform, iPID)));
            if (aUser == null) {
                aUser = mContent.Users.FirstOrDefault(iUser => iUser.ID == iUserID);
                if (aUser == null) {
                    aUser = new User { ID = mContent.NextUserID++ };
                    mContent.Users.Add(aUser);
                }
                aUser.Bounds.Add(new Account { Platform = iPlatform, PID = iPID });
            }
            if (!string.IsNullOrEmpty(iName)) {
                aUser.Name = iName;
            }
            Keep();
            return aUser;
        }
    }

    public void Save(User iUser, string iData) {
        lock (mLock) {
            iUser.Data = iData ?? "";
            Keep();
        }
    }

    /// <summary>Replaces the user's friends on the platform with the given accounts.</summary>
    public void RegistFriends(User iUser, string iPlatform, string[] iPIDs) {
        lock (mLock) {
            iUser.Friends.RemoveAll(iFriend => iFriend.Platform == iPlatform);
            iUser.Friends.AddRange(iPIDs.Distinct().Select(iPID => new Account { Platform = iPlatform, PID = iPID }));
            Keep();
        }
    }

    /// <summary>Adds the accounts to those the user has invited; an account counts once. Returns the invited count.</summary>
    public int Invite(User iUser, string iPlatform, string[] iPIDs) {
        lock (mLock) {
            foreach (string aPID in iPIDs) {
                if (!iUser.Invited.Any(iInvited => iInvited.Is(iPlatform, aPID))) {
                    iUser.Invited.Add(new Account { Platform = iPlatform, PID = aPID });
                }
            }
            Keep();
            return iUser.Invited.Count;
        }
    }

    /// <summary>
    /// The other users who are friends of the user, by id: those bound to an account that the user registered, and those
    /// who registered one of the user's accounts (friendship on a platform goes both ways).
    /// </summary>
    public List<User> GetFriends(User iUser) {
        lock (mLock) {
            return mContent.Users
                .Where(iOther => iOther != iUser
                    && (iOther.Bounds.Any(iBound => iUser.Friends.Any(iFriend => iFriend.Is(iBound.Platform, iBound.PID)))
                        || iUser.Bounds.Any(iBound => iOther.Friends.Any(iFriend => iFriend.Is(iBound.Platform, iBound.PID)))))
                .OrderBy(iOther => iOther.ID)
                .ToList();
        }
    }

    /// <summary>Keeps the score when it beats the user's best for the stage and level. Returns the best.</summary>
    public int UploadScore(User iUser, int iStage, int iLevel, int iScore) {
        lock (mLock) {
            Score aBest = iUser.Scores.FirstOrDefault(iBest => iBest.Stage == iStage && iBest.Level == iLevel);
            if (aBest == null) {
                iUser.Scores.Add(aBest = new Score { Stage = iStage, Level = iLevel, Value = iScore });
            } else if (iScore > aBest.Value) {
                aBest.Value = iScore;
            }
            Keep();
            return aBest.Value;
        }
    }

    /// <summary>The user and their friends who have a score for the stage and level, best first (then by id).</summary>
    public List<Rank> GetRanking(User iUser, int iStage, int iLevel) {
        lock (mLock) {
            List<Rank> aRanks = new List<Rank>();
            foreach (User aUser in new[] { iUser }.Concat(GetFriends(iUser))) {
                Score aBest = aUser.Scores.FirstOrDefault(iBest => iBest.Stage == iStage && iBest.Level == iLevel);
                if (aBest != null) {
                    aRanks.Add(new Rank { User = aUser, Value = aBest.Value });
                }
            }
            aRanks = aRanks.OrderByDescending(iRank => iRank.Value).ThenBy(iRank => iRank.User.ID).ToList();
            for (int i = 0; i < aRanks.Count; ++i) {
                aRanks[i].Place = (i > 0 && aRanks[i].Value == aRanks[i - 1].Value) ? aRanks[i - 1].Place : i + 1;
            }
            return aRanks;
        }
    }

    /// <summary>Runs iRead under the store's lock, for reading a user's lists while requests change them.</summary>
    public T Read<T>(Func<T> iRead) {
        lock (mLock) {
            return iRead();
        }
    }

    private void Keep() {
        if (mPath == null) {
            return;
        }
        string aDirectory = Path.GetDirectoryName(Path.GetFullPath(mPath));
        Directory.CreateDirectory(aDirectory);
        string aTemporary = mPath + ".tmp";
        File.WriteAllText(aTemporary, JsonSerializer.Serialize(mContent, sOptions));
        File.Move(aTemporary, mPath, true);
    }
}
