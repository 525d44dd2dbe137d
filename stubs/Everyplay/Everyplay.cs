// Stand-in for the Everyplay SDK's static API (the members the scripts call): it keeps whether a recording is running
// and raises the SDK's events, logging each step. Nothing is recorded, no view is shown and no file is written.
using System.IO;
using UnityEngine;

public class Everyplay : MonoBehaviour {
    public delegate void ThumbnailReadyAtFilePathDelegate(string filePath);
    public delegate void WasClosedDelegate();

    public static event ThumbnailReadyAtFilePathDelegate ThumbnailReadyAtFilePath;
    public static event WasClosedDelegate WasClosed;

    private static bool sIsRecording;
    private static int sRecordingCount;

    public static bool IsRecording() {
        return sIsRecording;
    }

    public static void StartRecording() {
        if (!sIsRecording) {
            sIsRecording = true;
            Debug.Log("Everyplay: recording started");
        }
    }

    /// <summary>Ends the recording and reports its thumbnail's path, as the SDK does (the path names no real file).</summary>
    public static void StopRecording() {
        if (!sIsRecording) {
            return;
        }
        sIsRecording = false;
        sRecordingCount++;
        string aPath = Path.Combine(Path.GetTempPath(), "everyplay", "thumbnail" + sRecordingCount + ".png");
        Debug.Log("Everyplay: recording " + sRecordingCount + " stopped, thumbnail " + aPath);
        if (ThumbnailReadyAtFilePath != null) {
            ThumbnailReadyAtFilePath(aPath);
        }
    }
}
