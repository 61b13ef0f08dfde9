// Stand-in for UnityEngine.UI: the widgets hold their values; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class InputField : MonoBehaviour
    {
        string _text = "";
        public Text textComponent;

        public string text
        {
            get => _text;
            set
            {
                _text = value;
                if (textComponent) textComponent.text = value;
            }
        }
    }
}
