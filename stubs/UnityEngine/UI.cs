// Stand-in for Unity's UI components (UnityEngine.UI, not the real engine): they keep their state
// and draw nothing; toggles follow their group's rules.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize()
        {
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        // The size of the sprite's rect.
        public override void SetNativeSize()
        {
            if (sprite)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    // A click raises onClick.
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup _group;
        bool _isOn;

        public ToggleGroup group
        {
            get => _group;
            set
            {
                _group?.toggles.Remove(this);
                _group = value;
                if (value is null)
                    return;
                value.toggles.Add(this);
                if (_isOn)
                    value.TurnOthersOff(this);
            }
        }

        // onValueChanged fires on a change. Turning one on turns the rest of its group off; the
        // group's last one on stays on unless the group allows switching off.
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                    return;
                if (!value && _group is not null && !_group.allowSwitchOff && !_group.toggles.Exists(t => !ReferenceEquals(t, this) && t._isOn))
                    return;
                _isOn = value;
                if (value)
                    _group?.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void TurnOthersOff(Toggle on)
        {
            foreach (var t in toggles.ToArray())
                if (!ReferenceEquals(t, on))
                    t.isOn = false;
        }
    }
}
