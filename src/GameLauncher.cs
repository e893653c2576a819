using UnityEngine;

/// <summary>
/// The boot scene's start: keeps one object across scenes with the managers that live on it,
/// records the login, sets up consent and the A/B group, then opens the Preloading window, which
/// loads the player's current level.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<AdsManager>();
        gameObject.AddComponent<LevelDataManager>();
        gameObject.AddComponent<MuseumDataManager>();
        gameObject.AddComponent<UIManager>();

        GameData.SetLogin();
        GameData.InitGDPRState();
        GameData.InitABType();
    }

    void Start()
    {
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, null);
    }
}
