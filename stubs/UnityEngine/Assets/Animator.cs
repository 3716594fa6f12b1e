// Stand-in for Unity's Animator: there are no controllers, so it only knows the state it was last told to play
// (Play / CrossFade) and stores parameters (a trigger or bool does not change the state). The state's normalizedTime
// advances by one per second of game time (times speed) since the state began, so code waiting for a clip's end goes on.
// The clips' animation events come from the prefab description (events per state name, see Resources.cs): each is
// sent to the object's scripts when the state's normalizedTime passes its time, once, or once per loop for a looping state.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        RuntimeAnimatorController _controller;
        float _speed = 1f;
        string stateName = "";
        float stateTime0, stateStart;   // normalizedTime when the state (or the last speed change) began, and the Time.time then
        Dictionary<int, object> parameters = new Dictionary<int, object>();
        Dictionary<string, AnimationEvent[]> events;   // a state's clip events, from the prefab description
        string[] loops;                                // the states whose clips loop
        float passed;                                  // the normalizedTime up to which the current state's events are sent

        public RuntimeAnimatorController runtimeAnimatorController { get => _controller; set => _controller = value; }

        public float speed
        {
            get => _speed;
            set { stateTime0 = NormalizedTime; stateStart = Time.time; _speed = value; }
        }

        float NormalizedTime => stateTime0 + (Time.time - stateStart) * _speed;

        // Unity's hash of a name is its CRC32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == this.stateName) return;
                normalizedTime = 0f;
            }
            this.stateName = stateName ?? "";
            stateTime0 = passed = normalizedTime; stateStart = Time.time;
        }

        void OnEnable() => passed = NormalizedTime;

        // Unity's animation update: the events whose time the state has passed since the last frame, in their order.
        void Update()
        {
            string state = stateName;
            float now = NormalizedTime, from = passed;
            passed = now;
            if (events == null || !events.TryGetValue(state, out var list)) return;
            bool loop = loops != null && loops.Contains(state);
            foreach (var e in list)
            {
                float at = e.time;
                if (loop && at < from) at += Mathf.Ceil(from - at);
                for (; at >= from && at < now && state == stateName; at += loop ? 1f : float.PositiveInfinity) Send(e);
            }
        }

        // As Unity calls an event: the method of that name on the object's scripts, with the parameter its signature asks for.
        void Send(AnimationEvent e)
        {
            bool received = false;
            foreach (var c in gameObject.components.ToArray())
            {
                if (c.destroyed || c is not MonoBehaviour) continue;
                foreach (var arg in new object[] { e.floatParameter, e.intParameter, e.stringParameter ?? "" })
                {
                    var m = Messages.Find(c.GetType(), e.functionName, arg);
                    if (m is null) continue;
                    received = true;
                    Engine.Call(c, m, arg);
                    break;
                }
            }
            if (!received) Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + e.functionName + "' on animation '" + stateName + "' has no receiver! Are you missing a component?");
        }

        void Set(string name, object value) => parameters[StringToHash(name)] = value;

        public void SetTrigger(string name) => Set(name, true);
        public void SetFloat(string name, float value) => Set(name, value);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateName, NormalizedTime);
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter;
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        readonly float time;
        internal AnimatorStateInfo(string name, float time) { this.name = name; this.time = time; }

        public bool IsName(string name) => name == this.name || name == "Base Layer." + this.name;
        public float normalizedTime => time;
        public float length => 1f;
    }
}
