// Stand-in for the Unity engine's physics: colliders as world boxes, ray and sphere casts, rigidbodies moved by velocity and forces (no contacts), trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        /// <summary>
        /// Always the collider's own transform, while Unity gives the attached rigidbody's
        /// transform when the collider has one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint { public Vector3 point; }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Vector3 impulse;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // An axis-aligned world box: a unit box scaled by the transform, or the BoxCollider's box.
        public Bounds bounds
        {
            get
            {
                Vector3 s = Abs(transform.lossyScale);
                // The size is only scaled, never turned, so a rotated box keeps its unrotated
                // extents, while Unity's bounds enclose the rotated shape.
                if (this is BoxCollider b) return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(Abs(b.size), s));
                return new Bounds(transform.position, s);
            }
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    // No wheel physics: a wheel stands on the ground while it is enabled; casts and triggers pass through it.
    public class WheelCollider : Collider
    {
        public float steerAngle, motorTorque, brakeTorque, radius = 0.5f;
        public bool isGrounded { get { return enabled && gameObject.activeInHierarchy; } }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public class FixedJoint : Component { public Rigidbody connectedBody; }

    // Moves by its velocity and the forces given, slowed by its braked wheels; gravity is not applied, as there is no ground to stand on.
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f;
        public bool isKinematic, useGravity = true, freezeRotation;
        Vector3 force, torque;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Force) this.force += force;
            else if (mode == ForceMode.Acceleration) this.force += force * mass;
            else if (mode == ForceMode.Impulse) velocity += force / mass;
            else velocity += force;
        }
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force);
            torque += Vector3.Cross(position - transform.TransformPoint(centerOfMass), force);
        }
        public void AddTorque(float x, float y, float z) { torque += new Vector3(x, y, z); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 0f ? d / dist : Vector3.up) * explosionForce * k);
        }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += force / mass * dt;
                // Braked wheels on the ground hold the body back by the tyres' grip (up to g, all wheels braked).
                WheelCollider[] wheels = GetComponentsInChildren<WheelCollider>();
                int braked = Array.FindAll(wheels, w => w.isGrounded && w.brakeTorque > 0f).Length;
                if (braked > 0) velocity = Vector3.MoveTowards(velocity, Vector3.zero, 9.81f * dt * braked / wheels.Length);
                // Torque is divided by mass, with no inertia tensor as in Unity, and there is no
                // drag or angular drag, so a spin never dies down.
                if (!freezeRotation) angularVelocity += torque / mass * dt;
                transform.position += velocity * dt;
                float w = angularVelocity.magnitude;
                if (!freezeRotation && w > 0f)
                    transform.rotation = Quaternion.AngleAxis(w * dt * 57.29578f, angularVelocity / w) * transform.rotation;
            }
            force = torque = Vector3.zero;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Same as Unity's default: every layer except Ignore Raycast (layer 2).
        /// </summary>
        const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(origin, 0f, direction, maxDistance, layerMask), out hitInfo);
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, 0f, direction, maxDistance, layerMask).ToArray();
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(origin, radius, direction, maxDistance, layerMask), out hitInfo);
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        static List<Collider> Colliders()
        {
            var l = new List<Collider>();
            foreach (GameObject go in Life.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Collider k && k.enabled && !(k is WheelCollider)) l.Add(k);
            return l;
        }

        // Boxes grown by the radius, hit by the ray from outside; nearest first.
        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int mask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits;
            foreach (Collider c in Colliders())
            {
                if ((mask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                // A sphere cast is a box grown by the radius on each axis, so it can also hit at
                // corners where Unity's round sphere would pass by.
                Vector3 o = origin - b.center, e = b.extents + new Vector3(radius, radius, radius);
                float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, E = { e.x, e.y, e.z };
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(D[i]) < 1e-8f) { if (Math.Abs(O[i]) > E[i]) far = float.NegativeInfinity; continue; }
                    float t1 = (-E[i] - O[i]) / D[i], t2 = (E[i] - O[i]) / D[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near >= 0f && near <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, point = origin + d * near, distance = near });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        internal static void Clear() { touching.Clear(); }

        // One fixed step: move the rigidbodies, then trigger enter/exit for a rigidbody's collider against a trigger.
        internal static void Step(float dt)
        {
            foreach (GameObject go in Life.objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (c is Rigidbody rb) rb.Step(dt);
            List<Collider> cols = Colliders();
            var bodies = new Rigidbody[cols.Count];
            var boxes = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].attachedRigidbody; boxes[i] = cols[i].bounds; }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                    if ((cols[i].isTrigger || cols[j].isTrigger) && (bodies[i] != null || bodies[j] != null)
                        && !ReferenceEquals(bodies[i], bodies[j]) && boxes[i].Intersects(boxes[j]))
                        now.Add((cols[i], cols[j]));
            // Only enter and exit are sent, while Unity also sends OnTriggerStay each step for as
            // long as a pair overlaps.
            foreach ((Collider a, Collider b) in now) if (!touching.Contains((a, b))) Trigger(a, b, true);
            foreach ((Collider a, Collider b) in touching) if (!now.Contains((a, b)) && a != null && b != null) Trigger(a, b, false);
            touching = now;
        }

        static void Trigger(Collider a, Collider b, bool enter)
        {
            Notify(a, b, enter);
            Notify(b, a, enter);
        }

        static void Notify(Collider self, Collider other, bool enter)
        {
            var gos = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject)) gos.Add(rb.gameObject);
            Life.Send(gos, m => enter ? m.TriggerEnter : m.TriggerExit, other);
        }
    }
}
