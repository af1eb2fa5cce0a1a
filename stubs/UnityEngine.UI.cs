// Stand-in for Unity's UI components (namespace UnityEngine.UI): they hold their values; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;

        public Color color { get; set; } = Color.white;
    }

    public class Button : Behaviour
    {
    }

    /// <summary>The host flips isOn and sends the value-changed message itself.</summary>
    public class Toggle : Behaviour
    {
        public bool isOn { get; set; }
    }
}
