// Stand-in for the Unity engine's UI package (see README.md): the text and image a dialogue fills in.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}
