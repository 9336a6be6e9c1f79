/*
 * Builds one category's emoticon grid by cloning a template cell for each AddEmoticon call. Clicks
 * are reported through OnEmoticonClick as a pair of category id and emoticon id.
 */
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Weltador.Holdem.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.UI.Item
{
    public class UIItemEmoticonCategory: MonoBehaviour
    {
        public int CategoryId { get; set; }

        [SerializeField]
        private UIItemEmoticon _itemEmoticon;

        [SerializeField]
        private EmoticonClickEvent _onEmoticonClick = new EmoticonClickEvent();
        public EmoticonClickEvent OnEmoticonClick
        {
            get { return _onEmoticonClick; }
            set { _onEmoticonClick = value; }
        }

        /// <summary>
        /// Keyed by the cloned cell, so the same id may appear more than once; each cell maps back
        /// to its id.
        /// </summary>
        private readonly Dictionary<UIItemEmoticon, int> _emoticons = new Dictionary<UIItemEmoticon, int>();
        public Dictionary<UIItemEmoticon, int> Emoticons
        {
            get { return _emoticons; }
        }

        public void AddEmoticon(int id, Sprite sprite)
        {
            var item = Instantiate(_itemEmoticon);
            item.transform.SetParent(transform);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
            item.Image.sprite = sprite;
            // CategoryId is read when the click happens, so changing it later changes what earlier
            // cells report. The subscription ends with this category's GameObject.
            item.Button.onClick
                .AsObservable()
                .Subscribe(_ =>
                {
                _onEmoticonClick.Invoke(new Pair<int, int>(CategoryId, id));
                })
                .AddTo(gameObject);
            Emoticons.Add(item, id);
        }
    }

    /// <summary>
    /// Serializable so the event's listeners can be set in the Inspector.
    /// </summary>
    [System.Serializable]
    public class EmoticonClickEvent : UnityEvent<Pair<int, int>>
    {
    }
}
