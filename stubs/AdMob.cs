// Stand-in for the AdMob plug-in: no ads are shown; showBanner only logs and marks the banner shown.
using UnityEngine;

public class AdmobVNTIS : MonoBehaviour
{
    public bool bannerShown;

    public void showBanner()
    {
        Debug.Log("AdMob banner shown");
        bannerShown = true;
    }
}

public class AdmobVNTIS_Interstitial : MonoBehaviour
{
}
