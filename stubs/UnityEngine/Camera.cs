// Part of the stand-in for Unity's engine: cameras, with Unity's projection onto the full Screen (left-handed, looking along +z).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        /// <summary>The enabled active camera tagged "MainCamera"; failing that the first perspective camera, then any.</summary>
        public static Camera main
        {
            get
            {
                Camera perspective = null, any = null;
                foreach (var c in Engine.components)
                {
                    if (!(c is Camera cam) || cam.destroyed || !cam.enabled || !cam.go.activeInHierarchy) continue;
                    if (cam.go.tag == "MainCamera") return cam;
                    if (perspective == null && !cam.orthographic) perspective = cam;
                    if (any == null) any = cam;
                }
                return perspective ?? any;
            }
        }

        // Half extents of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtents()
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            Vector3 q = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 e = HalfExtents();
            float d = orthographic ? 1f : q.z;
            if (d == 0) d = 1e-6f;
            return new Vector3((q.x / (d * e.x) + 1f) * 0.5f * Screen.width, (q.y / (d * e.y) + 1f) * 0.5f * Screen.height, q.z);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 n = Normalized(position), e = HalfExtents();
            float d = orthographic ? 1f : position.z;
            var t = transform;
            return t.position + t.rotation * new Vector3(n.x * e.x * d, n.y * e.y * d, position.z);
        }

        /// <summary>From the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 n = Normalized(position), e = HalfExtents();
            var t = transform;
            if (orthographic)
                return new Ray(t.position + t.rotation * new Vector3(n.x * e.x, n.y * e.y, nearClipPlane), t.forward);
            Vector3 dir = t.rotation * new Vector3(n.x * e.x, n.y * e.y, 1f);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        static Vector2 Normalized(Vector3 screen)
        {
            return new Vector2(screen.x / Screen.width * 2f - 1f, screen.y / Screen.height * 2f - 1f);
        }
    }
}
