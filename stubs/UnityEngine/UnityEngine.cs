// A stand-in for Unity, not the engine: only the members that the scripts in CalraTo.Utils call,
// so that they build and run outside Unity. Text measures its height by lines of a fixed height.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public Rect(float height)
        {
            this.height = height;
        }

        public float height { get; }
    }

    public class GameObject
    {
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public class MonoBehaviour
    {
        public GameObject gameObject { get; } = new GameObject();
    }

    public class RectTransform
    {
        public Vector2 sizeDelta { get; set; }

        public Rect rect
        {
            // Height here is always sizeDelta.y. In Unity it also grows with the anchor span times
            // the parent's height.
            get { return new Rect(sizeDelta.y); }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction m_Listeners;

        public void AddListener(UnityAction call)
        {
            m_Listeners += call;
        }

        public void RemoveAllListeners()
        {
            m_Listeners = null;
        }

        public void Invoke()
        {
            m_Listeners?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text
    {
        private const float LineHeight = 18f;

        public string text { get; set; }

        public RectTransform rectTransform { get; } = new RectTransform();

        public float preferredHeight
        {
            get { return String.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * LineHeight; }
        }
    }

    public class Button
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}
