/*
 * Holds screenshot settings: manual or automatic capture, an interval defaulting to 3, a
 * super-size flag and a resolution size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenshotCapture {

    public ScreenshotCapture screenshotClass;

    public enum CaptureMethod { Manual, Automatic}
    public CaptureMethod captureMethod;

    public float interval = 3f;
    public bool superSize;
    public int resolutionSize;
    int shotCount;

    bool autoCapture;

    public void StartAutoSceenshotCapute()
    {
    }
}
