/// <summary>
/// Put beside a STEZ_PagingList to name the effect played when the page changes.
/// </summary>
public interface STEZ_IPagingSound {
    /// <summary>
    /// The SE index for ST_SoundManager.PlaySE.
    /// </summary>
    int GetPagingSE();
}
