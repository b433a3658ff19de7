// Stand-in for Unity's UI package (UnityEngine.UI): Text, Image and Slider with only the members
// that the scripts, the example and the tests call. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Material material;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}
