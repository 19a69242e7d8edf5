// Stand-in of Unity's UI package (UnityEngine.UI): the widgets that the scripts in src/ use, holding their
// state as the real ones do.
using UnityEngine.Events;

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
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    /// <summary>
    /// The value stays within [minValue, maxValue], as the slider's handle does, and a change calls
    /// onValueChanged.
    /// </summary>
    public class Slider : MonoBehaviour
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float minimum;
        private float maximum = 1;
        private float current;

        public float minValue
        {
            get { return minimum; }
            set { minimum = value; setValue(current); }
        }

        public float maxValue
        {
            get { return maximum; }
            set { maximum = value; setValue(current); }
        }

        public float value
        {
            get { return current; }
            set { setValue(value); }
        }

        private void setValue(float input)
        {
            float clamped = input < minimum ? minimum : input > maximum ? maximum : input;
            if (clamped != current)
            {
                current = clamped;
                onValueChanged.Invoke(current);
            }
        }
    }
}
