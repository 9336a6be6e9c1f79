using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Text files under the persistent data path: saved values and append-only logs (packets
    /// sent, crash messages).
    /// </summary>
    public static class SaveFiles
    {
        private const string LogFolder = "Logs";

        private static string GetPath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        public static void SaveTextField(string fileName, string text, bool append)
        {
            try
            {
                var path = GetPath(fileName);
                if (append)
                    File.AppendAllText(path, text + Environment.NewLine);
                else
                    File.WriteAllText(path, text);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("SaveTextField {0} failed: {1}", fileName, e.Message));
            }
        }

        /// <summary>
        /// One line per packet in Logs/packet_{date}.log: time, kind, protocol id and the body as
        /// JSON.
        /// </summary>
        public static void AppendLog<T>(PacketLogType logType, int protocol, T packet)
        {
            string body;
            try
            {
                body = JsonConvert.SerializeObject(packet);
            }
            catch (Exception e)
            {
                body = e.Message;
            }

            AppendLine(string.Format("packet_{0:yyyyMMdd}.log", DateTime.Now),
                string.Format("{0:HH:mm:ss.fff}\t{1}\t{2}\t{3}", DateTime.Now, logType, protocol, body));
        }

        public static void AppendLog(string fileName, LogType logType, string message)
        {
            AppendLine(fileName, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}", DateTime.Now, logType, message));
        }

        private static void AppendLine(string fileName, string line)
        {
            try
            {
                var folder = GetPath(LogFolder);
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, fileName), line + Environment.NewLine);
            }
            catch (Exception)
            {
                // A log that cannot be written is dropped; logging it would loop.
            }
        }
    }
}
