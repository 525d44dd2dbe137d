// Part of the stand-in for Unity's engine: LayerMask, a bit mask of layers that converts to and from int.
namespace UnityEngine
{
    public struct LayerMask
    {
        int mMask;

        public int value
        {
            get => mMask;
            set => mMask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.mMask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mMask = mask };
    }
}
