// Stand-in for Unity's UI package (UnityEngine.UI: Text, Image, ScrollRect, Outline) and TextMeshPro (TMPro.TextMeshPro): plain state holders.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        // Unity sizes the rect to the sprite's pixel size; the stand-in Sprite has no size, so the rect stays as it is.
        public void SetNativeSize() { }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = Color.black;
    }
}

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
    }
}
