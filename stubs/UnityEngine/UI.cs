// Stand-in for UnityEngine.UI: the widgets keep what the scripts set, for the host to print.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
    }
}
