using System;
using System.Collections.Generic;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.TableUI
{
    /// <summary>
    /// The notice banner over the table. Notices are string-table keys shown one at a time in
    /// arrival order. An auto-hide notice stays AutoHideSeconds and then gives way to the next; any
    /// other notice stays until it is hidden or a newer notice arrives.
    /// </summary>
    public class ClientGameTableMessageView : MonoBehaviour
    {
        public GameObject MessageObject;
        public TextExtension MessageText;
        public float AutoHideSeconds = 3f;

        private readonly Queue<Notice> _notices = new Queue<Notice>();
        private Notice _current;
        private IDisposable _hideTimer;

        private class Notice
        {
            public string Key;
            public object[] Args;
            public bool IsAutoHide;
        }

        private void OnDestroy()
        {
            StopHideTimer();
        }

        public void EnqueueMessage(string key, bool isAutoHide = false)
        {
            EnqueueMessage(key, null, isAutoHide);
        }

        public void EnqueueMessage(string key, object[] args, bool isAutoHide)
        {
            _notices.Enqueue(new Notice { Key = key, Args = args, IsAutoHide = isAutoHide });
            if (_current == null || !_current.IsAutoHide)
                ShowNext();
        }

        /// <summary>
        /// Rewrites the notice on show in place, e.g. a running countdown, without queueing.
        /// </summary>
        public void ChangeCurrentMessage(string key, object[] args, bool isAutoHide)
        {
            StopHideTimer();
            Show(new Notice { Key = key, Args = args, IsAutoHide = isAutoHide });
        }

        public void HideCurrentMessage()
        {
            ShowNext();
        }

        public void HideAllMessage()
        {
            _notices.Clear();
            ShowNext();
        }

        private void ShowNext()
        {
            StopHideTimer();
            if (_notices.Count > 0)
            {
                Show(_notices.Dequeue());
                return;
            }

            _current = null;
            MessageObject.SetActive(false);
        }

        private void Show(Notice notice)
        {
            _current = notice;
            MessageText.text = StringTableHelper.FromStringTable(notice.Key, notice.Args ?? new object[0]);
            MessageObject.SetActive(true);
            if (notice.IsAutoHide)
                _hideTimer = Observable.Timer(TimeSpan.FromSeconds(AutoHideSeconds)).Subscribe(_ => ShowNext());
        }

        private void StopHideTimer()
        {
            if (_hideTimer != null)
            {
                _hideTimer.Dispose();
                _hideTimer = null;
            }
        }
    }
}
