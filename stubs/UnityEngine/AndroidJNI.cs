// Part of the stand-in for Unity's engine: the Java bridge. No Java runs here: FindClass finds nothing, so callers skip the native side.
using System;

namespace UnityEngine
{
    public struct jvalue
    {
        public bool z;
        public byte b;
        public char c;
        public short s;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return IntPtr.Zero; }
        public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
        public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
        public static void ExceptionClear() { }
    }
}
