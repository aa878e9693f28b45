// Stand-in of the Unity engine: the UI components (canvas, scaler, image, text) and immediate-mode GUI, holding values and drawing nothing.
namespace UnityEngine {
    public class Canvas : Behaviour { }

    /// Immediate-mode GUI: nothing is drawn and nothing is clicked, so every control gives back what it was given.
    public static class GUI {
        public static bool Button(Rect position, string text) { return false; }
        public static string TextField(Rect position, string text) { return text; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
    }
}

namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
    }
    public class Image : Graphic { }
    public class Text : Graphic {
        public string text = "";
    }
    public class CanvasScaler : MonoBehaviour {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
