// Part of the stand-in for Unity's engine: rigidbodies and colliders keep their state; the fixed step moves bodies by their velocity.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 linear, angular, force, acceleration;
        bool sleeping;
        public Vector3 velocity { get { return linear; } set { linear = value; sleeping = false; } }
        public Vector3 angularVelocity { get { return angular; } set { angular = value; sleeping = false; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: linear += force * (1f / mass); break;
                case ForceMode.VelocityChange: linear += force; break;
            }
        }
        public void MovePosition(Vector3 position) { this.position = position; }
        public bool IsSleeping() { return sleeping; }
        public void Sleep() { sleeping = true; linear = angular = Vector3.zero; }
        public void WakeUp() { sleeping = false; }

        /// <summary>One fixed step: forces change the velocity, the velocity moves the transform. No gravity.</summary>
        internal void Integrate(float dt)
        {
            if (!isKinematic && !sleeping)
            {
                linear += (force * (1f / mass) + acceleration) * dt;
                if (drag > 0) linear *= Mathf.Max(0f, 1f - drag * dt);
                var t = transform;
                t.position = t.position + linear * dt;
                float degrees = angular.magnitude * dt * Mathf.Rad2Deg;
                if (degrees > 0) t.rotation = Quaternion.AngleAxis(degrees, angular) * t.rotation;
            }
            force = acceleration = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public bool isTrigger { get; set; }
        /// <summary>The rigidbody on this object or the nearest one above it.</summary>
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var r = t.go.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class Collision
    {
        public Rigidbody rigidbody { get; internal set; }
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : rigidbody?.gameObject; } }
        public Transform transform { get { return gameObject?.transform; } }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled sphere or box collider on an active object of the mask's layers that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = distance;
            bool hit = false;
            foreach (var c in Engine.components)
            {
                if (!(c is Collider col) || col.destroyed || !col.enabled || (layerMask & (1 << col.go.layer)) == 0 || !col.go.activeInHierarchy) continue;
                float d;
                Vector3 normal;
                if (!(col is SphereCollider s ? HitSphere(ray, s, out d, out normal) : col is BoxCollider b ? HitBox(ray, b, out d, out normal) : Miss(out d, out normal)) || d > best) continue;
                best = d;
                hit = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = normal, distance = d, collider = col, rigidbody = col.attachedRigidbody, transform = col.transform };
            }
            return hit;
        }

        static bool Miss(out float d, out Vector3 normal) { d = 0; normal = Vector3.zero; return false; }

        static bool HitSphere(Ray ray, SphereCollider s, out float d, out Vector3 normal)
        {
            var t = s.transform;
            Vector3 scale = t.lossyScale, center = t.TransformPoint(s.center);
            float r = s.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction), cc = Vector3.Dot(oc, oc) - r * r, disc = b * b - cc;
            d = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            normal = (ray.GetPoint(d) - center).normalized;
            return cc > 0 && disc >= 0 && d >= 0;    // a ray starting inside hits nothing, as in Unity
        }

        static bool HitBox(Ray ray, BoxCollider box, out float d, out Vector3 normal)
        {
            var t = box.transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - box.center, dir = t.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(box.size[i]) * 0.5f;
                if (dir[i] == 0) { if (Mathf.Abs(o[i]) > half) return Miss(out d, out normal); continue; }
                float a = (-half - o[i]) / dir[i], b = (half - o[i]) / dir[i];
                if (a > b) { float x = a; a = b; b = x; }
                if (a > near) { near = a; axis = i; }
                far = Mathf.Min(far, b);
            }
            d = near;
            var local = Vector3.zero;
            local[axis] = dir[axis] > 0 ? -1f : 1f;
            normal = (t.rotation * local).normalized;
            return near <= far && near >= 0;
        }

        /// <summary>Called by the engine at each fixed step, after FixedUpdate.</summary>
        internal static void Simulate(float dt)
        {
            var all = Engine.components;
            int n = all.Count;
            for (int i = 0; i < n; i++)
                if (all[i] is Rigidbody r && !r.destroyed && r.go.activeInHierarchy) r.Integrate(dt);
        }
    }
}
