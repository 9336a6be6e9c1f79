/*
 * Drives the startup patch screen. Once client config has loaded, it watches the version check
 * state and either sends the player to a new app (a store link, or a downloaded package to
 * install) or downloads asset bundles and then brand images, mirroring each downloader's text,
 * percent and file counts into the shared labels and slider. Complete starts the bundle coroutine,
 * which chains to the brand image coroutine, which ends the patch by hiding this screen, showing
 * StartObject and setting IsDone. The app paths stop and wait for the install button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common;
using Assets.Scripts.Config;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using ABFactory;
using UniRx;

namespace Assets.Scripts.UI
{
    public class PatchDownloader : MonoBehaviour
    {
        public GameObject DownloadBar;
        public ApkDownload ApkDownload;
        public ABFactoryDownload AssetBundleDownload;
        public TextExtension StateDownLoad;
        public TextExtension PercentDownload;
        public TextExtension CountDownload;
        public TextExtension FileNameDownload;
        public Button ButtonInstall;
        public Slider ProgressDownload;
        public GameObject StartObject;
        /// <summary>
        /// Becomes true only in EndPatch, after bundles and brand images are done.
        /// </summary>
        public BoolReactiveProperty IsDone=new BoolReactiveProperty();
        /// <summary>
        /// Rewritten on every version-state notification, and it decides what the install button
        /// opens.
        /// </summary>
        private PatchStyle _patchStyle;
        /// <summary>
        /// Holds the store link on the link path or the downloaded package path on the package
        /// path, and the install button does nothing while it is empty.
        /// </summary>
        private string _installLink;

        private enum PatchStyle
        {
            Unknown,
            OpenURL,
            DownloadApk
        }

        private void Start()
        {
            Debug.Log(string.Format("[PatchDownloader::Start] - Called !!"));

            // The install button, file count, progress slider and StartObject stay hidden until
            // one of the download paths shows them.
            ButtonInstall.gameObject.SetActive(false);
            CountDownload.gameObject.SetActive(false);
            ProgressDownload.gameObject.SetActive(false);
            if (StartObject != null)
            {
                StartObject.SetActive(false);
            }

            // Cleared so that watchers see true only after this run's EndPatch.
            IsDone.Value = false;

            //ボタンを押したら、ダウンロードしたapkを開く
            ButtonInstall
                .onClick
                .AsObservable()
                .Subscribe(_ =>
                {
                    // Reopens the recorded store link on the store-link path; otherwise opens the
                    // downloaded package only once ApkDownload reports done and an install link
                    // has been recorded.
                    if (_patchStyle == PatchStyle.OpenURL && !string.IsNullOrEmpty(_installLink))
                    {
                        Application.OpenURL(_installLink);
                    }
                    else if (ApkDownload.IsDone && !string.IsNullOrEmpty(_installLink))
                    {
                        Application.OpenURL(ApkDownload.InstallFile);
                    }
                }).AddTo(gameObject);

            // ObserveEveryValueChanged polls the value each frame and emits the current value
            // first, so an already-loaded config starts the version check at once.
            ClientConfigModel
                .ConfigLoadComplete
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(on =>
                {
                    Debug.Log(string.Format("[PatchDownloader::Start] - ConfigLoadComplete : {0}", ClientConfigModel.ConfigLoadComplete.Value));
                    if (on)
                    {
                        Debug.Log(string.Format("[PatchDownloader::Start] - Start BindVersionCheck !!"));

                        //バージョンチェック終わり次第、Apkダウンロード or Abダウンロード開始
                        BindVersionCheck();
                    }
                })
                .AddTo(gameObject);
        }

        private void OnDestroy()
        {
            StopCoroutine(StartDownloadBundle());
        }

        /// <summary>
        /// バージョンチェックをValueが変わるたびに行う
        /// </summary>
        public void BindVersionCheck()
        {
            Debug.Log(string.Format("[PatchDownloader::BindVersionCheck] - Called !!"));
            // Same polling here: the handler runs for the initial state and again whenever a new
            // state is written, including by this handler itself.
            ManageObjectFacade.ClientConfigModel.VersionCheckState.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(state =>
                {
                    bool isAutoPatch = ManageObjectFacade.ClientConfigModel.EnableAutoPatch;
                    // The link path is the default on each notification, and only the Download
                    // case can switch it to the package path.
                    _patchStyle = PatchStyle.OpenURL;
                    switch (state)
                    {
                        case VersionCheckStates.Download:
                            string versionCheckUrl = string.Empty;
                            // With auto patch on and an archive URL containing .apk, the package
                            // path is taken; with auto patch on and the archive URL empty or
                            // lacking .apk, the download URL and link path are used, exactly as
                            // with auto patch off.
                            if (isAutoPatch)
                            {
                                versionCheckUrl = ManageObjectFacade.ClientConfigModel.AppArchiveUrl;
                                _patchStyle = PatchStyle.DownloadApk;
                                if (string.IsNullOrEmpty(versionCheckUrl) || !versionCheckUrl.Contains(".apk"))
                                {
                                    versionCheckUrl = ManageObjectFacade.ClientConfigModel.AppDownloadUrl;
                                    _patchStyle = PatchStyle.OpenURL;
                                }
                            }
                            else
                            {
                                versionCheckUrl = ManageObjectFacade.ClientConfigModel.AppDownloadUrl;
                                _patchStyle = PatchStyle.OpenURL;
                            }

                            // If the chosen URL is empty, the upgrade is skipped by marking the
                            // state Complete.
                            if (!string.IsNullOrEmpty(versionCheckUrl))
                            {
                                switch (_patchStyle)
                                {
                                    case PatchStyle.OpenURL:
                                        // Opens the link right away and keeps it so the install
                                        // button can reopen it; returning leaves the state at
                                        // Download, so the bundle download never starts on this
                                        // path.
                                        Application.OpenURL(versionCheckUrl);
                                        _installLink = versionCheckUrl;
                                        DownloadBar.SetActive(false);
                                        ButtonInstall.gameObject.SetActive(true);
                                        //停止という形態をとる
                                        return;
                                    case PatchStyle.DownloadApk:
                                        // The package path also returns with the state left at
                                        // Download, so the install button becomes the only way
                                        // forward.
                                        DownloadApk(versionCheckUrl);
                                        return;
                                }
                            }

                            // Writing Complete here, or for SkipUpgrade below, is picked up on a
                            // later poll by this same subscription, which then runs the Complete
                            // case.
                            ManageObjectFacade.ClientConfigModel.VersionCheckState.Value = VersionCheckStates.Complete;
                            break;
                        case VersionCheckStates.SkipUpgrade:
                            ManageObjectFacade.ClientConfigModel.VersionCheckState.Value = VersionCheckStates.Complete;
                            break;
                        case VersionCheckStates.Complete:
                            // Complete is the only state that starts the bundle download.
                            DownloadBundle();
                            break;
                    }
                })
                .AddTo(gameObject);
        }

        private void DownloadApk(string filePath)
        {
            // Only the progress slider is shown here, and the file count label stays hidden for
            // the package download.
            ProgressDownload.gameObject.SetActive(true);

            ApkDownload.InfoDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(info => { StateDownLoad.text = info; })
                .AddTo(gameObject);

            ApkDownload.ProgressPercent
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(percent =>
                {
                    // Percent is a fraction, and the int cast truncates, so 0.456 shows as 45%.
                    PercentDownload.text = string.Format("{0}%", (int)(percent * 100f));
                    ProgressDownload.value = percent;
                })
                .AddTo(gameObject);

            FileNameDownload.text = "Download APK";

            StartCoroutine(StartDownloadApk(filePath));
        }

        private void DownloadBundle( )
        {
            // Both the slider and the file count label are shown for bundles.
            ProgressDownload.gameObject.SetActive(true);
            CountDownload.gameObject.SetActive(true);

            AssetBundleDownload.InfoDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(info => { StateDownLoad.text = info; })
                .AddTo(gameObject);

            AssetBundleDownload.ProgressPercent
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(percent =>
                {
                    PercentDownload.text = string.Format("{0}%", (int)(percent * 100f));
                    ProgressDownload.value = percent;
                })
                .AddTo(gameObject);

            // Each of the two count subscriptions reads the other property's current value, so a
            // change to either the total or the current count redraws the whole label, for example
            // 3/12.
            AssetBundleDownload.TotalDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(total =>
                {
                    UpdateCount(AssetBundleDownload.CurrentDownload.Value, total);
                })
                .AddTo(gameObject);

            AssetBundleDownload.CurrentDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(current =>
                {
                    UpdateCount(current, AssetBundleDownload.TotalDownload.Value);
                })
                .AddTo(gameObject);

            AssetBundleDownload.CommentDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(comment => { FileNameDownload.text = comment; })
                .AddTo(gameObject);

            // Coroutines cannot start on an inactive object, so the download begins only while
            // this object is active in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(StartDownloadBundle());
            }
        }

        /// <summary>
        /// 進捗率表示
        /// </summary>
        /// <param name="current">ダウンロード済みファイル数</param>
        /// <param name="max">ダウンロード必要ファイル数</param>
        private void UpdateCount(int current, int max)
        {
            CountDownload.text = string.Format("{0}/{1}", current, max);
        }

        private IEnumerator StartDownloadBundle()
        {
            #region Initialize AB factory
            // AssetBundleのダウンロードを行い次第、オブジェクトのロードを開始する
            if (!AssetBundleDownload.IsDone)
            {
                // Desktop players download the Android bundle set, and every other platform uses
                // its own name in the path.
                RuntimePlatform dlPlatform = Application.platform;
                if (Application.platform.Equals(RuntimePlatform.OSXPlayer) || Application.platform.Equals(RuntimePlatform.WindowsPlayer))
                {
                    dlPlatform = RuntimePlatform.Android;
                }

                // このPathはClientConstant.cs内で定義づけされている
                string bundlePath = ClientConstant.AssetBundleDataPath;

                // ABファクトの設定を作る
                ABFactorySupport.ClearBundleNames();
                // The first pass loads the common bundles from a path such as bundlePath/common
                // prefix/Android/; the second pass runs after the first reports done and loads the
                // selected country's bundles the same way.
                AssetBundleDownload.Init(
                    string.Format(
                        "{0}/{1}/{2}/", bundlePath, ABFactorySupport.CommonPrefix,
                        dlPlatform));
                // ローダークラスの生成を待つ必要がある
                do
                {
                    // The do-while yields at least one frame before it checks IsDone.
                    yield return null;
                } while (!AssetBundleDownload.IsDone);

                AssetBundleDownload.Init(
                    string.Format(
                        "{0}/{1}/{2}/", bundlePath, ABFactorySupport.SelectCountryCode,
                        dlPlatform));

                do
                {
                    yield return null;
                } while (!AssetBundleDownload.IsDone);
                #endregion
            }

            // Both bundle passes are skipped if the downloader already reports done, but brand
            // images still follow.
            StartCoroutine(StartDownloadBrand());
        }

        private IEnumerator StartDownloadApk(string filePath)
        {
            // Only Android downloads the package; other platforms log an error and still go on to
            // record the install link and show the button.
            if (Application.platform.Equals(RuntimePlatform.Android))
            {
                // A download that has already finished is not repeated.
                if (!ApkDownload.IsDone)
                {
                    ApkDownload.Init(filePath);
                    do
                    {
                        yield return null;
                    } while (!ApkDownload.IsDone);
                }
            }
            else
            {
                Debug.LogError("Android Only");
            }

            // Recording the link here is what lets the install button's handler pass its non-empty
            // check.
            _installLink = ApkDownload.InstallFile;

            FileNameDownload.text = StringTableHelper.FromStringTable("RUN_DOWNGRADE");

            ButtonInstall.gameObject.SetActive(true);
        }

        private IEnumerator StartDownloadBrand()
        {
            // Shows the download bar and rebinds the shared labels and slider to the brand image
            // downloader.
            DownloadBar.SetActive(true);

            BrandImageDownloader.InfoDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(info => { StateDownLoad.text = info; })
                .AddTo(this.gameObject);

            BrandImageDownloader.ProgressPercent
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(percent =>
                {
                    PercentDownload.text = string.Format("{0}%", (int)(percent * 100f));
                    ProgressDownload.value = percent;
                })
                .AddTo(this.gameObject);

            BrandImageDownloader.TotalDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(total =>
                {
                    UpdateCount(BrandImageDownloader.CurrentDownload.Value, total);
                })
                .AddTo(this.gameObject);

            BrandImageDownloader.CurrentDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(current =>
                {
                    UpdateCount(current, BrandImageDownloader.TotalDownload.Value);
                })
                .AddTo(this.gameObject);

            BrandImageDownloader.CommentDownload
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(comment => { FileNameDownload.text = comment; })
                .AddTo(this.gameObject);

            // Skins, avatars and item icons are passed as one batch, and the loop waits until the
            // downloader reports done before ending the patch.
            BrandImageDownloader.Init(
                new IEnumerable<IBrandImage>[]
                {
                    ManageObjectFacade.ClientConfigModel.Skins, ManageObjectFacade.ClientConfigModel.Avatars,
                    ManageObjectFacade.ClientConfigModel.ItemIcons
                });
            do
            {
                yield return null;
            } while (!BrandImageDownloader.IsDone);

            this.EndPatch();
        }

        private void EndPatch()
        {
            // Deactivating this object also stops any coroutines still running on it, and IsDone
            // is set last, after StartObject is shown.
            gameObject.SetActive(false);
            DownloadBar.SetActive(false);
            if (StartObject != null)
            {
                StartObject.SetActive(true);
            }

            IsDone.Value = true;
        }
    }
}
