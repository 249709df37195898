// Stand-in for Unity Cloud Diagnostics user reporting: a report is written to stderr instead of being sent.
using System;
using Unity.Cloud.UserReporting.Client;
using UnityEngine;

namespace Unity.Cloud.UserReporting.Client
{
    public class UserReportingClient { }
}

namespace Unity.Cloud.UserReporting.Plugin
{
    public static class UnityUserReporting
    {
        public static UserReportingClient CurrentClient { get; private set; }

        public static void Configure() => CurrentClient = new UserReportingClient();
    }

    public class UserReportingMonitor : MonoBehaviour
    {
        public void Trigger()
        {
            if (UnityUserReporting.CurrentClient == null) UnityUserReporting.Configure();
            // Unity's monitor builds and submits a full report with screenshots and device data;
            // this one only prints three lines.
            Console.Error.WriteLine("User report: " + GetType().Name);
            Console.Error.WriteLine("  time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ", game time " + Time.time + " s");
            Console.Error.WriteLine("  frame rate: " + (1f / Time.deltaTime).ToString("0.0") + " fps");
        }
    }
}
