/*
 * Runs the splash scene: it prepares global objects, string tables and the client config, fades in
 * the logo, then waits for three separate signals before leaving. A 2.5 second timer, the client
 * config finishing loading and the patch downloader reporting done each set their own flag and
 * call CheckLoginScene, which proceeds only once all three are set. It then loads the login scene
 * straight away, or, when regulation is enabled in the live service and the panel has not yet been
 * shown this run, first shows the game-rating panel for one more timer period.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;

using UniRx;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI
{
    public class SplashAndLoading : MonoBehaviour
    {
        public CanvasGroup GameRatingGroup;
        public CanvasGroup LogoAndLoadingGroup;

        public Assets.Scripts.Util.TextExtension VersionText;

        readonly TimeSpan _splashShowTime = TimeSpan.FromSeconds(2.5);

        bool _waitLoading;
        bool _localDataLoading;
        bool _patchLoading;

        /// <summary>
        /// Static, so it survives scene reloads and the rating panel appears at most once per
        /// application run.
        /// </summary>
        static bool _firstLoaded = true;

        [SerializeField]
        PatchDownloader _patchDownloader;

        private void Awake()
        {
            ManageObjectFacade.DeactiveObjects();
            ChangeResolution.Init();
        }

        void Start()
        {
            AddReporter();
            InitSplashAndGame();
            VersionCheckSubscribe();
            SetVersionText();
            ShowLogoAndNextScene();
        }

        void AddReporter(bool forceAdd = false)
        {
            var reporter = FindObjectOfType<Reporter>();
            if (reporter != null)
            {
                // The Reporter stays enabled outside the live service, or whenever forceAdd is
                // passed.
                reporter.enabled = forceAdd || !ServiceProvider.Instance.IsLive;
            }
        }

        void InitSplashAndGame()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            ManageObjectFacade.ActiveGlobalObjects();

            ManageObjectFacade.InitClientConfigLoader();
            ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;

            GameRatingGroup.alpha = 0;
            LogoAndLoadingGroup.alpha = 0;

            // The timer and config gates stay closed until their signals arrive.
            _waitLoading = false;
            _localDataLoading = false;

            StringTable.Init("Data/string_table");
            BadWordTable.Init("Data/BadWords");
        }

        void VersionCheckSubscribe()
        {
            // Mirrors the downloader's IsDone into _patchLoading on each change, so a later false
            // would close that gate again; AddTo ends each subscription when this object is
            // destroyed.
            _patchDownloader.IsDone.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(on =>
                {
                    _patchLoading = on;
                    CheckLoginScene();
                }).AddTo(gameObject);

            // Keeps the splash up for at least _splashShowTime even if loading finishes sooner.
            Observable.Timer(_splashShowTime)
                .Subscribe(_ =>
                {
                    _waitLoading = true;
                    CheckLoginScene();
                }).AddTo(gameObject);

            // Only a true completion opens the config gate; false values are ignored.
            ClientConfigModel.ConfigLoadComplete.Subscribe(on =>
                                           {
                                               if (on)
                                               {
                                                   _localDataLoading = true;
                                                   CheckLoginScene();
                                               }
                                           }).AddTo(gameObject);
        }

        void SetVersionText()
        {
            if (VersionText == null)
            {
                return;
            }

            VersionText.text = ManageObjectFacade.ClientConfigModel.GetVersionText(2);
        }

        void CheckLoginScene()
        {
            // Whichever of the three signals arrives last triggers the transition.
            if (_waitLoading && _localDataLoading && _patchLoading)
            {
                if (ManageObjectFacade.ClientConfigModel.EnableRegulation && ServiceProvider.Instance.IsLive)
                {
                    ShowGameRating();
                }
                else
                {
                    MoveLoginScene();
                }
            }
        }

        private void MoveLoginScene()
        {
            SceneManager.LoadScene(SceneNames.SceneLogin.ToString());
        }

        private void ShowGameRating()
        {
            // Fades the rating panel in over 0.4 s and leaves after another splash period; later
            // visits to this scene skip it.
            if (_firstLoaded)
            {
                GameRatingGroup.gameObject.SetActive(true);
                LogoAndLoadingGroup.gameObject.SetActive(false);

                _firstLoaded = false;

                TweenUtil.ValueTo(gameObject, 0, 1, 0.4f, o => { GameRatingGroup.alpha = (float)o; }, iTween.EaseType.easeOutQuad);

                Observable.Timer(_splashShowTime)
                    .Subscribe(_ =>
                    {
                        MoveLoginScene();
                    })
                    .AddTo(gameObject);
            }
            else
            {
                MoveLoginScene();
            }
        }

        private void ShowLogoAndNextScene()
        {
            GameRatingGroup.gameObject.SetActive(false);
            LogoAndLoadingGroup.gameObject.SetActive(true);

            TweenUtil.ValueTo(gameObject, 0, 1, 0.3f, o =>
            {
                LogoAndLoadingGroup.alpha = (float)o;
            }, iTween.EaseType.easeOutQuad);
        }
    }
}
