/*
 * Moves each centre anchor down by half the ad view height, or to 0 when ads are disabled, before
 * the base loading update runs.
 */
using UnityEngine;

// ローディング
public class UI_Loading : STEZ_Loading
{
    // 画面中心
    public Transform[] AnchorCenters;

    //===========================================================
    // <T>状態の更新する。</T>
    //===========================================================
    public override void UpdateStatus()
    {
        ST_UIManager.Parameters param = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
        bool disableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();
        // With an ad view 100 units tall the anchors sit at y = -50; with ads disabled they sit at
        // 0.
        float centerY = (disableAds ? 0.0f : param.AdViewSize.y) * -0.5f;
        foreach (Transform anchorCenter in AnchorCenters)
        {
            Vector3 position = anchorCenter.localPosition;
            position.y = centerY;
            anchorCenter.localPosition = position;
        }
        
        base.UpdateStatus();
    }
}
