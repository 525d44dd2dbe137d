// Part of the stand-in for Unity's engine: the base of every engine object, with Unity's fake null.
using System;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

    public class Object
    {
        internal static int nextId;
        int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return id; }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return other == null ? IsNull(this) : other is Object o && this == o; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        /// <summary>Takes effect at the end of the frame (Engine.Step); OnDestroy runs then.</summary>
        public static void Destroy(Object obj) { Lifecycle.Destroy(obj); }
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

        /// <summary>Copies a plain asset (material, mesh, ...) for Instantiate.</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            return copy;
        }
    }
}
