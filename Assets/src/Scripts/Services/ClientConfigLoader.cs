/*
 * Downloads the client configuration JSON over HTTP and hands it to ClientConfigModel. Initialize
 * starts the request. On an HTTP error it waits one second and requests again, up to five retries
 * counted in a static field; once they run out it shows a modal error whose OK button quits the
 * application. The static CompositeDisposable holds the current request and any pending retry
 * timer. Each new attempt, completion, UnInitialize and OnDestroy dispose it.
 */
namespace Assets.Scripts.Services
{
    using Assets.Scripts.Common;
    using Assets.Scripts.ManageObject;
    using Assets.Scripts.Platform;
    using Assets.Scripts.PrefabsSource;
    using System;

    using UniRx;

    using UnityEngine;

    public class ClientConfigLoader : SimpleManageObject
    {
        /// <summary>
        /// Retries left, shared by all instances and reset to 5 after a successful load. When every
        /// attempt fails, the counts 5 down to 1 each allow one retry, so the sixth failure shows
        /// the alert.
        /// </summary>
        private static int _retryCount = 5;

        private static CompositeDisposable _disposable;

        public override void Initialize()
        {
            base.Initialize();

            RequestConfig();
        }

        public void RequestConfig()
        {
            Debug.Log("[ClientConfigLoader::RequestConfig] - Called !!");
            LoadClientOrigin(ServiceProvider.Instance.Environment,
                PlatformApiDefine.GetClientConfig(ServiceProvider.Instance.LoginBrandType,
                    ServiceProvider.Instance.ProjectVersion),
                (jsonString) =>
                {
                    Debug.Log("[ClientConfigLoader::LoadClientOrigin] - ObservableWWW.Get Complete !!");
                    ManageObjectFacade.ClientConfigModel.SetConfigString(jsonString);

                    _retryCount = 5;
                });
        }

        public void LoadClientOrigin(ServerEnvironmentType environment, string apiUri, Action<string> onComplete)
        {
            Debug.Log("[ClientConfigLoader::LoadClientOrigin] - Called !!");
            // Drops the previous attempt's request and pending timer before starting a new one.
            // The completion handler Dispose clears the holder again once the response has been
            // delivered.
            Dispose();
            _disposable = new CompositeDisposable();

            ObservableWWW.Get(apiUri, PlatformApiDefine.GetDefaultHeader(environment))
                .Subscribe(onComplete, (ex) =>
                {
                    Debug.Log("[ClientConfigLoader::LoadClientOrigin] - ObservableWWW.Get Exception !!");
                    // Only a WWWErrorException leads to a retry or the alert; any other error is
                    // only logged.
                    var wwwException = ex as WWWErrorException;
                    if (wwwException != null)
                    {
                        ApiException apiException = ApiException.CreateFromJson(wwwException.WWW.text);
                        Debug.Log(string.Format("[ClientConfigLoader::LoadClientOrigin] - Status : {0}",
                            wwwException.WWW.error));
                        
                        if (_retryCount > 0)
                        {
                            Observable.Timer(TimeSpan.FromMilliseconds(1000))
                                .Subscribe(_ =>
                                {
                                    Debug.Log(string.Format("[ClientConfigLoader::LoadClientOrigin] - Retry Get Provisionning Data !!"));
                                    Debug.Log(string.Format("[ClientConfigLoader::LoadClientOrigin] - Remaining Count : {0}", _retryCount));
                                    --_retryCount;
                                    RequestConfig();
                                })
                                .AddTo(_disposable);
                        }
                        else
                        {
                            // Only OK quits. Closing the alert with the close button reports
                            // Cancel, which leaves the app running with no further retry.
                            SystemAlert.SetMessage("Error", "MobileErrorFail", ButtonType.Ok, null,
                                (type, isTimeOut) =>
                                {
                                    if (type.Equals(ButtonType.Ok))
                                    {
                                        Application.Quit();
                                    }
                                }).SetDialog(DialogType.Modal, true);
                        }
                    }
                }, Dispose)
                .AddTo(_disposable);
        }

        private static void Dispose()
        {
            if (_disposable == null) return;

            _disposable.Dispose();
            _disposable = null;
        }


        public override void UnInitialize()
        {
            base.UnInitialize();
            // Clears the loaded config and cancels any request or retry still pending.
            ManageObjectFacade.ClientConfigModel.Clear();

            Dispose();
        }
        
        private void OnDestroy()
        {
            Dispose();
        }
    }
}
