// Stand-in for the game engine's UI: the values that would be drawn, and nothing drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
    }

    public class Slider : Behaviour
    {
        float fraction;

        /// <summary>Kept within 0 to 1.</summary>
        public float value { get => fraction; set => fraction = Mathf.Clamp01(value); }
    }
}
