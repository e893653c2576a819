using UnityEngine;

/// <summary>
/// A settings asset with one shared instance, read once from Resources at "Settings/" + its class
/// name.
/// </summary>
public class SettingScriptable<T> : ScriptableObject where T : SettingScriptable<T>
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = Resources.Load<T>("Settings/" + typeof(T).Name);
            }
            return m_Instance;
        }
    }
}
