/*
 * Runs the new-player guide once: the first instance under a PlugUnit tracks the start, tracks
 * again on OnUnlockMove, and sets a flag so later instances skip.
 */
using UnityEngine;

public class LevelGuidMT : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (PlayerPrefs.GetInt("_NewGuide_") == 1)
            return;

        PlugUnit unit = GetComponentInParent<PlugUnit>();
        if (unit == null)
            return;

        MagicTavernHelper.Track("newGuide", 0);
        unit.OnUnlockMove += DoGuide;

        PlayerPrefs.SetInt("_NewGuide_", 1);
        PlayerPrefs.Save();
	}

    void DoGuide()
    {
        MagicTavernHelper.Track("newGuide", 1);
    }
}
