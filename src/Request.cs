/*
 * Tags a Facebook app request with a RequestKind and reads that kind back. The kind's name is
 * stored in the request's JSON data under "Kind". MakeSendRequest builds an outgoing request whose
 * message and title come from game strings keyed by the kind. OnUpdate parses the data of a
 * received request back into mKind.
 */
using UnityEngine;
using FacebookAPIs;

public class Request : FacebookRequest {
    public const string DATA_KIND = "Kind";

    private RequestKind mKind;

    // ----- 公開メソッド

    public Request () : this ( RequestKind.UNKNOWN ) {}
    
    public Request ( RequestKind iKind ) {
        mKind = iKind;
    }
    
    // ----- アプリリクエスト送信処理

    // アプリリクエスト送信
    public static FacebookAPIs.SendRequest MakeSendRequest ( RequestKind iKind ) {
        // A null recipient list is passed on unchanged to SendRequest.
        return MakeSendRequest ( iKind , null );
    }

    // アプリリクエスト送信
    public static FacebookAPIs.SendRequest MakeSendRequest ( RequestKind iKind , string[] iSendIDs ) {
        ST_GameStrings aStrings = ST_Singleton<ST_GameStrings>.GetInstance ();
        // For ENERGY_REQUEST the prefix is "AppRequest_ENERGY_REQUEST", so the keys looked up are
        // "AppRequest_ENERGY_REQUEST_Message" and "AppRequest_ENERGY_REQUEST_Title".
        string aPrefix = string.Format ( "AppRequest_{0}" , iKind );
        string aMessage = aStrings.GetString ( aPrefix + "_Message" );
        string aTitle = aStrings.GetString ( aPrefix + "_Title" );
        string aData = MakeData ( iKind );
        return new FacebookAPIs.SendRequest ( aMessage , iSendIDs , null , aData , aTitle , null );
    }
    
    // ----- データ作り

    // データ作成
    public static string MakeData ( RequestKind iKind ) {
        ST_JSONParameters aParameters = new ST_JSONParameters ();
        aParameters.Clear ();
        aParameters.AddString ( DATA_KIND , iKind.ToString () );
        return aParameters.GetParameters ();
    }

    // ----- アプリリクエスト情報

    // 種別設定
    public void SetKind ( RequestKind iKind ) {
        mKind = iKind;
    }
    
    // アプリリクエスト取得
    public RequestKind GetKind () {
        return mKind;
    }
    
    // ----- FacebookRequestの継承メソッド

    // データ作成
    public override string MakeData () {
        // Lets the base class serialise this instance's kind by the same rule as the static
        // builder.
        return MakeData ( mKind );
    }

    // 情報更新
    protected override void OnUpdate () {
        // Reset first, so data that is empty, lacks "Kind" or holds a name that does not parse
        // leaves the kind as UNKNOWN.
        mKind = RequestKind.UNKNOWN;
        ST_JSONParameters aParameters = new ST_JSONParameters ( GetData () );
        if ( !aParameters.Is () ) {
            return;
        }
        if ( aParameters.Is ( DATA_KIND ) ) {
            try {
                mKind = ( RequestKind )System.Enum.Parse ( typeof ( RequestKind ) , aParameters.GetString ( DATA_KIND ) );
            } catch ( System.Exception ) {
            }
        }
    }
}
