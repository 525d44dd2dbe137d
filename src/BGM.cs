/// <summary>
/// NONE comes first, so it is the default value.
/// </summary>
public enum BGM
{
    NONE
,    TITLE		// タイトル
,    STAGE		// ステージセレクト
,    PUZZLE		// パズル
,    SUCCESS		// クリア
,    FAILED		// ゲームオーバー
}
