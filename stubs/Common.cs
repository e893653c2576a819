// Stand-in for the maker's SDK helper Common (sound effects, interstitials); not its code.
using UnityEngine;

public static class Common
{
    public static void PlaySoundEffect(string name)
    {
        Debug.Log("[Sound] " + name);
    }

    public static void ShowInterstitial()
    {
        WJUtils.ShowInterstitial();
    }
}
