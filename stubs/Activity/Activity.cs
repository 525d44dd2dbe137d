// Stand-in for the game's Java activity (the Android activity that Native.cs reaches through AndroidJNI): it shows no ad
// and sends nothing anywhere. Every call is logged (Calls, and a line on stderr); the banner keeps whether it is shown;
// a full-screen ad closes at once. Like the real one, it talks back with UnitySendMessage to the "Native" object, which
// gets each message at the next frame: OnCreateActivity on Register, OnFinishFullScreenAds after ShowFullScreenAds,
// OnDestroyActivity on Unregister. The host calls Register before it loads the boot objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Activity : IJavaObject {
    /// <summary>The object that gets the activity's messages (GameInitializer names each singleton after its type).</summary>
    public const string RECEIVER = "Native";

    /// <summary>Every call of the registered activity since Register, oldest first, as "Method(arg, ...)", e.g. "ScreenTracking(Title)".</summary>
    public static readonly List<string> Calls = new List<string>();

    private static Activity sInstance;
    private readonly string mClassPath;
    private bool mIsBanner;

    public Activity(string iClassPath) {
        mClassPath = iClassPath;
    }

    /// <summary>The registered activity, or null.</summary>
    public static Activity GetInstance() {
        return sInstance;
    }

    /// <summary>Whether the banner is shown: InitializeBanner shows it, TerminateBanner hides it.</summary>
    public bool IsBanner() {
        return mIsBanner;
    }

    /// <summary>Registers the activity under the class path that Native builds from its own constants.</summary>
    public static Activity Register() {
        return Register(ClassPathOf(Type.GetType("Native, Assembly-CSharp", true)));
    }

    /// <summary>Registers a new activity under this class path (replacing one already registered) and starts a new log.</summary>
    public static Activity Register(string iClassPath) {
        Unregister();
        Calls.Clear();
        sInstance = new Activity(iClassPath);
        AndroidJNI.RegisterClass(iClassPath, sInstance);
        Debug.Log("Activity: created " + iClassPath);
        AndroidJNI.UnitySendMessage(RECEIVER, "OnCreateActivity", "");
        return sInstance;
    }

    public static void Unregister() {
        if (sInstance == null) {
            return;
        }
        AndroidJNI.UnregisterClass(sInstance.mClassPath);
        Debug.Log("Activity: destroyed " + sInstance.mClassPath);
        AndroidJNI.UnitySendMessage(RECEIVER, "OnDestroyActivity", "");
        sInstance = null;
    }

    /// <summary>The activity class path as iNative builds it: CombinePackage(ACTIVITY_PACKAGE, ACTIVITY_CLASS_NAME), all private.</summary>
    public static string ClassPathOf(Type iNative) {
        const BindingFlags aFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        object aPackage = iNative.GetField("ACTIVITY_PACKAGE", aFlags).GetValue(null);
        object aClass = iNative.GetField("ACTIVITY_CLASS_NAME", aFlags).GetValue(null);
        return (string)iNative.GetMethod("CombinePackage", aFlags).Invoke(null, new[] { aPackage, aClass });
    }

    public object Call(string iMethod, string iSignature, object[] iArgs) {
        string aCall = iMethod + "(" + string.Join(", ", iArgs) + ")";
        if (sInstance != this) {
            // Native keeps its reference to an activity that was destroyed; such a call does nothing.
            Debug.Log("Activity: destroyed, dropped " + aCall);
            return null;
        }
        Calls.Add(aCall);
        Debug.Log("Activity: " + aCall);
        switch (iMethod) {
            case "InitializeBanner":
                mIsBanner = true;
                break;
            case "TerminateBanner":
                mIsBanner = false;
                break;
            case "ShowFullScreenAds":
                // No ad to show: it closes at once.
                AndroidJNI.UnitySendMessage(RECEIVER, "OnFinishFullScreenAds", "");
                break;
            case "OpenReview":
            case "ScreenTracking":
            case "EventTracking":
                break;
            default:
                Debug.LogError("Activity: no method " + iMethod + iSignature);
                break;
        }
        return null;
    }
}
