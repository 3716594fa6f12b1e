// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: the owning GameObject and its transform,
// component lookups that forward to the GameObject, SendMessage, and Behaviour.enabled (toggling it sends
// OnEnable/OnDisable while the object is active).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transformRef;

        // Engine bookkeeping: Awake called, OnEnable called without a matching OnDisable, Start called / queued.
        internal bool awakened, live, started, startQueued;
        internal readonly int[] listIndex = { -1, -1, -1 };   // positions in Engine's Update/LateUpdate/FixedUpdate lists
        internal Messages messages;

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) =>
            gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (destroyed || !awakened || !Engine.Live(gameObject)) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }
    }
}
