// Stand-in for the Everyplay SDK's static API (the members the scripts call): it keeps whether a recording is running
// and raises the SDK's events, logging each step. Nothing is recorded, no view is shown and no file is written.
using System.IO;
using UnityEngine;

public class Everyplay : MonoBehaviour {
    public delegate void ThumbnailReadyAtFilePathDelegate(string filePath);
    public delegate void WasClosedDelegate();

    public static event ThumbnailReadyAtFilePathDelegate ThumbnailReadyAtFilePath;
    public static event WasClosedDelegate WasClosed;

    private static bool mIsRecording;
    private static int mRecordingCount;

    public static bool IsRecording() {
        return mIsRecording;
    }

    public static void StartRecording() {
        if (!mIsRecording) {
            mIsRecording = true;
            Debug.Log("Everyplay: recording started");
        }
    }

    /// <summary>Ends the recording and reports its thumbnail's path, as the SDK does (the path names no real file).</summary>
    public static void StopRecording() {
        if (!mIsRecording) {
            return;
        }
        mIsRecording = false;
        mRecordingCount++;
        string aPath = Path.Combine(Path.GetTempPath(), "everyplay", "thumbnail" + mRecordingCount + ".png");
        Debug.Log("Everyplay: recording " + mRecordingCount + " stopped, thumbnail " + aPath);
        if (ThumbnailReadyAtFilePath != null) {
            ThumbnailReadyAtFilePath(aPath);
        }
    }

    /// <summary>Test hook: the player closes Everyplay's sharing view, which raises WasClosed.</summary>
    public static void Close() {
        Debug.Log("Everyplay: view closed");
        if (WasClosed != null) {
            WasClosed();
        }
    }
}
