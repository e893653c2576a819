/*
 * Scene-level banner control built on PBase: it registers itself as Instance on start and hides
 * ads when it is destroyed.
 */
using UnityEngine;
using TORVILOR;

public class CommonSceneManager : PBase
{
    public static CommonSceneManager Instance { get; private set; }
    bool b_ShowBanner = true;

    protected override void SuperStart()
    {
        base.SuperStart();

        Instance = this;
    }

    protected override void SuperDestroy()
    {
        base.SuperDestroy();

        HideAds();
    }

    public void ShowBannerAds()
    {
        b_ShowBanner = true;
        InvokeRepeating("OnBannerShow", 0f, 2f);
    }

    public void HideBannerAds()
    {
        b_ShowBanner = false;
        WJUtils.HideAds();

    }

    /// <summary>
    /// ShowBannerAds repeats this every 2 s. HideBannerAds only clears the flag, so a scheduled
    /// repeat returns here without calling the base show.
    /// </summary>
    protected void OnBannerShow()
    {
        if (!b_ShowBanner)
            return;

        base.OnBannerShow();
    }
}
