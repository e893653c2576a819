using UnityEngine;

/// <summary>
/// The loading window: when it starts, it loads the player's current level and closes itself.
/// </summary>
public class UIPreloading : MonoBehaviour
{
    void Start()
    {
        GameManager.SetConfigToLoadScene(LevelSetting.Instance.GetLevelConfig(GameData.GetLevelIndex()));
        Destroy(gameObject);
    }
}
