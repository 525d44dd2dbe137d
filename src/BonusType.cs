/// <summary>
/// Bonus kinds; the order sets their numeric values.
/// </summary>
public enum BonusType
{
    ENERGY		// 体力
,    ITEM		// 道具
}
