using UnityEngine;

/// <summary>
/// Base of the scene managers: Unity's Awake, Start and OnDestroy call the virtual Super methods,
/// and the banner is shown or hidden through WJUtils.
/// </summary>
public class PBase : MonoBehaviour
{
    void Awake()
    {
        SuperAwake();
    }

    void Start()
    {
        SuperStart();
    }

    void OnDestroy()
    {
        SuperDestroy();
    }

    protected virtual void SuperAwake()
    {
    }

    protected virtual void SuperStart()
    {
    }

    protected virtual void SuperDestroy()
    {
    }

    protected void HideAds()
    {
        WJUtils.HideAds();
    }

    protected void OnBannerShow()
    {
        WJUtils.ShowBanner();
    }
}
