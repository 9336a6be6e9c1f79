/*
 * Connects the private-table settings UI with the private-table configuration. On first show it
 * copies the configured blinds, advanced buy-ins, fees, max-player counts and betting times into
 * arrays sorted by Id, and each slider position is an index into one of those arrays. OnShow sets
 * up reactive subscriptions so that moving the blind slider updates the current big blind, which
 * relabels the buy-in and fee sliders, whose amounts scale with it. Getters turn a slider position
 * into its config entry, and the Select methods search an array by value and move the slider to
 * the index they find. Subscriptions go into one shared list that OnHide disposes, so OnShow and
 * OnHide are expected to alternate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    /// <summary>
    /// PrivateTableSettingのMediatorモデルクラス.
    /// </summary>
    public class PrivateTableSettingMediator
    {
        /// <summary>
        /// Setup済かどうか.
        /// </summary>
        private bool _setupCompleted;
        
        /// <summary>
        /// Blind情報.
        /// </summary>
        private PrivateTableBlind[] _blindValues;

        /// <summary>
        /// AdvancedBuyIn情報.
        /// </summary>
        private PrivateTableBuyIn[] _advancedBuyInValues;

        /// <summary>
        /// Fee情報.
        /// </summary>
        private PrivateTableFee[] _feeValues;
            
        /// <summary>
        /// MaxPlayer情報.
        /// </summary>
        private PrivateTableMaxPlayer[] _maxPlayerValues;

        /// <summary>
        /// TimeBetting情報.
        /// </summary>
        private PrivateTableTimeBetting[] _timeBettingValues;

        /// <summary>
        /// 現在のBigBlind.
        /// </summary>
        private readonly ReactiveProperty<long> _currentBigBlind = new ReactiveProperty<long>();

        /// <summary>
        /// 自動破棄配列.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        
        /// <summary>
        /// テーブル設定のUI.
        /// </summary>
        public PrivateTableSetting TableSetting { get; set; }

        /// <summary>
        /// プライベートテーブル作成ダイアログの情報の初期化
        /// </summary>
        private void InitTemplateValues()
        {
            // Sorting by Id fixes the order, so an index means the same entry in the slider
            // labels, the getters and the Select methods.
            _blindValues = ManageObjectFacade.PrivateTableManager.Config.Blinds.OrderBy(x => x.Id).ToArray();
            // Keeps only buy-ins whose Available flags include the Advanced bit; other bits may
            // also be set.
            _advancedBuyInValues = ManageObjectFacade.PrivateTableManager.Config.BuyIns.Where(x => (x.Available & PrivateTableAvailableLabel.Advanced) == PrivateTableAvailableLabel.Advanced).OrderBy(x => x.Id).ToArray();
            _feeValues = ManageObjectFacade.PrivateTableManager.Config.Fees.OrderBy(x => x.Id).ToArray();
            _maxPlayerValues = ManageObjectFacade.PrivateTableManager.Config.MaxPlayers.OrderBy(x => x.Id).ToArray();
            _timeBettingValues = ManageObjectFacade.PrivateTableManager.Config.TimeBetting.OrderBy(x => x.Id).ToArray();
        }

        public void ResetAllSliders()
        {
            // Runs one frame later and rebuilds all five sliders with recreate left at true. The
            // subscription is stored in _disposables, so calling OnHide before that frame cancels
            // it.
            Observable.NextFrame().Subscribe(unit =>
            {
                ResetBlindSlider();
                ResetBuyInAdvancedSlider();
                ResetFeeSlider();
                ResetMaxPlayersSlider();
                ResetTimeBettingSlider();

                // Runs after every slider has received its labels, so the default positions index
                // into the rebuilt lists.
                DefaultTableSetting();
            }).AddTo(_disposables);
        }

        private void DefaultTableSetting()
        {
            // If 7 or 20 is not among the configured values, the matching Select method returns
            // and that slider keeps its position.
            var defaultMaxPlayer = (uint)7;
            var defaultBettingTime = 20;
            // The slider position is the entry's index in the sorted array, found by value.
            SelectMaxPlayerSliderValue(defaultMaxPlayer);
            SelectTimeBettingSliderValue(defaultBettingTime);
        }

        private void ResetBlindSlider()
        {
            // Each label pairs small and big blind, for example "50/100".
            TableSetting.SetBlindSlider(_blindValues.Select(x => string.Format("{0}/{1}", x.SmallBlind, x.BigBlind)).ToArray());
        }

        private void ResetBuyInAdvancedSlider(bool recreate = true)
        {
            // Each label is Multiplier times the current big blind, so multiplier 40 at big blind
            // 100 shows 4000 in contracted currency form.
            TableSetting.SetBuyinAdvancedSlider(_advancedBuyInValues.Select(x => StringTableHelper.VirtualCurrencyFormatString(x.Multiplier*_currentBigBlind.Value, CurrencyFormat.Contraction)).ToArray(), recreate);
        }

        private void ResetFeeSlider(bool recreate = true)
        {
            // Each fee is the fractional Value times the big blind, rounded up: 0.5 at big blind
            // 75 gives 37.5, shown as 38.
            TableSetting.SetFeeSlider(_feeValues.Select(x => StringTableHelper.VirtualCurrencyFormatString((long)Mathf.Ceil(x.Value*_currentBigBlind.Value), CurrencyFormat.All)).ToArray(), recreate);
        }

        private void ResetMaxPlayersSlider(bool recreate = true)
        {
            TableSetting.SetMaxPlayersSlider(_maxPlayerValues.Select(x => x.Value.ToString()).ToArray(), recreate);
        }

        private void ResetTimeBettingSlider(bool recreate = true)
        {
            // Each label comes from the string table entry "SimpleS", with the entry's Value
            // passed as the argument.
            TableSetting.SetTimeBettingSlider(_timeBettingValues.Select(x => StringTableHelper.FromStringTable("SimpleS", x.Value)).ToArray(), recreate);
        }

        /// <summary>
        /// ダイアログ表示時のコールバック.
        /// </summary>
        public void OnShow()
        {
            // The config arrays are filled only on the first show. Later shows reuse them, so
            // config changes made after that are not picked up.
            if (!_setupCompleted)
            {
                _setupCompleted = true;
                InitTemplateValues();
            }

            // Watches the blind slider's lower handle and recomputes the big blind whenever that
            // handle moves.
            TableSetting.BlindSlider.RangeValue.ObserveEveryValueChanged(v => v.Value.x).Subscribe(_ =>
            {
                _currentBigBlind.Value = GetBlindValue().BigBlind;
            }).AddTo(_disposables);
            // When the big blind changes, relabels buy-in and fee in place (recreate false),
            // because only those labels depend on it.
            _currentBigBlind.ObserveEveryValueChanged(v => v.Value).Subscribe(bb =>
            {
                ResetBuyInAdvancedSlider(false);
                ResetFeeSlider(false);
            }).AddTo(_disposables);

            // These labels do not depend on the big blind, so they are set only once per show.
            ResetMaxPlayersSlider(false);
            ResetTimeBettingSlider(false);

            TableSetting.ApprovalToggle.OnValueChangedAsObservable().Subscribe(on =>
            {
                var focusedToggle = TableSetting.GameTypeToggleGroup.ActiveToggles().FirstOrDefault();
            }).AddTo(_disposables);

            // Seeds the big blind from the current slider state so the labels built next frame use
            // it. This needs at least one blind entry, because GetBlindValue returns null when
            // there is none.
            _currentBigBlind.Value = GetBlindValue().BigBlind;
            SetTitleText(string.Empty);
            SetTopicText(StringTableHelper.FromStringTable("HomeGamePopUpTopic"));
            ResetAllSliders();
        }

        public void OnHide()
        {
            // Disposes every subscription made in OnShow, including a ResetAllSliders callback
            // that has not run yet. The list is then cleared so the next show starts empty.
            _disposables.ForEach(x => { x.Dispose(); });
            _disposables.Clear();
        }

        public string GetTitleText()
        {
            return TableSetting.TitleInput.text;
        }

        public string GetTopicText()
        {
            return TableSetting.TopicInput.text;
        }

        public PrivateTableBlind GetBlindValue()
        {
            // Returns null when no blinds are configured. The Normal level type always uses the
            // first entry (lowest Id), and any other type uses the index under the slider's lower
            // handle.
            if (_blindValues.Length <= 0) return null;
            return TableSetting.LevelType.Equals(PrivateTableSetting.PrivateTableSettingLevelType.Normal)
                ? _blindValues[0]
                : _blindValues[(int) TableSetting.BlindSlider.RangeValue.Value.x];
        }

        public PrivateTableFee GetFeeValue()
        {
            // Truncates the slider's lower handle to an index, which relies on the slider range
            // fitting inside the array.
            return _feeValues[(int)TableSetting.FeeSlider.RangeValue.Value.x];
        }

        public PrivateTableMaxPlayer GetMaxPlayerValue()
        {
            return _maxPlayerValues[(int)TableSetting.MaxPlayersSlider.RangeValue.Value.x];
        }
        public PrivateTableTimeBetting GetTimeBettingValue()
        {
            return _timeBettingValues[(int)TableSetting.TimeBettingSlider.RangeValue.Value.x];
        }

        public PrivateTableBuyIn GetAdvancedBuyInMinValue()
        {
            // The lower handle (x) selects the minimum buy-in, and GetAdvancedBuyInMaxValue reads
            // the upper handle (y) from the same array.
            return _advancedBuyInValues[(int) TableSetting.BuyinAdvancedSlider.RangeValue.Value.x];
        }

        public PrivateTableBuyIn GetAdvancedBuyInMaxValue()
        {
            return _advancedBuyInValues[(int)TableSetting.BuyinAdvancedSlider.RangeValue.Value.y];
        }

        public bool GetApproval()
        {
            return TableSetting.ApprovalToggle.isOn;
        }

        public GameType GetGameType()
        {
            // Uses the first active toggle in the group. Its GameObject name is parsed
            // case-insensitively as a GameType, and default(GameType) is returned when no toggle
            // is active.
            var focusedToggle = TableSetting.GameTypeToggleGroup.ActiveToggles().FirstOrDefault();
            var gameType = default(GameType);
            if (focusedToggle != null)
            {
                gameType = (GameType)Enum.Parse(typeof(GameType), focusedToggle.name, true);
            }

            return gameType;
        }

        public int GetSeatType()
        {
            var focusedToggle = TableSetting.SeatsToggleGroup.ActiveToggles().FirstOrDefault();
            if (focusedToggle != null)
            {
            }

            return 0;
        }

        public void SetTitleText(string text)
        {
            TableSetting.TitleInput.text = text;
        }

        public void SetTopicText(string text)
        {
            TableSetting.TopicInput.text = text;
        }

        public void SelectBlindSliderValue(long smallBlind, long bigBlind)
        {
            // Selects the first entry whose small and big blind both match. With no match the
            // slider is left untouched.
            var minSliderValue = -1;
            for (int i = 0; i < _blindValues.Length; i++)
            {
                var blindConfig = _blindValues[i];
                if (blindConfig.SmallBlind == smallBlind && blindConfig.BigBlind == bigBlind)
                {
                    minSliderValue = i;
                    break;
                }
            }

            if (minSliderValue == -1) return;
            TableSetting.BlindSlider.MinSlider.value = minSliderValue;
        }

        public void SelectAdvancedBuyInSliderValue(long bigBlind, long minBuyIn, long maxBuyIn)
        {
            // Finds both bounds in one pass, using the bigBlind argument rather than the current
            // big blind. Example: multipliers 20, 40 and 100 at big blind 50, with min 1000 and
            // max 5000, give indices 0 and 2. Unless both values are found, neither handle moves.
            var minSliderValue = -1;
            var maxSliderValue = -1;
            for (int i = 0; i < _advancedBuyInValues.Length; i++)
            {
                var buyinValue = _advancedBuyInValues[i].Multiplier * bigBlind;
                if (minSliderValue == -1 && buyinValue == minBuyIn)
                {
                    minSliderValue = i;
                }
                if (maxSliderValue == -1 && buyinValue == maxBuyIn)
                {
                    maxSliderValue = i;
                }
            }

            if (minSliderValue == -1 || maxSliderValue == -1) return;
            TableSetting.BuyinAdvancedSlider.MinSlider.value = minSliderValue;
            TableSetting.BuyinAdvancedSlider.MaxSlider.value = maxSliderValue;
        }

        public void SelectFeeSliderValue(long bigBlind, long fee)
        {
            var minSliderValue = -1;
            for (int i = 0; i < _feeValues.Length; i++)
            {
                // Uses the same round-up as the fee labels, so a fee shown on the slider can be
                // matched again: 0.5 at big blind 75 gives 38.
                var feeValue = (long)Mathf.Ceil(_feeValues[i].Value * bigBlind);
                if (feeValue == fee)
                {
                    minSliderValue = i;
                    break;
                }
            }

            if (minSliderValue == -1) return;
            TableSetting.FeeSlider.MinSlider.value = minSliderValue;
        }

        public void SelectMaxPlayerSliderValue(uint maxplayers)
        {
            var minSliderValue = -1;
            for (int i = 0; i < _maxPlayerValues.Length; i++)
            {
                // Only an exact value match moves the slider. The first match wins, and with no
                // match the slider stays where it is.
                if (_maxPlayerValues[i].Value.Equals(maxplayers))
                {
                    minSliderValue = i;
                    break;
                }
            }

            if (minSliderValue == -1) return;
            TableSetting.MaxPlayersSlider.MinSlider.value = minSliderValue;
        }

        public void SelectTimeBettingSliderValue(int timeBetting)
        {
            var minSliderValue = -1;
            for (int i = 0; i < _timeBettingValues.Length; i++)
            {
                // Same search as for max players: the first exact match sets the lower handle, and
                // with no match nothing changes.
                if (_timeBettingValues[i].Value.Equals(timeBetting))
                {
                    minSliderValue = i;
                    break;
                }
            }

            if (minSliderValue == -1) return;
            TableSetting.TimeBettingSlider.MinSlider.value = minSliderValue;
        }
    }
}
