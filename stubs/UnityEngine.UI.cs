// Stand-in for Unity's UnityEngine.UI (Button, Text); not Unity's code.
namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}
