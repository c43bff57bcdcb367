// Stand-in for Unity (UnityEngine.UI, uGUI): canvases and UI components keep what is set and draw nothing; buttons, toggles and
// input fields raise their events as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public interface ICanvasElement
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour, ICanvasElement
    {
        private static Material _defaultMaterial;
        private Material _material;

        public Color color { get; set; } = Color.white;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public RectTransform rectTransform => transform as RectTransform;
        public virtual Texture mainTexture => Texture2D.whiteTexture;

        public Material material
        {
            get => _material ?? (_defaultMaterial ?? (_defaultMaterial = new Material(Shader.Find("UI/Default"))));
            set => _material = value;
        }

        protected virtual void OnEnable()
        {
        }
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        public override Texture mainTexture => sprite != null && sprite.texture != null ? sprite.texture : base.mainTexture;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public override Texture mainTexture => texture != null ? texture : base.mainTexture;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        // Unity's rule: interactable itself, and every CanvasGroup above allows interaction.
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                }
            }
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        private float _value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }

        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                _value = wholeNumbers ? Mathf.RoundToInt(v) : v;
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => _text;
            set
            {
                value = value ?? "";
                if (_text != value)
                {
                    _text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
    }

    public class GridLayoutGroup : MonoBehaviour
    {
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
    }
}
