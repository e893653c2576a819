using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu window; its no-ads button is made here since no prefab is loaded.
/// </summary>
public class UIMainMenu : MonoBehaviour
{
    public Button Btn_NoAds;

    void Awake()
    {
        GameObject button = new GameObject("Btn_NoAds");
        button.transform.SetParent(transform);
        Btn_NoAds = button.AddComponent<Button>();
    }
}
