/*
 * Keeps the chip and ruby labels of the asset bar in step with the hero model. Each label starts
 * at 0 and is then rewritten in the contracted currency format whenever the model's total balance
 * or ruby value changes, which is checked each frame.
 */
using System;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.AssetBar
{
    public class AssetBarBalances : MonoBehaviour
    {
        public Text ChipText;
        public Button ChipAddButton;
        public Text RubyText;
        public Button RubyAddButton;

        private HeroModel _heroModel;

        private void Awake()
        {
            ChipText.text = RubyText.text = "0";

            // The model reference is taken once in Awake, and both subscriptions end when this
            // object is destroyed.
            _heroModel = ManageObjectFacade.HeroModel;

            _heroModel.TotalBalance
                .ObserveEveryValueChanged(balance => balance.Value)
                .Subscribe(balance => 
                {
                    ChipText.text = StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.Contraction);
                })
                .AddTo(gameObject);

            _heroModel.Ruby
                .ObserveEveryValueChanged(ruby => ruby.Value)
                .Subscribe(ruby =>
                {
                    RubyText.text = StringTableHelper.CurrencyFormatString(ruby, CurrencyFormat.Contraction);
                })
                .AddTo(gameObject);
        }
    }
}
