/*
 * Stand-in for Unity's UI components (UnityEngine.UI, CanvasGroup) and event system
 * (UnityEngine.EventSystems): they keep their values; EventSystem.current is the enabled
 * EventSystem and keeps the selected object.
 */
using System.Linq;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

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
    }

    public class Selectable : MonoBehaviour { }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        float current;
        /// <summary>
        /// Setting the value only clamps it; Unity's Slider also raises onValueChanged.
        /// </summary>
        public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        GameObject selected;
        public static EventSystem current
        {
            get { return FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled); }
        }
        public GameObject currentSelectedGameObject { get { return selected; } }
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
    }

    public class BaseEventData { }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left }
        public InputButton button;
        public RaycastResult pointerCurrentRaycast;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { }
}
