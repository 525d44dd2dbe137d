/// <summary>
/// Must match Unity's layer numbers 8 and 9.
/// </summary>
public enum Layer
{
    PLANET = 8	// 惑星
,    METEOR = 9	// 隕石
}
