// Stand-in for Unity (UnityEngine.UI, uGUI): canvases and UI components keep what is set and draw nothing; buttons, toggles and
// input fields raise their events as in Unity.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }

        // A root canvas spans the screen: an overlay one (or one with no camera) in screen pixels, a camera one its camera's
        // view at its plane distance; Unity keeps it so as the screen or the camera moves.
        internal static void LayOut()
        {
            foreach (Canvas canvas in Engine.ActiveComponents<Canvas>())
            {
                canvas.Refresh();
            }
        }

        internal override void Refresh()
        {
            if (!isActiveAndEnabled || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt) || rootCanvas != this)
            {
                return;
            }
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            Camera camera = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (camera == null)
            {
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one;
                return;
            }
            float height = camera.orthographic ? camera.orthographicSize * 2f : 2f * planeDistance * (float)System.Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            rt.position = camera.transform.position + camera.transform.forward * planeDistance;
            rt.rotation = camera.transform.rotation;
            rt.localScale = Vector3.one * (height / Screen.height);
        }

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
            // Every group up to the root counts, since this CanvasGroup has no ignoreParentGroups,
            // which in Unity ends the walk upward.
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
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so any pointer button clicks; Unity's Button reacts only
            // to the left button.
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
            // No event is raised here, while Unity's Slider raises onValueChanged when the value
            // changes.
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
