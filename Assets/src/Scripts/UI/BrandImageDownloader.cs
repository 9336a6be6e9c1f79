/*
 * Finds brand images whose local copy is missing or stale, downloads them one at a time and writes
 * them to the brand's save folder. Static reactive properties publish status for a progress UI.
 * Init builds the queue from any number of lists and starts a coroutine. Each coroutine run
 * fetches the image at _patchCur, and NextDownload then advances the index and starts a new run
 * until the queue is used up. Timeout and retry counters are instance fields reset between images.
 * IsDone becomes true when the queue is empty or every entry has been saved or skipped.
 */
namespace Assets.Scripts.UI
{
    using Common;
    using GameDataModels.Tourney;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using Util;

    public class BrandImageDownloader : NonMonoInstance<BrandImageDownloader>
    {
        public static ReactiveProperty<string> InfoDownload = new ReactiveProperty<string>();
        public static ReactiveProperty<string> CommentDownload = new ReactiveProperty<string>();
        public static ReactiveProperty<float> ProgressPercent = new ReactiveProperty<float>();
        public static ReactiveProperty<int> TotalDownload = new ReactiveProperty<int>();
        public static ReactiveProperty<int> CurrentDownload = new ReactiveProperty<int>();
        private const string StateCheck = "Check Brand Download Data...";
        private const string StateDownloading = "Brand File Downloading...";
        /// <summary>
        /// Seconds spent on the current image. A retry does not reset it, so all attempts for one
        /// image share the 15-second limit.
        /// </summary>
        private float _sendTime;
        private float _progressBar;
        /// <summary>
        /// Failed attempts for the current image; the fourth failure gives up on it.
        /// </summary>
        private int _errorCount;
        /// <summary>
        /// Index into _willDownloadBrandImages of the image being fetched.
        /// </summary>
        private int _patchCur;

        /// <summary>
        /// 다운로드할 이미지 리스트
        /// </summary>
        private readonly List<IBrandImage> _willDownloadBrandImages = new List<IBrandImage>();

        public static bool IsDone { get; private set; }

        /// <summary>
        /// 이미지 패스정보 셋팅 및 동기화
        /// </summary>
        public static void Init(params IEnumerable<IBrandImage>[] brandImageLists)
        {
            IsDone = false;

            Instance._willDownloadBrandImages.Clear();

            ProgressPercent.Value = 0;
            InfoDownload.Value = StateCheck;
            Instance._patchCur = 0;

            foreach (var brandImageList in brandImageLists)
            {
                Instance.CheckForUpdateBrandImages(brandImageList);
            }

            // TotalDownload is the divisor for ProgressPercent. When it is zero, completion is
            // reported at once and no coroutine is started.
            TotalDownload.Value = Instance._willDownloadBrandImages.Count;

            if (TotalDownload.Value == 0)
            {
                Instance.DownloadDone();
                return;
            }

            Instance.InitLoadProperty();
            MainThreadDispatcher.StartCoroutine(Instance.DownloadImages());
        }

        private IEnumerator DownloadImages()
        {
            var brandImage = _willDownloadBrandImages[_patchCur];
            var imageUrl = brandImage.Url;

            Util.Debug.LogFormat("download brand iamge : {0}", imageUrl);
            InfoDownload.Value = StateDownloading;
            CurrentDownload.Value = _patchCur + 1;
            CommentDownload.Value = brandImage.ImageName;

            using (var w = new WWW(imageUrl))
            {
                // Waits one frame per pass until the request finishes, reports an error, or the
                // accumulated time reaches 15 seconds.
                while (!w.isDone && string.IsNullOrEmpty(w.error) && _sendTime < 15)
                {
                    _sendTime += Time.deltaTime;
                    _progressBar = w.progress;

                    // Progress above 0.95 is shown as complete.
                    if (_progressBar > 0.95f)
                    {
                        _progressBar = 1;
                    }

                    // Overall progress counts finished images plus the current fraction. For
                    // example, the third of four images at 0.5 gives (2 + 0.5) / 4 = 0.625.
                    ProgressPercent.Value = (_patchCur + _progressBar) / TotalDownload.Value;
                    yield return 0;
                }

                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    SaveBytesAsFile(NonMonoInstance<ServiceProvider>.Instance.BrandName, brandImage.ImageName, w.bytes);
                    NextDownload();
                }
                else
                {
                    // Below the time limit, the loop ended because of an error, so the same index
                    // is tried again. The fourth failure logs and skips the image, giving at most
                    // four attempts.
                    if (_sendTime < 15)
                    {
                        _errorCount++;
                        if (_errorCount < 4)
                        {
                            MainThreadDispatcher.StopCoroutine(DownloadImages());
                            MainThreadDispatcher.StartCoroutine(DownloadImages());
                        }
                        else
                        {
                            UnityEngine.Debug.LogErrorFormat("Brand Image Download \"{0}\" {1}", imageUrl, w.error);
                            NextDownload();
                        }
                    }
                    else
                    {
                        // A timeout skips the image without retrying.
                        UnityEngine.Debug.LogErrorFormat("Brand Image Download \"{0}\" {1}", imageUrl, "Image Download Time Out");
                        NextDownload();
                    }
                }
            }
        }

