// Stand-in for Unity's Rigidbody: velocity, gravity, drag and impulses, integrated into the transform by PhysicsWorld
// each fixed step (no rotation dynamics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 _velocity, _angularVelocity;
        bool _useGravity = true, _isKinematic;
        float _mass = 1f, _drag, _angularDrag = 0.05f;
        RigidbodyConstraints _constraints;

        static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Rigidbody() => all.Add(this);

        // The bodies of active scene objects.
        internal static List<Rigidbody> Live()
        {
            var live = new List<Rigidbody>();
            bool dead = false;
            foreach (var r in all)
            {
                if (r.destroyed) { dead = true; continue; }
                if (r.gameObject.inScene && r.gameObject.activeInHierarchy) live.Add(r);
            }
            if (dead) all.RemoveAll(r => r.destroyed);
            return live;
        }

        public Vector3 velocity { get => _velocity; set => _velocity = value; }
        public Vector3 angularVelocity { get => _angularVelocity; set => _angularVelocity = value; }
        public bool useGravity { get => _useGravity; set => _useGravity = value; }
        public bool isKinematic { get => _isKinematic; set => _isKinematic = value; }
        public float mass { get => _mass; set => _mass = value; }
        public float drag { get => _drag; set => _drag = value; }
        public float angularDrag { get => _angularDrag; set => _angularDrag = value; }
        public RigidbodyConstraints constraints { get => _constraints; set => _constraints = value; }
        public bool freezeRotation
        {
            get => (_constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => _constraints = value ? _constraints | RigidbodyConstraints.FreezeRotation : _constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        /// <summary>
        /// AddForce changes velocity at once in this stub, so velocity read straight after the call
        /// already shows it. Unity instead gathers forces and applies them during the next physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (_isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: _velocity += force * (dt / _mass); break;
                case ForceMode.Acceleration: _velocity += force * dt; break;
                case ForceMode.Impulse: _velocity += force * (1f / _mass); break;
                default: _velocity += force; break;
            }
        }

        bool Frozen(RigidbodyConstraints c) => (_constraints & c) != 0;

        Vector3 Free(Vector3 v) => new Vector3(Frozen(RigidbodyConstraints.FreezePositionX) ? 0f : v.x,
            Frozen(RigidbodyConstraints.FreezePositionY) ? 0f : v.y, Frozen(RigidbodyConstraints.FreezePositionZ) ? 0f : v.z);

        internal void Integrate(float dt)
        {
            if (_useGravity) _velocity += Physics.gravity * dt;
            if (_drag > 0f) _velocity = _velocity * Math.Max(0f, 1f - _drag * dt);
            _velocity = Free(_velocity);
            if (_velocity.x != 0f || _velocity.y != 0f || _velocity.z != 0f) transform.position += _velocity * dt;
        }

        internal void PushOut(Vector3 delta) => transform.position += Free(delta);

        // Removes the part of the velocity that moves against the contact normal n, and the default physic material's
        // friction (0.6) takes up to 0.6 times that much off the sliding along the contact.
        internal void StopAlong(Vector3 n)
        {
            float d = Shape.Dot(_velocity, n);
            if (d >= 0f) return;
            _velocity -= n * d;
            float slide = Shape.Len(_velocity);
            if (slide > 0f) _velocity -= _velocity * (Math.Min(slide, -0.6f * d) / slide);
        }

        // Two bodies in contact along n (pointing from b to a) that approach each other end at their common speed.
        internal static void EndApproach(Rigidbody a, Rigidbody b, Vector3 n)
        {
            float va = Shape.Dot(a._velocity, n), vb = Shape.Dot(b._velocity, n);
            if (va >= vb) return;
            float v = (a._mass * va + b._mass * vb) / (a._mass + b._mass);
            a._velocity += n * (v - va);
            b._velocity += n * (v - vb);
        }
    }
}
