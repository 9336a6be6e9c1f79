/*
 * Selects the Facebook app settings and runs a browser-based Facebook login that polls a platform
 * API for the resulting access token. LoginOpenURL gets a hash token pair, opens the OAuth dialog
 * with one hash, then keeps querying the token endpoint with the reverse hash until a non-empty
 * token arrives. All subscriptions share the static _disposable. On success, error, a ten-minute
 * timeout or the arrival of hero account info it is disposed and set to null, and CheckForToken
 * stops once it sees null. A new call disposes the previous login's subscriptions, so only one
 * login runs at a time.
 */
using Assets.Scripts.Common;
using Assets.Scripts.Config;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Facebook.Unity.Settings;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using System;
using System.Collections;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Platform
{
    public static class FacebookExtensions
    {
        private static CompositeDisposable _disposable;

        public static void InitFacebookSettings(LoginBrandType loginBrandType, ServerEnvironmentType environment)
        {
            // The label is "{brand}_{environment}" in lower case; if no app label matches it,
            // index 0 is selected.
            var labelName = string.Format("{0}_{1}", loginBrandType, environment).ToLower();
            var index = FacebookSettings.AppLabels.FindIndex(s => s.Equals(labelName));
            FacebookSettings.SelectedAppIndex = index < 0 ? 0 : index;
            // The iOS suffix removes underscores from the brand name and appends the environment
            // with no separator, all lower case.
            FacebookSettings.IosURLSuffix = string.Format("{0}{1}", loginBrandType.ToString().Replace("_", string.Empty), environment).ToLower();
        }

        public static IObservable<FacebookAccessTokenResponse> LoginOpenURL()
        {
            var submit = new Subject<FacebookAccessTokenResponse>();

            ClientConstant.ResetCheckInterval();

            // Disposing first cancels any earlier login's polling, timer and watcher before the
            // shared container is replaced.
            Dispose();

            _disposable = new CompositeDisposable();

            // A failure to get the account token goes straight to the caller through
            // submit.OnError.
            PlatformTokenExtension.GetAccountToken(60).Take(1).Subscribe(
                unpackage =>
                {
                    LoginAndGetToken(FacebookSettings.AppId,
                        NonMonoInstance<ServiceProvider>.Instance.PlatformFbLoginForRedirectUri,
                        unpackage.HashToken, unpackage.ReverseHashToken).Take(1).Subscribe(
                        accessTokenResponse =>
                        {
                            submit.OnNext(accessTokenResponse);
                            // Disposing after success stops the timeout timer and the account
                            // watcher, so no later error reaches submit.
                            Dispose();
                        },
                        exception =>
                        {
                            Debug.Log("Error : " + exception);
                            submit.OnError(exception);
                            Dispose();
                        },
                        () => { submit.OnCompleted(); }).AddTo(_disposable);
                },
                submit.OnError).AddTo(_disposable);

            // Fails the login after ten minutes unless something else has already disposed the
            // subscriptions.
            Observable.Timer(TimeSpan.FromMinutes(10)).Take(1).Subscribe(
                _ =>
                {
                    submit.OnError(new System.Exception("timeout"));
                    Dispose();
                }).AddTo(_disposable);

            // note : Android Pause가 되면 핸들을 취소시키므로 로그인키 받으면 Dispose시키는 로직을 작성함
            ManageObjectFacade.HeroModel.HeroAccountInfo.ObserveEveryValueChanged(v => v.Value).Subscribe(
                accountInfo =>
                {
                    // Once account info is non-null, all pending polling, timer and watcher
                    // subscriptions are cancelled.
                    if (accountInfo != null)
                    {
                        Dispose();
                    }
                }).AddTo(_disposable);

            return submit;
        }

        /// <summary>
        /// Can be called repeatedly; setting the field to null is what CheckForToken tests to stop
        /// polling.
        /// </summary>
        private static void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
            }
            _disposable = null;
        }

        private static IObservable<FacebookAccessTokenResponse> LoginAndGetToken(string appId, string redirectEndpoint, string hashToken, string reverseHashToken)
        {
            // The hash token is sent as the OAuth state value, while the polling below uses the
            // reverse hash to look up the token.
            Application.OpenURL(string.Format("https://www.facebook.com/v2.8/dialog/oauth?client_id={0}&redirect_uri={1}&state={2}", appId, redirectEndpoint, hashToken));

            // FromCoroutine passes a cancellation token that is set when the subscription is
            // disposed, and CheckForToken checks it at each step.
            return Observable.FromCoroutine<FacebookAccessTokenResponse>(
                (observer, cancellationToken) => CheckForToken(reverseHashToken, observer, cancellationToken));
        }

        private static IEnumerator CheckForToken(string reverseHashToken, IObserver<FacebookAccessTokenResponse> observer, CancellationToken cancellationToken)
        {
            var apiUri = PlatformApiDefine.GetFbAccessToken(reverseHashToken);

            // Each pass sends one GET and does not wait for its reply; the request is added to
            // _disposable, so disposing cancels it.
            ObservableWWW.Get(apiUri, PlatformApiDefine.GetDefaultHeader()).Subscribe(jsonString =>
            {
                // Replies that arrive after dispose or cancellation are ignored.
                if ((_disposable == null)
                    || cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(jsonString))
                {
                    try
                    {
                        var accessToken = FacebookAccessTokenResponse.CreateFromJson(jsonString);
                        // Empty bodies, unparsable JSON and responses without an inner token are
                        // ignored, which leaves the next pass to retry.
                        if ((accessToken.accessToken != null)
                            && (!string.IsNullOrEmpty(accessToken.accessToken.accessToken)))
                        {
                            observer.OnNext(accessToken);
                            observer.OnCompleted();
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }, ex =>
            {
                try
                {
                    // Tries to log the server's error message from the response body and swallows
                    // any failure in doing so; the original error ends the login either way.
                    var wwwException = (WWWErrorException)ex;
                    var apiException = ApiException.CreateFromJson(wwwException.WWW.text);
                    string message = apiException.message;
                    Debug.Log(message);
                }
                catch (System.Exception)
                {
                }
                observer.OnError(ex);
            }, () =>
            {
                Debug.Log("complete");
            }).AddTo(_disposable);

            if ((_disposable == null)
                || cancellationToken.IsCancellationRequested)
            {
                yield break;
            }

            // Waits for the interval returned by ClientConstant before polling again.
            yield return new WaitForSeconds(ClientConstant.GetCheckInterval(10));

            if ((_disposable == null)
                || cancellationToken.IsCancellationRequested)
            {
                yield break;
            }

            // Repeats by yielding a nested coroutine, so each pass goes one enumerator deeper
            // until success, error or cancellation stops it.
            yield return CheckForToken(reverseHashToken, observer, cancellationToken);
        }
    }
}
