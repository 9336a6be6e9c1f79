/*
 * Hooks Unity's log callback when the component wakes. While the player is running, log entries of
 * type Exception are appended, as condition plus stack trace, to a file named by time, but only on
 * Windows players; other log types and platforms write nothing.
 */
using System;
using UnityEngine;
using Assets.Scripts.Util;

namespace Assets.Scripts.Network.Http
{
  public class CrashReporter : MonoBehaviour
  {
    private static string _logfileName;

    void Awake()
    {
      // The name comes from local time at Awake, so 14:05:09 gives CrashReporter_14-05-09.log; the
      // field is static, so a later Awake replaces it.
      _logfileName = string.Format("CrashReporter_{0}", DateTime.Now.ToString("HH-mm-ss") + ".log");

      Application.logMessageReceived += CaptureLog;
    }

    public static void CaptureLog(string condition, string stacktrace, LogType type)
    {
      var message = condition + " : " + stacktrace;
      if (Application.isPlaying == false)
        return;

      if (type == LogType.Exception) // For Exception
      {
        string buildPlatform = "unknown";

        switch (Application.platform)
        {
          case RuntimePlatform.IPhonePlayer:
            buildPlatform = "iOS";
            break;

          case RuntimePlatform.Android:
            buildPlatform = "android";
            break;

          case RuntimePlatform.WindowsPlayer:
            buildPlatform = "window";

            SaveFiles.AppendLog(_logfileName, type, message);
            return;

          case RuntimePlatform.OSXPlayer:
            buildPlatform = "osX";
            break;
        }
      }
    }
  }
}
