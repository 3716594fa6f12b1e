// Stand-in for Unity's ParticleSystem: no particles, only its play state and the module settings the game writes.
// It plays from the first time it is asked (as play-on-awake would); a non-looping system stops after its duration.
// The modules are small structs that read and write through to their system, as Unity's do.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float duration = 5f, start = -1f;
        bool looping = true, stopped, paused;
        Vector3 shapeScale = new Vector3(1, 1, 1);
        MinMaxCurve rateOverTime = 10f;
        Transform[] planes = new Transform[0];

        void Begin() { if (start < 0f) start = Time.time; }

        public bool isPlaying
        {
            get
            {
                if (stopped || paused) return false;
                Begin();
                return looping || Time.time - start < duration;
            }
        }
        public bool isPaused => paused;
        public bool isStopped => !paused && !isPlaying;
        /// <summary>
        /// Ignores withChildren and equals isPlaying; Unity's stays true while emitted particles
        /// still live, even after Stop.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => isPlaying;

        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren)) ps.paused = true;
        }

        /// <summary>
        /// The stop behaviour is ignored; with no particles, StopEmitting and StopEmittingAndClear
        /// end alike here.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Family(withChildren)) { ps.stopped = true; ps.paused = false; }
        }

        ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public CollisionModule collision => new CollisionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            public void SetPlane(int index, Transform transform)
            {
                if (index >= ps.planes.Length) System.Array.Resize(ref ps.planes, index + 1);
                ps.planes[index] = transform;
            }
        }

        /// <summary>
        /// Holds only a constant; Unity's also has curve and random-between modes.
        /// </summary>
        public struct MinMaxCurve
        {
            float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
