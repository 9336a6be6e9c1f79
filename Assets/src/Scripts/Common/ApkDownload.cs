/*
 * Downloads a file from a URL in a coroutine, reporting status text and progress through UniRx
 * reactive properties, then writes the file to persistent data and opens it. Init starts
 * DownloadPatch, and RetryDownload restarts a failed download up to a fixed number of times.
 * IsDone becomes true after a save attempt or after the last failure, and from then on Init does
 * nothing.
 */
using System;
using System.Collections;
using System.IO;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class ApkDownload : MonoBehaviour
    {
        public ReactiveProperty<string> InfoDownload = new ReactiveProperty<string>();
        public ReactiveProperty<float> ProgressPercent = new ReactiveProperty<float>();

        public bool IsDone { get; private set; }
        public string InstallFile { get; private set; }

        private string _filePath = string.Empty;
        private int _errorCount;
        private string _fileName;

        private void Awake()
        {
            IsDone = false;
        }

        public void Init(string url = "")
        {
            Debug.Log("NewVersionDownload Init");
            gameObject.SetActive(false);

            // Once a download has finished or finally failed, later Init calls don't restart it.
            if (IsDone)
                return;

            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            ProgressPercent.Value = 0.0f;
            InfoDownload.Value = "Check Download Data...";
            _filePath = url;
            _fileName = Path.GetFileName(_filePath);
            // Started by name so that RetryDownload can stop and restart it with the same string.
            StartCoroutine("DownloadPatch");
        }

        IEnumerator DownloadPatch()
        {
            InfoDownload.Value = "File Downloading...";
            using (var w = new WWW(_filePath))
            {
                while (!w.isDone && string.IsNullOrEmpty(w.error))
                {
                    // Progress above 0.95 is shown as complete; for example, 0.97 is displayed as
                    // 1.0.
                    ProgressPercent.Value = (w.progress > 0.95f) ? 1.0f : w.progress;
                    yield return 0;
                }

                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    SaveBytesAsFile(_fileName, w.bytes);
                }
                else
                {
                    RetryDownload("DownloadPatch", w.error);
                }
            }
        }

        private void RetryDownload(string download, string error)
        {
            _errorCount++;
            // _errorCount is never reset, so the first three failures each restart the download
            // and the fourth ends it with a failure message.
            if (_errorCount < 4)
            {
                StopCoroutine(download);
                StartCoroutine(download);
            }
            else
            {
                Debug.Log("Error " + error);
                InfoDownload.Value = "Download failed: " + error;
                IsDone = true;
            }
        }

        private void SaveBytesAsFile(string fileName, byte[] arr)
        {
            // The file name is the last path segment of the URL.
            InstallFile = Path.Combine(Application.persistentDataPath, fileName);

            try
            {
                File.WriteAllBytes(InstallFile, arr);
                Application.OpenURL(InstallFile);                
                Debug.Log("SaveBytesAsFile success " + InstallFile);
            }
            catch (Exception ex)
            {
                Debug.Log("SaveBytesAsFile error " + ex);
            }

            // Set whether or not the write succeeded, so a failed write is not attempted again.
            IsDone = true;
        }
    }
}
