/*
 * Drives a browser-based WeChat QR login and polls the platform until it reports an access token.
 * LoginOpenURL fetches a hash token pair and opens the WeChat connect page with the hash token as
 * state. It then subscribes to a coroutine that polls a platform endpoint keyed by the reverse
 * hash token. Each subscription of one login attempt lives in the static _disposable composite:
 * the token fetch, the poll, a ten-minute timeout and an account watcher. Disposing the composite
 * ends them together, and the poll loop also checks for a null composite to stop itself. Starting
 * a new login disposes any earlier attempt first.
 */
using System;
using System.Collections;
using Norsatix.Services.Protocol.Account;
using UnityEngine;
using UniRx;
using Assets.Scripts.Common;
using Assets.Scripts.Config;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;

namespace Assets.Scripts.Platform
{
    public class WeChatExtensions
    {
        private static readonly string _renviRenWeChatAppId = "YOUR_WECHAT_APP_ID";

        /// <summary>
        /// Holds the subscriptions of the current login attempt; null means no attempt is running,
        /// which CheckForToken treats as its stop signal.
        /// </summary>
        private static CompositeDisposable _disposable;

        public static IObservable<WeChatAccessTokenResponse> LoginOpenURL()
        {
            var submit = new Subject<WeChatAccessTokenResponse>();

            ClientConstant.ResetCheckInterval();
            // Dispose before creating the new composite so a second call cancels the first
            // attempt's poll and timer instead of letting both keep running.
            Dispose();
            _disposable = new CompositeDisposable();

            PlatformTokenExtension.GetAccountWeChatToken(60).Take(1)
                .Subscribe(token =>
                {
                    // 성공시 token -> login url
                    UnityEngine.Debug.Log("[WeChatExtensions::GetAccountWeChatToken]\nPlatformResponse tokens received");
                    // The hash token goes into the WeChat URL as state and the reverse hash token
                    // keys the poll, so both come from the same token response.
                    LoginAndGetToken(_renviRenWeChatAppId, NonMonoInstance<ServiceProvider>.Instance.PlatformRedirectUriForWeChatLogin, token.HashToken, token.ReverseHashToken).Take(1)
                        .Subscribe(accessTokenResponse =>
                        {
                            submit.OnNext(accessTokenResponse);
                            // Disposing right after OnNext sets _disposable to null, which makes
                            // the next poll pass exit and cancels the timeout and the account
                            // watcher.
                            Dispose();
                        }, exception =>
                        {
                            UnityEngine.Debug.Log("Error : " + exception);
                            submit.OnError(exception);
                            Dispose();
                        }, () => submit.OnCompleted()).AddTo(_disposable);
                }, ex => submit.OnError(ex)).AddTo(_disposable);

            // Ten minutes after the start, unless the composite was disposed first, the caller
            // gets an error whose message is "timeout".
            Observable.Timer(TimeSpan.FromMinutes(10)).Take(1).Subscribe(_ =>
            {
                submit.OnError(new Exception("timeout"));
                Dispose();
            }).AddTo(_disposable);

            // Once the hero account info turns non-null the attempt is torn down without emitting
            // anything on submit.
            ManageObjectFacade.HeroModel.HeroAccountInfo.ObserveEveryValueChanged(v => v.Value).Subscribe(accountInfo =>
            {
                if (accountInfo != null)
                    Dispose();
            }).AddTo(_disposable);

            return submit;
        }

        /// <summary>
        /// A second call finds null and does nothing, so the success, error, timeout and watcher
        /// paths can all call it.
        /// </summary>
        private static void Dispose()
        {
            if(_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private static IObservable<WeChatAccessTokenResponse> LoginAndGetToken(string appId, string redirectEndpoint, string hashToken, string reverseHashToken)
        {
            // Opens the WeChat connect page in the system browser, with redirect_uri set to the
            // environment's callback and state set to the hash token.
            Application.OpenURL(string.Format(
                "https://open.weixin.qq.com/connect/qrconnect?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_login&state={2}#wechat_redirect", 
                appId, redirectEndpoint, hashToken));

            // Each subscription runs CheckForToken as a coroutine; the cancellation token UniRx
            // passes in lets the loop stop at its next check after unsubscribe.
            return Observable.FromCoroutine<WeChatAccessTokenResponse>((observer, cancellationToken) => CheckForToken(reverseHashToken, observer, cancellationToken));
        }

        /// <summary>
        /// One poll pass: issue a GET, wait the check interval, then run the next pass as a nested
        /// coroutine. Polling therefore continues until the composite is disposed or the token is
        /// cancelled.
        /// </summary>
        private static IEnumerator CheckForToken(string reverseHashToken, IObserver<WeChatAccessTokenResponse> observer, CancellationToken cancellationToken)
        {
            var apiUri = PlatformApiDefine.GetWeChatAccessToken(reverseHashToken);
            ObservableWWW.Get(apiUri, PlatformApiDefine.GetDefaultHeader()).Subscribe(jsonString =>
            {
                // Responses that arrive after teardown are dropped.
                if (_disposable == null || cancellationToken.IsCancellationRequested)
                    return;

                if (!string.IsNullOrEmpty(jsonString))
                {
                    try
                    {
                        var accessToken = WeChatAccessTokenResponse.CreateFromJson(jsonString);
                        // A response lacking access_token, refresh_token or openid is treated as
                        // not ready and ignored, so the next pass polls again. Parse exceptions
                        // are swallowed the same way.
                        if (string.IsNullOrEmpty(accessToken.access_token) ||
                            string.IsNullOrEmpty(accessToken.refresh_token))
                            return;

                        if (string.IsNullOrEmpty(accessToken.openid))
                            return;

                        observer.OnNext(accessToken);
                        observer.OnCompleted();
                    }
                    catch (Exception)
                    { }
                }

            }, ex => {
                // Tries to log the server's message from the error body. If the exception is not a
                // WWWErrorException or the body is not that JSON, the failure is ignored and the
                // error is still forwarded, ending the attempt through LoginOpenURL's error
                // handler.
                try
                {
                    var responseException = (WWWErrorException) ex;
                    var responseContent = ApiException.CreateFromJson(responseException.WWW.text);
                    var message = responseContent.message;
                    UnityEngine.Debug.Log(message);
                }
                catch (Exception)
                { }
                observer.OnError(ex);
            }, () => {
                UnityEngine.Debug.Log("complete");
            }).AddTo(_disposable);
            
            if (_disposable == null || cancellationToken.IsCancellationRequested)
                yield break;

            yield return new WaitForSeconds(ClientConstant.GetCheckInterval(10));

            // Checked again after the wait, because a success, error or timeout may have disposed
            // the composite during it.
            if (_disposable == null || cancellationToken.IsCancellationRequested)
                yield break;

            yield return CheckForToken(reverseHashToken, observer, cancellationToken);
        }
    }
}
