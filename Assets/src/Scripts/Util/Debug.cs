/*
 * Mirrors UnityEngine.Debug's names so that code in this namespace resolving Debug gets the
 * filtered version. Log and both LogWarning overloads pass at the Info level, LogError at Error,
 * and LogException at Exception.
 */
using System;
using Assets.Scripts.PrefabsSource;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// The client's log: hands on to the engine log what Logger.Threshold lets through.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            if (Logger.IsLogged(LogInfo.Info))
                UnityEngine.Debug.Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            // The string is formatted before the level check, so a malformed format throws even
            // when Info is filtered out.
            Log(string.Format(format, args));
        }

        /// <summary>
        /// Warnings have no level of their own and follow Info.
        /// </summary>
        public static void LogWarning(object message)
        {
            if (Logger.IsLogged(LogInfo.Info))
                UnityEngine.Debug.LogWarning(message);
        }

        public static void LogWarning(object message, UnityEngine.Object context)
        {
            if (Logger.IsLogged(LogInfo.Info))
                UnityEngine.Debug.LogWarning(message, context);
        }

        public static void LogError(object message)
        {
            if (Logger.IsLogged(LogInfo.Error))
                UnityEngine.Debug.LogError(message);
        }

        public static void LogException(Exception exception)
        {
            if (Logger.IsLogged(LogInfo.Exception))
                UnityEngine.Debug.LogException(exception);
        }
    }
}
