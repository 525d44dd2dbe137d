/*
 * Shows one high-score row from the HighScoreUser stored as the group's parameter. The row holds a
 * profile icon, rank, name, score, and either an energy-present send button or a sent mark.
 */
using UnityEngine;

// ハイスコアの利用者
public class UI_HighScoreUser : STEZ_ButtonGroup
{
    // プロフィール画像
    public UI_FacebookIcon Face;
    // 送信ボタン
    public GameObject Send;
    // 送信済み画像
    public GameObject Sent;
    // 順位
    public STEZ_String Rank;
    // 利用者名
    public TextMesh Name;
    // スコア
    public SpriteText Score;

    //===========================================================
    // <T>ユーザー情報をセットアップする。</T>
    // <PARAM name="iUser">ユーザー</PARAM>
    //===========================================================
    public void SetUp(HighScoreUser iUser)
    {
        base.SetUp();
        SetParameter(iUser);            
        UpdateStatus();
    }

    //===========================================================
    // <T>状態を更新する。</T>
    //===========================================================
    public void UpdateStatus()
    {
        HighScoreUser highScoreUser = GetParameter<HighScoreUser>();
        if (highScoreUser == null)
        {
            // An empty row clears every field and passes a null user to the icon.
            Face.SetUser(null);
            Send.SetActive(false);
            Sent.SetActive(false);
            Rank.SetString(string.Empty);
            Name.text = string.Empty;
            Score.Text = string.Empty;
        }
        else
        {
            int myselfID = ST_Singleton<SocialManager>.GetInstance().GetUserID();
            bool isRequest = ST_Singleton<RequestManager>.GetInstance().IsRequest(highScoreUser.FacebookID, RequestKind.ENERGY_PRESENT);
            Face.SetUser(highScoreUser.FacebookID);
            // Rows for other users show Send when no energy-present request is recorded and Sent
            // when one is; the player's own row shows neither.
            Send.SetActive((highScoreUser.UserID != myselfID) && (!isRequest));
            Sent.SetActive((highScoreUser.UserID != myselfID) && (isRequest));
            Rank.SetString(highScoreUser.Rank.ToString());
            Name.text = highScoreUser.Name;
            Score.Text = highScoreUser.Score.ToString();

            Vector3 position = Rank.transform.localPosition;
            // A rank above 9 has two or more digits, so it is shifted 4 units left: rank 12 moves
            // to x = -4, while rank 9 stays at 0.
            position.x = (highScoreUser.Rank > 9) ? -4.0f : 0.0f;
            Rank.transform.localPosition = position;
        }
    }
}
