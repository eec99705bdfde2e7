// Stand-in for UnityEngine.UI: the widgets keep what the scripts set, for the host to print.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1f;
        public Sprite sprite;

        // Kept within 0 to 1, as Unity's Image does.
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
    }
}
