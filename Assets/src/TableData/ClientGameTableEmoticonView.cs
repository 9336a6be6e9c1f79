/*
 * Splits one emoticon category from the pool into fixed-size pages and feeds them to a recycling
 * list and a snap scroller. Init must run first: it registers UpdateItem as the item builder,
 * builds the page arrays and sets both page counts. UpdateItem then fills each reused page item
 * and forwards that item's emoticon clicks to OnEmoticonClick.
 */
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Holdem.Utility;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
    public class ClientGameTableEmoticonView : MonoBehaviour
    {
        public ReuseComponent ReuseComponent;
        public SnapScroll SnapScroll;
        private const int EmoticonCountByPage = 12;
        private const int EmoticonCountByPagePC = 24;
        private readonly EmoticonClickEvent _onEmoticonClick = new EmoticonClickEvent();
        private readonly List<Emoticon[]> _emoticonses = new List<Emoticon[]>();

        public EmoticonClickEvent OnEmoticonClick
        {
            get { return _onEmoticonClick; }
        }

        public bool IsOpen { get; set; }

        private void UpdateItem(int index, GameObject go)
        {
            UIItemEmoticonCategory item = go.GetComponent<UIItemEmoticonCategory>();

            // Each call adds another subscription, tied to this GameObject, that forwards the
            // item's clicks to the shared event.
            item.OnEmoticonClick.AsObservable().Subscribe(_onEmoticonClick.Invoke).AddTo(gameObject);
            // Takes the category id from the page's first emoticon; Init builds no empty page,
            // because pageCount rounds up only for leftover emoticons.
            item.CategoryId = _emoticonses[index][0].CategoryId;

            foreach (Emoticon emoticon in _emoticonses[index])
                item.AddEmoticon(emoticon.Id, emoticon.Sprites[0]);
        }

        public void Init()
        {
            ReuseComponent.UpdateItem = UpdateItem;

            EmoticonCategory emoticonCategory =
                ManageObjectFacade.EmoticonPool.EmoticonCategories[3];

            int emoticonCount;
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                emoticonCount = EmoticonCountByPagePC;
            }
            else
            {
                emoticonCount = EmoticonCountByPage;
            }
            // For example, 30 emoticons at 12 per page give ceil(2.5) = 3 pages holding 12, 12 and
            // 6; an empty category gives zero pages.
            int pageCount = (int) Mathf.Ceil(emoticonCategory.Emoticons.Count/(float) emoticonCount);

            for (int index = 0; index < pageCount; ++index)
            {
                _emoticonses.Add(
                    emoticonCategory.Emoticons.Values.Skip(emoticonCount
                                                           * index).Take(emoticonCount).ToArray());
            }

            ReuseComponent.SetCount(pageCount);
            SnapScroll.SetCount(pageCount);
        }
    }
}
