/*
 * Shows how many daily bonuses have been redeemed out of a fixed 5 and the chips earned, then
 * closes itself three seconds after each Show. Both texts are set only when Show gets at least two
 * arguments: the redeemed count first, the chip amount second.
 */
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup 
{
    public class UIPopupDailyBonus : LobbySub
    {
        [SerializeField] private TextExtension _textChips = null;
        [SerializeField] private TextExtension _textRemain = null;
        [SerializeField] private Transform _hideCheckTransform = null;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            if (data.Length > 1)
            {
                _textRemain.text = StringTableHelper.FromStringTable("UIPopupDailyBonusRedeemedOutOfPerDay", new[] { data[0], 5 });
                _textChips.text = StringTableHelper.FromStringTable("UIPopupDailyBonusYouHaveEarnedFreeChips", data[1]);
            }

            // Each Show starts its own three-second timer, tied to the popup's GameObject.
            Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe(_ =>
            {
                Hide();
            }).AddTo(gameObject);
        }
    }
}
