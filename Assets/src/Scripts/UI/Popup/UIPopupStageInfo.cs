/*
 * Stage info popup that, each time it is shown, marks the list entry matching the hero's current
 * level as selected and gives every entry its stage number and a value from a fixed table.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupStageInfo : LobbySub
    {
        [SerializeField] private Button _buttonClose = null;
        [SerializeField] private List<Item.UIItemStageInfo> _listStageInfo = null;
        [SerializeField] private Transform _hideCheckTransform = null;
        private readonly int[] ChipValueArray = new int[] {0, 50000, 500000, 2000000, 5000000, 50000000, 200000000, 1000000000};

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _buttonClose.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    Hide();
                })
                .AddTo(this.gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            int imgStageValue = ManageObjectFacade.HeroModel.Level.Value;
            for (int i = 0; i < _listStageInfo.Count; i++)
            {
                // Entry i stands for stage i + 1 and takes ChipValueArray[i]; with hero level 3
                // the third entry (index 2) gets true and 500000, and every other entry gets
                // false.
                _listStageInfo[i].SetSelected((i + 1) == imgStageValue ? true : false, i + 1, ChipValueArray[i]);
            }
        }
    }
}
