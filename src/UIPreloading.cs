using UnityEngine;

/// <summary>
/// The loading window; it has no content of its own.
/// </summary>
public class UIPreloading : MonoBehaviour
{
}
