// Stand-in for the Unity engine UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): events, buttons, graphics, drag handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Base of events: listeners added at run time.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToArray().Cast<UnityAction>().ToList().ForEach(l => l());
    }

}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>The UI input system; disabling it blocks input.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }
        private void OnEnable() => current = this;
        private void OnDisable() => current = current == this ? null : current;
    }

    /// <summary>A pointer event: movement since the last event and position.</summary>
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 delta { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    /// <summary>Base of interactive UI controls.</summary>
    public class Selectable : UIBehaviour
    {
    }

    /// <summary>A button; a tap invokes onClick while the button is active and enabled and the event system is on.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && EventSystem.current != null) m_OnClick.Invoke();
        }
    }

    /// <summary>Base of UI graphics: a colour on a RectTransform.</summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    /// <summary>A graphic that masks can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>A sprite image.</summary>
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    /// <summary>A text label.</summary>
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    /// <summary>An image showing a texture.</summary>
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
}
