/*
 * A MonoBehaviour with no members, so it adds no behavior of its own.
 */
using UnityEngine;

namespace LevelTool
{
    public class LevelBorder : MonoBehaviour
    {
    }
}
