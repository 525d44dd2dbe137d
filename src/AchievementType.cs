/// <summary>
/// Values are indexes; changing their order changes saved meaning.
/// </summary>
public enum AchievementType
{
    HIGH_SCORE,	// ハイスコア
    STAR_COUNT,	// スター数
    STAGE_CLEAR,	// stage150クリア
    REMOVE_METEOR,	// 隕石を除去した総数
    REMOVE_BLACK_HOLE,	// ブラックホールで隕石を消した回数
    REMOVE_DOUBLE_BLACK_HOLE,	// ダブルブラックホールで隕石を消した回数
    REMOVE_BOMB,	// バクダンで隕石を消した回数
}
