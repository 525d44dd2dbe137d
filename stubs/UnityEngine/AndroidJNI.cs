// Part of the stand-in for Unity's engine: the Java bridge. No Java runs here: FindClass finds only the classes that the
// host registers (RegisterClass, with the .NET object standing in for the class's static sInstance), and a call on that
// object reaches it as a method name, signature and .NET arguments. Any other class is not found, so callers skip the
// native side. UnitySendMessage is the Java side's way back: the message reaches the named object at the next frame.
using System;
using System.Collections.Generic;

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

    /// <summary>The stand-in's own seam, not a Unity API: a Java object that the host registers with AndroidJNI.</summary>
    public interface IJavaObject
    {
        /// <summary>Runs the method; the arguments are decoded by the JNI signature (a string, bool, int, long, ...; an object as itself).</summary>
        object Call(string iMethod, string iSignature, object[] iArgs);
    }

    public static class AndroidJNI
    {
        sealed record JavaClass(string Path);
        sealed record JavaField(string Path, string Name);
        sealed record JavaMethod(string Path, string Name, string Signature);

        /// <summary>What each handle stands for (handle = index + 1); equal values share one handle.</summary>
        static readonly List<object> sObjects = new List<object>();
        static readonly Dictionary<object, IntPtr> sHandles = new Dictionary<object, IntPtr>();
        static readonly Dictionary<string, IJavaObject> sClasses = new Dictionary<string, IJavaObject>();
        static readonly List<(string, string, string)> sMessages = new List<(string, string, string)>();

        /// <summary>Stand-in only: makes the class at this path ("a/b/C" or "a.b.C") findable, iInstance being its static sInstance.</summary>
        public static void RegisterClass(string iClassPath, IJavaObject iInstance) { sClasses[iClassPath.Replace('.', '/')] = iInstance; }
        public static void UnregisterClass(string iClassPath) { sClasses.Remove(iClassPath.Replace('.', '/')); }

        /// <summary>Stand-in only, the Java side's UnityPlayer.UnitySendMessage: SendMessage to the named object at the next frame.</summary>
        public static void UnitySendMessage(string iObject, string iMethod, string iMessage) { sMessages.Add((iObject, iMethod, iMessage)); }

        public static IntPtr FindClass(string name) { return sClasses.ContainsKey(name) ? Handle(new JavaClass(name)) : IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig)
        {
            return Get(clazz) is JavaClass c && name == "sInstance" && sig == "L" + c.Path + ";" ? Handle(new JavaField(c.Path, name)) : IntPtr.Zero;
        }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID)
        {
            return Get(fieldID) is JavaField f && sClasses.TryGetValue(f.Path, out var o) ? Handle(o) : IntPtr.Zero;
        }
        public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
        {
            return Get(clazz) is JavaClass c && sClasses.ContainsKey(c.Path) ? Handle(new JavaMethod(c.Path, name, sig)) : IntPtr.Zero;
        }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            if (Get(obj) is IJavaObject o && Get(methodID) is JavaMethod m) o.Call(m.Name, m.Signature, Arguments(m.Signature, args));
        }
        public static IntPtr NewStringUTF(string bytes) { return bytes == null ? IntPtr.Zero : Handle(bytes); }
        public static void ExceptionClear() { }

        /// <summary>Called by Engine.Step: delivers the messages sent since the last frame, in order.</summary>
        internal static void DeliverMessages()
        {
            var aMessages = sMessages.ToArray();
            sMessages.Clear();
            foreach (var (aObject, aMethod, aMessage) in aMessages)
            {
                var aTarget = GameObject.Find(aObject);
                if (aTarget == null) Debug.LogError("UnitySendMessage: object " + aObject + " not found for " + aMethod);
                else aTarget.SendMessage(aMethod, aMessage);
            }
        }
        internal static void Reset() { sMessages.Clear(); }

        static IntPtr Handle(object iValue)
        {
            if (!sHandles.TryGetValue(iValue, out var aHandle))
            {
                sObjects.Add(iValue);
                sHandles[iValue] = aHandle = (IntPtr)sObjects.Count;
            }
            return aHandle;
        }
        static object Get(IntPtr iHandle)
        {
            long aIndex = (long)iHandle - 1;
            return aIndex >= 0 && aIndex < sObjects.Count ? sObjects[(int)aIndex] : null;
        }

        /// <summary>The jvalues as .NET values, one per parameter of "(...)R"; an object or array parameter is what its handle stands for.</summary>
        static object[] Arguments(string iSignature, jvalue[] iArgs)
        {
            var aArgs = new List<object>();
            for (int i = 1; iSignature[i] != ')'; i++)
            {
                var v = iArgs[aArgs.Count];
                char aType = iSignature[i];
                while (iSignature[i] == '[') i++;
                if (iSignature[i] == 'L') i = iSignature.IndexOf(';', i);
                aArgs.Add(aType switch
                {
                    'Z' => v.z, 'B' => v.b, 'C' => v.c, 'S' => v.s, 'I' => v.i, 'J' => v.j, 'F' => v.f, 'D' => v.d,
                    _ => Get(v.l),
                });
            }
            return aArgs.ToArray();
        }
    }
}
