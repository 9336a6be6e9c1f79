/*
 * Downloads asset bundle patches from a server and keeps local copies up to date. After Init,
 * DownloadPatch fetches a JSON patch list for the current bundle version, stepping back to earlier
 * versions while the request errors. CheckPatch then compares each entry's Revision with a locally
 * saved revision text file to pick the bundles to fetch. DownloadPlatform fetches a platformData
 * file, then Downloads and NextDownload fetch the chosen bundles one at a time, indexed by
 * _patchCur. Progress, counts and messages go out through the ReactiveProperty fields, and
 * DownLoadState and IsDone report the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UniRx;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.Util;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace ABFactory
{
    public class ABFactoryDownload : MonoBehaviour
    {
        /// <summary>
        /// Upper bound on patch list attempts across version fallbacks; DownloadPatch also jumps
        /// the count to this value when PrevVersion stops changing the version.
        /// </summary>
        private const int PrevVersionRetryCount = 100;
        private const string ExtZip = ".zip";
        private const string FilePatchlist = "PatchList.txt";

        public enum ABDownloadState
        {
            UnKnown,
            Progress,
            Success,
            Failed,
        }

        public ABDownloadState DownLoadState { get; private set; }

        /// <summary>
        /// True only in a terminal state; UnKnown and Progress both read as not done.
        /// </summary>
        public bool IsDone { get { return DownLoadState.Equals(ABDownloadState.Success) || DownLoadState.Equals(ABDownloadState.Failed); } }

        private float _sendTime;
        private float _progressBar;

        private string _rootPath = string.Empty;
        /// <summary>
        /// Counts patch list attempts; once it is above zero, each new attempt first steps _version
        /// back with PrevVersion(1).
        /// </summary>
        private int _tryPatchCount;

        public ReactiveProperty<string> InfoDownload = new ReactiveProperty<string>();
        public ReactiveProperty<string> CommentDownload = new ReactiveProperty<string>();
        public ReactiveProperty<float> ProgressPercent = new ReactiveProperty<float>();
        public ReactiveProperty<int> TotalDownload = new ReactiveProperty<int>();
        public ReactiveProperty<int> CurrentDownload = new ReactiveProperty<int>();
        private string _version;

        /// <summary>
        /// One counter shared by every retry path in RetryDownload; only NextDownload resets it, so
        /// each bundle gets its own retry budget.
        /// </summary>
        private int _errorCount;

        private List<ABFactoryData> _abPatch;
        private int _patchMax;
        /// <summary>
        /// Index into _abPatch of the bundle being fetched; SaveBytesAsFile also reads it to decide
        /// on unzipping.
        /// </summary>
        private int _patchCur=0;
        
        public void Init(string downloadPath = "")
        {
            DownLoadState = ABDownloadState.UnKnown;
            // The off-then-on toggle leaves the GameObject active, which StartCoroutine needs in
            // Unity.
            gameObject.SetActive(false);
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            ProgressPercent.Value = 0f;
            InfoDownload.Value = "Check Download Data...";
            _rootPath = downloadPath;
            try
            {
                if (!Directory.Exists(ABFactorySupport.GetSavePath(string.Empty)))
                {
                    Directory.CreateDirectory(ABFactorySupport.GetSavePath(string.Empty));
                }
            }
            catch (Exception e)
            {
                Debug.Log("[test] Create Fail :" + e);
            }
            _tryPatchCount = 0;
            // Starts from the built-in bundle version; DownloadPatch may step it back on errors.
            _version = CurrentBundleVersion.version;
            StartCoroutine(DownloadPatch());
        }
        private IEnumerator DownloadPatch()
        {
            _sendTime = 0;
            _progressBar = 0f;
            // The first attempt uses the version as is; after one failure _tryPatchCount is 1, so
            // the second request asks for PrevVersion(1) of it. If PrevVersion returns the same
            // string, setting the count to the limit makes this the last fallback attempt.
            if (_tryPatchCount > 0)
            {
                var prevVersion = _version;
                _version = _version.PrevVersion(1);
                if (prevVersion.Equals(_version))
                {
                    _tryPatchCount = PrevVersionRetryCount;
                }
            }
            // No separator is inserted after _rootPath, so the URL is rootPath +
            // "PatchData/<version>/PatchList.txt".
            var url = $"{_rootPath}{"PatchData"}/{_version}/{FilePatchlist}";
            Debug.Log("[test] DownloadPatch : " + url);

            _tryPatchCount++;

            using (var w = new WWW(url))
            {
                // Polls once per frame until done or errored; state becomes Progress only here,
                // and this method never publishes _progressBar to ProgressPercent.
                while (!w.isDone && string.IsNullOrEmpty(w.error))
                {
                    DownLoadState = ABDownloadState.Progress;
                    _sendTime += Time.deltaTime;
                    _progressBar = w.progress;
                    if (_progressBar > 0.95f)
                    {
                        _progressBar = 1f;
                    }
                    yield return 0;
                }
                yield return new WaitForFixedUpdate();

                var fileData = w.text;

                // On error the coroutine nests a fresh call with yield return, each one requesting
                // an older version, until the attempt count reaches the limit.
                if (!string.IsNullOrEmpty(w.error))
                {
                    if (_tryPatchCount < PrevVersionRetryCount)
                    {
                        yield return DownloadPatch();
                    }
                    else
                    {
                        // Seeding the error count with an attempt count of at least 100 means
                        // RetryDownload sets Failed right away instead of restarting.
                        _errorCount = _tryPatchCount;
                        RetryDownload(DownloadPatch(), w.error);
                    }
                }
                else if (!string.IsNullOrEmpty(fileData))
                {
                    try
                    {
                        // Expects a JSON array of ABFactoryData; a parse exception, or one thrown
                        // inside CheckPatch, sets Failed, while a null list or an empty body is
                        // only logged and leaves the state unchanged.
                        var serverList = JsonConvert.DeserializeObject<List<ABFactoryData>>(fileData);
                        if (serverList != null)
                        {
                            // Every server bundle name is registered, including bundles that need
                            // no download.
                            ABFactorySupport.AddBundleNames(serverList.Select(ab => ab.AssetBundle));
                            CheckPatch(serverList);
                        }
                        else
                        {
                            Debug.Log("[test] serverList null");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[test] Exception " + e);
                        DownLoadState = ABDownloadState.Failed;
                    }
                   
                }
                else
                {
                    Debug.Log("file_data " + fileData);
                }
            }
        }
        /// <summary>
        /// Queues server entries whose local revision file is missing or differs: server Revision 5
        /// against a local "4" is queued, against "5" it is skipped. A non-numeric local file makes
        /// int.Parse throw, which reaches DownloadPatch's catch.
        /// </summary>
        public void CheckPatch(List<ABFactoryData> server)
        {
            if(_abPatch== null)
            {
                _abPatch = new List<ABFactoryData>();
            }
            _abPatch.Clear();

            var serverCount = server.Count; //서버 쪽 파일 개수  
            for (var i = 0; i < serverCount; i++)
            {
                var filePath = $"{ABFactorySupport.GetSavePath(server[i].AssetBundle)}.txt"; //로컬파일 가져온다 
                if (File.Exists(filePath))
                {
                    var txt = File.ReadAllText(filePath);
                    var fileVersion = int.Parse(txt);
                    if (fileVersion != server[i].Revision)
                    {
                        _abPatch.Add(server[i]);
                    }
                }
                else
                {
                    _abPatch.Add(server[i]);
                }
            }
            // With nothing to fetch the flow ends in Success at once, and platformData is not
            // downloaded.
            if (_abPatch.Count > 0)
            {
                _patchCur = 0;
                // _patchMax fixes how many bundles this run fetches; TotalDownload exposes it to
                // observers.
                _patchMax = _abPatch.Count;

                TotalDownload.Value = _patchMax;
                StartCoroutine(DownloadPlatform());
            }
            else
            {
                DownLoadState = ABDownloadState.Success;
                gameObject.SetActive(false);
            }    
        }      

        /// <summary>
        /// Fetches platformData from the same version folder before any bundle; it is saved with
        /// the first queued entry's revision, because _patchCur is still 0, and it is never
        /// unzipped.
        /// </summary>
        private IEnumerator DownloadPlatform()
        {
            var url = $"{_rootPath}{"PatchData"}/{_version}/{"platformData"}";
            using (var w = new WWW(url))
            {
                while (!w.isDone && string.IsNullOrEmpty(w.error))
                {
                    yield return 0;
                }

                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    SaveBytesAsFile("platformData", w.bytes, _abPatch[_patchCur].Revision);
                    // SaveBytesAsFile reports failure only through DownLoadState, so the state is
                    // checked before moving on.
                    if (DownLoadState != ABDownloadState.Failed)
                        StartCoroutine(Downloads());
                }
                else
                {
                    Debug.Log($"Error ? {w.isDone} / {w.error}");
                    RetryDownload(DownloadPlatform(), w.error);
                }
            }
        }

        private IEnumerator Downloads()
        {
            InfoDownload.Value = "Data Downloading...";
            _sendTime = 0;
            var patchFileName = _abPatch[_patchCur].AssetBundle;
            // The bundle URL uses the entry's own Version under "out", with .zip appended when
            // IsZip is true.
            var url = $"{_rootPath}{"out"}/{_abPatch[_patchCur].Version}/{patchFileName}{(_abPatch[_patchCur].IsZip == true ? ExtZip : string.Empty)}";

            CurrentDownload.Value = _patchCur + 1;
            CommentDownload.Value = patchFileName;

            using (var w = new WWW(url))
            {
                // Gives up after 1800 seconds of summed frame time, which leaves isDone false and
                // goes to the retry path. Overall progress example: bundle 2 of 4 (_patchCur 1) at
                // 0.5 gives (1 + 0.5) / 4 = 0.375.
                while (!w.isDone && string.IsNullOrEmpty(w.error) && _sendTime < 1800)
                {
                    _sendTime += Time.deltaTime;
                    _progressBar = w.progress;
                    if (_progressBar > 0.95f)
                    {
                        _progressBar = 1f;
                    }

                    ProgressUpdate((_patchCur + _progressBar) / _patchMax);
                    yield return 0;
                }

                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    SaveBytesAsFile(patchFileName, w.bytes, _abPatch[_patchCur].Revision, true);
                    if (DownLoadState != ABDownloadState.Failed)
                        NextDownload();
                }
                else
                {
                    Debug.Log($"{url}Error ? {w.isDone} / {w.error}");

                    RetryDownload(Downloads(), w.error);
                }
            }
        }

        /// <summary>
        /// Restarts while the incremented count is 1 to 3; starting from 0, the fourth error sets
        /// Failed and logs the last error.
        /// </summary>
        private void RetryDownload(IEnumerator download, string error)
        {
            _errorCount++;
            if (_errorCount < 4)
            {
                StopCoroutine(download);
                StartCoroutine(download);
            }
            else
            {
                DownLoadState = ABDownloadState.Failed;
                Debug.Log($"Error {error}DownLoadState : {DownLoadState}");
            }
        }

        /// <summary>
        /// Advances to the next queued bundle; after the last one it pushes progress to 1, sets
        /// Success and deactivates the GameObject.
        /// </summary>
        private void NextDownload()
        {
            _errorCount = 0;
            _progressBar = 0f;
            this._patchCur++;         
            if (_patchCur < _patchMax)
            {
                StopCoroutine(Downloads());
                StartCoroutine(Downloads());
            }
            else
            {
                ProgressUpdate(1f);
                DownLoadState = ABDownloadState.Success;
                gameObject.SetActive(false);
                Debug.Log("다운로드 완료");
            }
        }

        private void ProgressUpdate(float progress)
        {
            ProgressPercent.Value = progress;
        }

        /// <summary>
        /// Writes the data first and the revision text second, so the .txt that CheckPatch reads
        /// next run exists only after a successful data write. Exceptions are logged and turned
        /// into Failed rather than thrown.
        /// </summary>
        private void SaveBytesAsFile(string fileName, byte[] arr, int ver, bool isUnzip = false)
        {
            var abPath = ABFactorySupport.GetSavePath(fileName);
            try
            {
                if (_abPatch[_patchCur].IsZip == true && isUnzip)
                {
                    UnZipAndSaveFile(abPath, arr);
                }
                else
                {
                    File.WriteAllBytes(abPath, arr);
                }
                File.WriteAllText($"{ABFactorySupport.GetSavePath(fileName)}.txt", ver.ToString());
            }
            catch (Exception e)
            {
                Debug.Log("SaveBytesAsFile error " + e);
                DownLoadState = ABDownloadState.Failed;
            }
        }

        /// <summary>
        /// Entries whose name has no file part, such as directories, are skipped; every other entry
        /// is copied to abPath with File.Create, each one overwriting the previous, so the last
        /// entry remains. Errors are rethrown for SaveBytesAsFile to handle.
        /// </summary>
        private static void UnZipAndSaveFile(string abPath, byte[] bytes)
        {
            try
            {
                using (MemoryStream ReadMemoryStream = new MemoryStream(bytes))
                {
                    ZipInputStream zipStream = new ZipInputStream(ReadMemoryStream);
                    ZipEntry entry;
                    while ((entry = zipStream.GetNextEntry()) != null)
                    {
                        if (Path.GetFileName(entry.Name) == String.Empty)
                            continue;

                        // Copy buffer that StreamUtils.Copy reuses for each chunk.
                        Byte[] data = new Byte[4096];

                        using (FileStream writer = File.Create(abPath))
                        {
                            StreamUtils.Copy(zipStream, writer, data);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("Unzip Error : " + e);
                throw;
            }
        }
    }
}
