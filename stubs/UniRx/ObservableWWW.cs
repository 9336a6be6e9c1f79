// Stands in for UniRx's ObservableWWW: an HTTP request through the engine's WWW, run as a
// coroutine on the main loop; the text on success, WWWErrorException on an HTTP or network error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null) { return Fetch(() => new WWW(url, null, headers)); }
        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers = null) { return Fetch(() => new WWW(url, postData, headers)); }

        static IObservable<string> Fetch(Func<WWW> request) { return Observable.FromCoroutine<string>((o, cancel) => Run(request, o)); }

        static IEnumerator Run(Func<WWW> request, IObserver<string> observer)
        {
            using (var www = request())
            {
                while (!www.isDone) yield return null;
                if (!string.IsNullOrEmpty(www.error)) observer.OnError(new WWWErrorException(www));
                else { observer.OnNext(www.text); observer.OnCompleted(); }
            }
        }
    }

    public class WWWErrorException : Exception
    {
        public WWWErrorException(WWW www) : base(www.error)
        {
            WWW = www;
            string status;
            var code = www.responseHeaders.TryGetValue("STATUS", out status) ? status.Split(' ')[1] : www.error.Split(' ')[0];
            int value;
            int.TryParse(code, out value);
            StatusCode = (HttpStatusCode)value;
        }

        public WWW WWW { get; private set; }
        /// <summary>The HTTP status, or 0 when no response came (network error).</summary>
        public HttpStatusCode StatusCode { get; private set; }
    }
}
