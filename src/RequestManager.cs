/*
 * Records which Facebook friend was sent which kind of app request, and when. Each record is keyed
 * by the ID joined to the kind's name, and the records are kept in game data under "RM".
 * UpdateInformations drops records older than the span set for their kind and caps the count; it
 * runs after Load and before Save. Records added in between are not pruned until the next Load or
 * Save. Initialize sets the spans and registers the manager with game data.
 */
using UnityEngine;
using System.Collections.Generic;

public class RequestManager : ST_Singleton<RequestManager> , ST_ISaveLoad {
    private class RequestLog {
        public string FacebookID;
        public RequestKind Kind;
        public System.DateTime SendTime;
    }

    private const string KEY = "RM";
    private const string KEY_COUNT = "Count";
    /// <summary>
    /// Each record's index becomes a three-digit sub-key: index 0 gives "000" and index 12 gives
    /// "012".
    /// </summary>
    private const string PREFIX_FORMAT = "{0:000}";
    private const string KEY_FACEBOOK_ID = "FacebookID";
    private const string KEY_REQUEST_KIND = "RequestKind";
    private const string KEY_SEND_TIME = "SendTime";
    /// <summary>
    /// Cap on records kept after pruning; the oldest records beyond it are dropped.
    /// </summary>
    private const int REQUEST_LOG_MAX = 1000;
    
    // 設定値
    private Dictionary < RequestKind , float > mSpans;
    private Dictionary < string , RequestLog > mLogs;
    
    // ----- ST_ISaveLoadインターフェース
    
    void ST_ISaveLoad.Load ( ST_GameData iGameData ) {
        mLogs.Clear ();

        int aCount = iGameData.GetInt ( KEY_COUNT , 0 );
        for ( int i = 0 ; i < aCount ; i++ ) {
            RequestLog aLog = new RequestLog ();
            string aPrefix = string.Format ( PREFIX_FORMAT , i );
            aLog.FacebookID = iGameData.GetString ( aPrefix , KEY_FACEBOOK_ID , string.Empty );
            aLog.Kind = ( RequestKind )System.Enum.Parse ( typeof ( RequestKind ) , iGameData.GetString ( aPrefix , KEY_REQUEST_KIND , string.Empty ) );
            string aTime = iGameData.GetString ( aPrefix , KEY_SEND_TIME , string.Empty );
            // An empty stored time leaves SendTime at DateTime's default minimum value, which the
            // next prune treats as expired.
            if ( aTime != null && aTime != string.Empty ) {
                aLog.SendTime = System.DateTime.Parse ( aTime );
            }
            mLogs.Add ( MakeKey ( aLog ) , aLog );
        }
        // Prunes right after loading, so records whose span ran out while the game was closed are
        // gone before any IsRequest call.
        UpdateInformations ();
    }

    void ST_ISaveLoad.Save ( ST_GameData iGameData ) {
        // Prunes first, so the count written matches the records saved.
        UpdateInformations ();
        iGameData.SetInt ( KEY_COUNT , mLogs.Count );
        int i = 0;
        foreach ( RequestLog aLog in mLogs.Values ) {
            string aPrefix = string.Format ( PREFIX_FORMAT , i );
            iGameData.SetString ( aPrefix , KEY_FACEBOOK_ID , aLog.FacebookID );
            iGameData.SetString ( aPrefix , KEY_REQUEST_KIND , aLog.Kind.ToString () );
            // Written in the round-trip form, which DateTime.Parse reads the same in any culture.
            iGameData.SetString ( aPrefix , KEY_SEND_TIME , aLog.SendTime.ToString ( "o" , System.Globalization.CultureInfo.InvariantCulture ) );
            i++;
        }
    }
    
    void ST_ISaveLoad.ResetBegin ( ST_GameData iGameData ) {
    }
    
    void ST_ISaveLoad.ResetEnd ( ST_GameData iGameData ) {
    }
    
    // ----- publicメソッド

    // アプリリクエスト送信判定
    public bool IsRequest ( string iFacebookID , RequestKind iKind ) {
        return mLogs.ContainsKey ( MakeKey ( iFacebookID , iKind ) );
    }
    
    // アプリリクエスト送信追加
    public void AddRequest ( string iFacebookID , RequestKind iKind ) {
        string aKey = MakeKey ( iFacebookID , iKind );
        if ( mLogs.ContainsKey ( aKey ) ) {
            // A resend refreshes the time of the existing record, so each ID and kind pair has at
            // most one record.
            mLogs [ aKey ].SendTime = System.DateTime.Now;
        } else {
            RequestLog aLog = new RequestLog ();
            aLog.FacebookID = iFacebookID;
            aLog.Kind = iKind;
            aLog.SendTime = System.DateTime.Now;
            mLogs.Add ( aKey , aLog );
        }
    }
    
    // ----- オーバーライド
    
    protected override void Initialize () {
        mSpans = new Dictionary < RequestKind , float > ();
        mLogs = new Dictionary < string , RequestLog > ();

        // 24 × 60 × 60 = 86400 seconds, so a request of this kind counts as sent for one day.
        mSpans.Add ( RequestKind.ENERGY_REQUEST , 24f * 60f * 60f );
        mSpans.Add ( RequestKind.ENERGY_PRESENT , 24f * 60f * 60f );

        ST_Singleton<ST_GameData>.GetInstance().Register ( KEY , this );
    }
    
    // ----- privateメソッド

    // 状態更新
    private void UpdateInformations () {
        // Keys are copied first because records are removed from mLogs inside the loop.
        string [] aKeys = new string [ mLogs.Count ];
        mLogs.Keys.CopyTo ( aKeys , 0 );
        List < RequestLog > aLogs = new List < RequestLog > ();
        System.DateTime aNow = System.DateTime.Now;
        foreach ( string aKey in aKeys ) {
            RequestLog aLog = mLogs [ aKey ];
            if ( aLog != null ) {
                System.TimeSpan aSpan = aNow - aLog.SendTime;
                // Kinds without a span get 0, so their records are removed at the next prune
                // unless their send time is in the future.
                float aRefreshSpan = ( mSpans.ContainsKey ( aLog.Kind ) ) ? mSpans [ aLog.Kind ] : 0f;
                if ( aSpan.TotalSeconds < aRefreshSpan ) {
                    int i = 0;
                    // Insertion sort into ascending SendTime. A record goes in front of the first
                    // record with an equal or later time, and is appended when none exists.
                    for ( ; i < aLogs.Count ; i++ ) {
                        if ( aLogs [ i ].SendTime >= aLog.SendTime ) {
                            aLogs.Insert ( i , aLog );
                            break;
                        }
                    }
                    if ( i == aLogs.Count ) {
                        aLogs.Add ( aLog );
                    }
                    continue;
                }
            }
            mLogs.Remove ( aKey );
        }

        // Removes the oldest surplus records. With 1003 records kept, i runs 3, 2, 1 and removes
        // aLogs[2], [1] and [0].
        for ( int i = aLogs.Count - REQUEST_LOG_MAX ; i > 0 ; i-- ) {
            mLogs.Remove ( MakeKey ( aLogs [ i - 1 ] ) );
        }
        aLogs.Clear (); aLogs = null;
    }
    
    // キー作成
    private static string MakeKey ( RequestLog iLog ) { return MakeKey ( iLog.FacebookID , iLog.Kind ); }
    /// <summary>
    /// For ID "123" and ENERGY_PRESENT the key is "123ENERGY_PRESENT".
    /// </summary>
    private static string MakeKey ( string iID , RequestKind iKind ) { return iID + iKind; }
}
