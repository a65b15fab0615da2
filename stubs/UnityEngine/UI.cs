// Stand-in for Unity's UnityEngine.UI (controls hold their values and raise their events; nothing is drawn).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Any pointer button counts as a click here, in Button and Toggle alike, whereas Unity's
    /// Button and Toggle respond only to the left button.
    /// </summary>
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Image : MonoBehaviour { }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// This stub appends no results, while Unity's GraphicRaycaster adds the graphics under the
        /// pointer, so raycasts here never hit UI.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;

        // Enabled on an active object, interactable, and no CanvasGroup above forbids it.
        protected bool IsInteractable()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && !g.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group;

        // In an active group: turning on turns the others off first; the last one on stays on.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (group != null && group.isActiveAndEnabled && isActiveAndEnabled)
                {
                    var others = FindObjectsOfType<Toggle>().Where(t => t.group == group && t != this && t.isActiveAndEnabled).ToList();
                    if (value) foreach (var t in others) t.isOn = false;
                    else if (!others.Any(t => t.isOn)) m_IsOn = true;
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour { }

    public class Slider : Selectable
    {
        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set { value = Mathf.Clamp(value, minValue, maxValue); if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, DecimalNumber }
        public ContentType contentType;
        public int characterLimit;
        [SerializeField] string m_Text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            // characterLimit and contentType are ignored here; Unity's InputField cuts the text to
            // a positive limit and validates it against the content type.
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}
