// Stand-in for Unity's UI (UnityEngine.UI) and EventSystem (UnityEngine.EventSystems): plain state, no rendering.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // True when a tap could reach this control: interactable, enabled and active in the hierarchy.
        protected bool CanPress()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Host-facing: a tap on the button (selects it, then invokes onClick).
        public void Press()
        {
            if (CanPress()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (on && group != null)
                    foreach (Toggle other in group.GetComponentsInChildren<Toggle>(true)) if (other != this && other.group == group) other.isOn = false;
                onValueChanged.Invoke(on);
            }
        }

        // Host-facing: a tap on the toggle flips isOn (an "on" toggle of a group stays on).
        public void Press()
        {
            if (CanPress() && !(on && group != null)) isOn = !isOn;
        }
    }

    // The toggles of one group (wired in views): at most one is on.
    public class ToggleGroup : MonoBehaviour { }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;
        float val;
        public float value
        {
            get { return val; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(val);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float val;
        public float value
        {
            get { return val; }
            set { float v = Mathf.Clamp01(value); if (v == val) return; val = v; onValueChanged.Invoke(val); }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        string txt = "";
        public string text
        {
            get { return txt; }
            set { string v = value ?? ""; if (v == txt) return; txt = v; onValueChanged.Invoke(txt); }
        }

        // Host-facing: the player types TEXT and leaves the field.
        public void Type(string s)
        {
            if (!CanPress()) return;
            text = s;
            onEndEdit.Invoke(txt);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem cur;
        // Settable by the host; asking for it when none is alive creates a kept one.
        public static EventSystem current
        {
            get
            {
                if (!cur)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    cur = go.AddComponent<EventSystem>();
                }
                return cur;
            }
            set { cur = value; }
        }

        GameObject selected;
        public GameObject currentSelectedGameObject { get { return selected; } }
        public void SetSelectedGameObject(GameObject go) { selected = go; }
    }

    public enum EventTriggerType { PointerClick }

    // Calls wired in a view for a pointer event on its object; the host's tap raises PointerClick after the tap's own action.
    public class EventTrigger : MonoBehaviour
    {
        [System.Serializable] public class TriggerEvent : UnityEvent { }
        [System.Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();

        public void OnPointerClick()
        {
            foreach (Entry entry in triggers) if (entry.eventID == EventTriggerType.PointerClick) entry.callback.Invoke();
        }
    }
}
