// Stand-in for the Unity engine (not Unity): UI text and images. No text is laid out: best fit keeps the
// text's own font size.
namespace UnityEngine.UI
{
    public class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; }
    }

    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;

        public TextGenerator cachedTextGenerator { get { return new TextGenerator { fontSizeUsedForBestFit = fontSize }; } }
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }
}