        private void InitLoadProperty()
        {
            _sendTime = 0.0f;
            _errorCount = 0;
            _progressBar = 0;
        }

        private void NextDownload()
        {
            // Counters are reset before moving on, so the next image gets its own 15 seconds and
            // four attempts.
            InitLoadProperty();

            _patchCur++;
            if (_patchCur < TotalDownload.Value)
            {
                MainThreadDispatcher.StopCoroutine(DownloadImages());
                MainThreadDispatcher.StartCoroutine(DownloadImages());
            }
            else
            {
                DownloadDone();
            }
        }

        private void DownloadDone()
        {
            ProgressPercent.Value = 1;
            IsDone = true;
            UnityEngine.Debug.Log("Download End");
        }

        /// <summary>
        /// Creates the brand folder if needed. Write errors are logged and swallowed, so a failed
        /// save does not stop the queue.
        /// </summary>
        private static void SaveBytesAsFile(string brandType, string fileName, byte[] arr)
        {
            var path = ClientPathExtentions.GetSavePathBrandImage(brandType, fileName);

            try
            {
                var brandRootPath = ClientPathExtentions.GetSavePathBrandRoot(brandType);
                if (!Directory.Exists(brandRootPath))
                    Directory.CreateDirectory(brandRootPath);

                File.WriteAllBytes(path, arr);
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.Log("SaveBytesAsFile error " + ex);
            }
        }

        private void CheckForUpdateBrandImages(IEnumerable<IBrandImage> brandImageList)
        {
            // A null list adds nothing.
            if (brandImageList == null)
                return;

            foreach (var brandImage in brandImageList.Where(CheckForUpdateBrandImage))
            {
                _willDownloadBrandImages.Add(brandImage);
            }
        }

        /// <summary>
        /// Decides whether one image must be downloaded. Images without a URL or with an
        /// unsupported file type are never queued.
        /// </summary>
        private static bool CheckForUpdateBrandImage(IBrandImage brandImage)
        {
            if (string.IsNullOrEmpty(brandImage.Url))
                return false;

            if (!ClientPathExtentions.IsSupportBrandImageFileType(brandImage.ImageName))
                return false;

            // Only the exact BrandImage type, not subclasses, compares the version part of file
            // names. Every other type compares timestamps.
            if (brandImage.GetType().Equals(typeof(BrandImage)))
            {
                var dirInfo = new DirectoryInfo(ClientPathExtentions.GetSavePathBrandRoot(NonMonoInstance<ServiceProvider>.Instance.LoginBrandType.ToString()));

                bool isDifferFileBrandImage = false;

                // Example: for "logo_main_v2.png" the last part is "_v2.png", so files matching
                // "*logo_main*" are scanned. A local "logo_main_v1.png" has version "v1", which
                // differs from "v2", so it is deleted and the image is queued. Files with the same
                // version are kept.
                string findLastPath = string.Format("_{0}", brandImage.ImageName.Split('_').Last());
                string findFileNameReplacingLastPath = string.Format("*{0}*", brandImage.ImageName.Replace(findLastPath, string.Empty));
                // A missing folder yields no files to scan.
                foreach (FileInfo fileInfo in dirInfo.Exists ? dirInfo.GetFiles(findFileNameReplacingLastPath) : new FileInfo[0])
                {
                    var compare1 = brandImage.ImageName.Split('_').Last().Split('.').First();
                    var compare2 = fileInfo.Name.Split('_').Last().Split('.').First();

                    if (!compare1.Equals(compare2))
                    {
                        isDifferFileBrandImage = true;
                        File.Delete(fileInfo.ToString());
                    }
                }

                var savePath = ClientPathExtentions.GetSavePathBrandImage(NonMonoInstance<ServiceProvider>.Instance.LoginBrandType.ToString(), brandImage.ImageName);

                return !File.Exists(savePath) || isDifferFileBrandImage;
            }
            else
            {
                // Queued when no local file exists, or when the server's UpdatedAt is later than
                // the file's last write time in UTC.
                var savePath = ClientPathExtentions.GetSavePathBrandImage(NonMonoInstance<ServiceProvider>.Instance.LoginBrandType.ToString(), brandImage.ImageName);
                return !File.Exists(savePath) || brandImage.UpdatedAt > File.GetLastWriteTimeUtc(savePath);
            }

        }
    }
}
