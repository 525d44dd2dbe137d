// Part of the stand-in for Unity's engine: RaycastHit, the result of a ray cast, filled in by the physics layer.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        public Transform transform { get; set; }
    }
}
