// Stand-in for Unity's UI and TextMesh Pro packages (UnityEngine.UI, UnityEngine.EventSystems,
// TMPro): the components that hold what the effects animate, and nothing drawn. Not the packages.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
