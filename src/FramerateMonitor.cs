/*
 * Raises a user-report trigger when the frame rate stays below a minimum for too long, by adding
 * up the time of consecutive slow frames in Update.
 */
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.UI;

public class FramerateMonitor : UserReportingMonitor
{
    private float duration;
    public float MaximumDurationInSeconds;
    public float MinimumFramerate;

    public FramerateMonitor()
    {
        MaximumDurationInSeconds = 10;
        MinimumFramerate = 15;
    }

    private void Update()
    {
        var deltaTime = Time.deltaTime;
        var framerate = 1 / deltaTime;
        if (framerate < MinimumFramerate)
        {
            // Only slow frames add time; a single frame at or above the minimum resets the count.
            duration += deltaTime;
        }
        else
        {
            duration = 0;
        }

        if (duration > MaximumDurationInSeconds)
        {
            // Resetting before Trigger means one long stall reports once per over-limit span
            // rather than on every following frame.
            duration = 0;
            Trigger();
        }
    }
}
