// Part of the stand-in for Unity's engine: Ray, an origin and a direction that is kept normalized.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 mOrigin;
        Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            mOrigin = origin;
            mDirection = direction.normalized;
        }

        public Vector3 origin
        {
            get => mOrigin;
            set => mOrigin = value;
        }

        public Vector3 direction
        {
            get => mDirection;
            set => mDirection = value.normalized;
        }

        public Vector3 GetPoint(float distance) => mOrigin + mDirection * distance;

        public override string ToString() => "Origin: " + mOrigin + ", Dir: " + mDirection;
    }
}
