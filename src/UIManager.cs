using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens the windows (children of this object) and shows floating tips.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    private readonly Dictionary<EUIName, MonoBehaviour> Dict_Windows = new Dictionary<EUIName, MonoBehaviour>();

    void Awake()
    {
        Instance = this;
    }

    #region windows
    /// <summary>
    /// Opens the window, or gives it back if it is already open.
    /// </summary>
    public T OpenWindow<T>(EUIName name, object data) where T : MonoBehaviour
    {
        T window = GetOpenWindow<T>(name);
        if (window == null)
        {
            GameObject obj = new GameObject(name.ToString());
            obj.transform.SetParent(transform);
            window = obj.AddComponent<T>();
            Dict_Windows[name] = window;
        }
        return window;
    }

    public T GetOpenWindow<T>(EUIName name) where T : MonoBehaviour
    {
        return Dict_Windows.TryGetValue(name, out MonoBehaviour window) && window != null ? window as T : null;
    }
    #endregion

    public void CreatFloatingTips(string text)
    {
        GameObject tip = new GameObject("FloatingTips");
        tip.transform.SetParent(transform);
        tip.AddComponent<Text>().text = text;
        Destroy(tip, 2f);
    }
}
