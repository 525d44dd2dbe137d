using UnityEngine;

/// <summary>
/// The frame's touches, read from the engine's input: by index in the order the engine reports
/// them, or by finger ID to follow one finger across frames.
/// </summary>
public class ST_InputManager : ST_Singleton<ST_InputManager> {
    /// <summary>
    /// One touch: finger, phase and screen position in pixels.
    /// </summary>
    public struct Touch {
        /// <summary>
        /// No finger (-1), cancelled, at the origin.
        /// </summary>
        public static readonly Touch DEFAULT = new Touch(-1, TouchPhase.Canceled, Vector2.zero);
        public int FingerID;
        public TouchPhase Phase;
        public Vector2 Position;

        public Touch(int iFingerID, TouchPhase iPhase, Vector2 iPosition) {
            FingerID = iFingerID;
            Phase = iPhase;
            Position = iPosition;
        }
    }

    public int GetTouchCount() {
        return Input.touchCount;
    }

    /// <summary>
    /// Fills oTouch with the touch at iIndex; false (oTouch unchanged) when there is none.
    /// </summary>
    public bool GetTouch(ref Touch oTouch, int iIndex) {
        if (iIndex < 0 || iIndex >= Input.touchCount) {
            return false;
        }
        oTouch = Convert(Input.GetTouch(iIndex));
        return true;
    }

    /// <summary>
    /// The first touch of the frame.
    /// </summary>
    public bool GetTouch(ref Touch oTouch) {
        return GetTouch(ref oTouch, 0);
    }

    /// <summary>
    /// The touch of the given finger; false when that finger is not on the screen.
    /// </summary>
    public bool GetTouchFromFingerID(ref Touch oTouch, int iFingerID) {
        for (int i = 0; i < Input.touchCount; ++i) {
            UnityEngine.Touch aTouch = Input.GetTouch(i);
            if (aTouch.fingerId == iFingerID) {
                oTouch = Convert(aTouch);
                return true;
            }
        }
        return false;
    }

    private static Touch Convert(UnityEngine.Touch iTouch) {
        return new Touch(iTouch.fingerId, iTouch.phase, iTouch.position);
    }
}
