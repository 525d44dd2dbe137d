// Part of the stand-in for Unity's engine: rigidbodies and colliders; the fixed step moves bodies by their velocity, parts the colliders that touch and sends OnCollisionEnter and OnTriggerEnter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 linear, angular, force, acceleration;
        /// <summary>This body's place in the current physics step (Physics.Simulate).</summary>
        internal int slot = -1;
        public Vector3 velocity { get { return linear; } set { linear = value; } }
        public Vector3 angularVelocity { get { return angular; } set { angular = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: linear += force * (1f / mass); break;
                case ForceMode.VelocityChange: linear += force; break;
            }
        }
        /// <summary>Bodies here never fall asleep.</summary>
        public bool IsSleeping() { return false; }

        /// <summary>One fixed step: forces and Physics.gravity (with useGravity) change the velocity, drag slows it, the velocity moves the transform.</summary>
        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                linear += (force * (1f / mass) + acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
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

        /// <summary>The world radius (scaled by the largest lossy scale axis) and centre.</summary>
        internal float World(out Vector3 worldCenter)
        {
            var t = transform;
            Vector3 scale = t.lossyScale;
            worldCenter = t.TransformPoint(center);
            return Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    /// <summary>What OnCollisionEnter receives: the other collider and its rigidbody.</summary>
    public class Collision
    {
        public Rigidbody rigidbody { get; internal set; }
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : rigidbody?.gameObject; } }
        public Transform transform { get { return gameObject?.transform; } }
    }

    public static class Physics
    {
        /// <summary>The project's layer collision matrix: pairs of layers whose colliders never touch (rays still see both).</summary>
        static readonly bool[,] ignoredLayers = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }

        /// <summary>The project's gravity for bodies with useGravity. The game's is none: its title meteors fly straight and the planet's pull is its scripts' own force.</summary>
        public static Vector3 gravity { get; set; }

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
            float r = s.World(out Vector3 center);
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

        // ---- The fixed step: integration, contacts, their messages ----

        /// <summary>Colliders this close count as touching, so a resting contact stays one contact and its Enter is not sent again.</summary>
        const float ContactOffset = 0.01f;
        /// <summary>Passes over a step's contacts to push them apart; a pile needs several.</summary>
        const int Passes = 20;

        /// <summary>A collider's world shape for one step.</summary>
        struct Shape
        {
            internal Collider collider;
            internal int body;                  // slot of its rigidbody in bodies, -1 for a static collider
            internal bool box, trigger, dynamic;
            internal float inverseMass;         // 0 unless the body is dynamic (has a rigidbody that is not kinematic)
            internal Vector3 center, min, max;  // world centre; bounds grown by half the contact offset
            internal float radius;              // sphere: world radius
            internal Vector3 half, x, y, z;     // box: world half extents along its world axes
        }

        struct Contact
        {
            internal int a, b;
            internal bool trigger;
        }

        static Shape[] shapes = new Shape[64];
        static Rigidbody[] bodies = new Rigidbody[64];
        static Vector3[] moved = new Vector3[64];
        static Contact[] contacts = new Contact[64];
        static int[] entered = new int[64];
        static int shapeCount, bodyCount, contactCount, enteredCount;
        // The pairs (of collider ids) touching after the last step and after this one: Enter goes only to new pairs.
        static HashSet<long> touching = new HashSet<long>(), touchingNow = new HashSet<long>();

        /// <summary>Called by the engine at each fixed step, after FixedUpdate: moves the bodies, parts the colliders that touch, then sends Enter for each new contact.</summary>
        internal static void Simulate(float dt)
        {
            var all = Engine.components;
            int n = all.Count;
            bodyCount = shapeCount = 0;
            for (int i = 0; i < n; i++)
            {
                if (!(all[i] is Rigidbody r) || r.destroyed || !r.go.activeInHierarchy) continue;
                r.Integrate(dt);
                Fit(ref bodies, bodyCount);
                Fit(ref moved, bodyCount);
                r.slot = bodyCount;
                bodies[bodyCount] = r;
                moved[bodyCount++] = Vector3.zero;
            }
            for (int i = 0; i < n; i++)
                if (all[i] is Collider c && !c.destroyed && c.enabled && c.go.activeInHierarchy) AddShape(c);
            FindContacts();
            Separate();
            for (int i = 0; i < bodyCount; i++)
                if (moved[i].sqrMagnitude > 0) { var t = bodies[i].transform; t.position = t.position + moved[i]; }
            SendEnters();
        }

        /// <summary>Forgets the contacts and the gravity (Engine.Reset).</summary>
        internal static void Reset()
        {
            touching.Clear();
            touchingNow.Clear();
            Array.Clear(shapes, 0, shapes.Length);
            Array.Clear(bodies, 0, bodies.Length);
            shapeCount = bodyCount = contactCount = enteredCount = 0;
            gravity = Vector3.zero;
        }

        static void Fit<T>(ref T[] array, int index)
        {
            if (index >= array.Length) Array.Resize(ref array, array.Length * 2);
        }

        static void AddShape(Collider c)
        {
            var sphere = c as SphereCollider;
            var box = c as BoxCollider;
            if (sphere == null && box == null) return;
            var r = c.attachedRigidbody;
            int body = r != null && r.slot >= 0 && r.slot < bodyCount && ReferenceEquals(bodies[r.slot], r) ? r.slot : -1;
            Fit(ref shapes, shapeCount);
            ref Shape s = ref shapes[shapeCount++];
            s.collider = c;
            s.body = body;
            s.trigger = c.isTrigger;
            s.dynamic = body >= 0 && !r.isKinematic;
            s.inverseMass = s.dynamic ? 1f / Mathf.Max(r.mass, 1e-6f) : 0f;
            Vector3 extent;
            if (sphere != null)
            {
                s.box = false;
                s.radius = sphere.World(out s.center);
                extent = new Vector3(s.radius, s.radius, s.radius);
            }
            else
            {
                var t = c.transform;
                Vector3 scale = t.lossyScale, size = box.size;
                Quaternion q = t.rotation;
                s.box = true;
                s.center = t.TransformPoint(box.center);
                s.half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
                s.x = q * Vector3.right;
                s.y = q * Vector3.up;
                s.z = q * Vector3.forward;
                extent = Abs(s.x) * s.half.x + Abs(s.y) * s.half.y + Abs(s.z) * s.half.z;
            }
            extent += Vector3.one * (ContactOffset * 0.5f);
            s.min = s.center - extent;
            s.max = s.center + extent;
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

        /// <summary>Every pair that Unity would report and that touches: triggers when either side has a rigidbody (kinematic counts), solids when either is dynamic. O(n^2), no allocation.</summary>
        static void FindContacts()
        {
            contactCount = 0;
            for (int i = 0; i < shapeCount; i++)
            {
                ref Shape a = ref shapes[i];
                for (int j = i + 1; j < shapeCount; j++)
                {
                    ref Shape b = ref shapes[j];
                    bool trigger = a.trigger || b.trigger;
                    if (trigger ? a.body < 0 && b.body < 0 : !a.dynamic && !b.dynamic) continue;
                    if (a.body == b.body && a.body >= 0) continue;     // two parts of one body
                    if (a.box && b.box) continue;                       // no view moves a box against another
                    if (ignoredLayers[a.collider.go.layer, b.collider.go.layer]) continue;
                    if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
                    if (Separation(ref a, a.center, ref b, b.center, out _) >= ContactOffset) continue;
                    Fit(ref contacts, contactCount);
                    contacts[contactCount++] = new Contact { a = i, b = j, trigger = trigger };
                }
            }
        }

        /// <summary>Pushes solid contacts apart, by the inverse masses, and takes away the speed with which they approach (no bounce).</summary>
        static void Separate()
        {
            for (int pass = 0; pass < Passes; pass++)
            {
                bool deep = false;
                for (int k = 0; k < contactCount; k++)
                {
                    if (contacts[k].trigger) continue;
                    ref Shape a = ref shapes[contacts[k].a];
                    ref Shape b = ref shapes[contacts[k].b];
                    float sep = Separation(ref a, Center(ref a), ref b, Center(ref b), out Vector3 normal);
                    if (sep >= ContactOffset) continue;
                    float total = a.inverseMass + b.inverseMass;
                    if (sep < 0)
                    {
                        Vector3 push = normal * (-sep / total);
                        if (a.dynamic) moved[a.body] -= push * a.inverseMass;
                        if (b.dynamic) moved[b.body] += push * b.inverseMass;
                        if (sep < -1e-4f) deep = true;
                    }
                    Vector3 va = a.dynamic ? bodies[a.body].velocity : Vector3.zero, vb = b.dynamic ? bodies[b.body].velocity : Vector3.zero;
                    float approach = Vector3.Dot(vb - va, normal);
                    if (approach >= 0) continue;
                    float impulse = -approach / total;
                    if (a.dynamic) bodies[a.body].velocity = va - normal * (impulse * a.inverseMass);
                    if (b.dynamic) bodies[b.body].velocity = vb + normal * (impulse * b.inverseMass);
                }
                if (!deep) break;
            }
        }

        static Vector3 Center(ref Shape s) { return s.dynamic ? s.center + moved[s.body] : s.center; }

        /// <summary>The gap between two shapes, one a sphere at least (negative: how deep they overlap), and the normal from a towards b.</summary>
        static float Separation(ref Shape a, Vector3 ca, ref Shape b, Vector3 cb, out Vector3 normal)
        {
            if (!a.box && !b.box)
            {
                Vector3 d = cb - ca;
                float distance = d.magnitude;
                normal = distance > 1e-6f ? d * (1f / distance) : Vector3.up;
                return distance - a.radius - b.radius;
            }
            if (!a.box) return SphereBox(a.radius, ca, ref b, cb, out normal);
            float sep = SphereBox(b.radius, cb, ref a, ca, out normal);
            normal = -normal;
            return sep;
        }

        /// <summary>Normal from the sphere towards the box.</summary>
        static float SphereBox(float radius, Vector3 cs, ref Shape box, Vector3 cb, out Vector3 normal)
        {
            Vector3 d = cs - cb;
            float lx = Vector3.Dot(d, box.x), ly = Vector3.Dot(d, box.y), lz = Vector3.Dot(d, box.z);
            float px = Mathf.Clamp(lx, -box.half.x, box.half.x), py = Mathf.Clamp(ly, -box.half.y, box.half.y), pz = Mathf.Clamp(lz, -box.half.z, box.half.z);
            Vector3 outside = d - (box.x * px + box.y * py + box.z * pz);
            float distance = outside.magnitude;
            if (distance > 1e-6f)
            {
                normal = outside * (-1f / distance);
                return distance - radius;
            }
            // The centre is inside: out through the nearest face.
            float fx = box.half.x - Mathf.Abs(lx), fy = box.half.y - Mathf.Abs(ly), fz = box.half.z - Mathf.Abs(lz);
            Vector3 axis = box.z;
            float along = lz, depth = fz;
            if (fx <= fy && fx <= fz) { axis = box.x; along = lx; depth = fx; }
            else if (fy <= fz) { axis = box.y; along = ly; depth = fy; }
            normal = along < 0 ? axis : -axis;
            return -depth - radius;
        }

        static long Key(Collider a, Collider b)
        {
            long i = a.GetInstanceID(), j = b.GetInstanceID();
            return i < j ? (i << 32) | (uint)j : (j << 32) | (uint)i;
        }

        /// <summary>Enter for each pair that touches now and did not at the last step, to both sides; then forgets the pairs that no longer touch.</summary>
        static void SendEnters()
        {
            touchingNow.Clear();
            enteredCount = 0;
            for (int k = 0; k < contactCount; k++)
            {
                long key = Key(shapes[contacts[k].a].collider, shapes[contacts[k].b].collider);
                if (!touchingNow.Add(key) || touching.Contains(key)) continue;
                Fit(ref entered, enteredCount);
                entered[enteredCount++] = k;
            }
            var was = touching;
            touching = touchingNow;
            touchingNow = was;
            for (int e = 0; e < enteredCount; e++)
            {
                var contact = contacts[entered[e]];
                ref Shape a = ref shapes[contact.a];
                ref Shape b = ref shapes[contact.b];
                if (a.collider.destroyed || b.collider.destroyed) continue;
                if (contact.trigger)
                {
                    Tell(a.collider, "OnTriggerEnter", b.collider);
                    Tell(b.collider, "OnTriggerEnter", a.collider);
                }
                else
                {
                    Tell(a.collider, "OnCollisionEnter", new Collision { collider = b.collider, rigidbody = b.body >= 0 ? bodies[b.body] : null });
                    Tell(b.collider, "OnCollisionEnter", new Collision { collider = a.collider, rigidbody = a.body >= 0 ? bodies[a.body] : null });
                }
            }
        }

        /// <summary>To the scripts of the collider's object, and of its rigidbody's object when that is another; disabled scripts too, as Unity.</summary>
        static void Tell(Collider self, string message, object other)
        {
            var g = self.go;
            Messages.Send(g, message, other);
            var r = self.attachedRigidbody;
            if (r != null && r.go != g) Messages.Send(r.go, message, other);
        }
    }
}
