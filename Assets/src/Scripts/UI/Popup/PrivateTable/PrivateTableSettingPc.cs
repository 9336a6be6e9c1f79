/*
 * Drives the private-table settings popup, where the player picks a cover, title, topic, fee,
 * buy-in range, seat count, betting time, game type and whether the table is public. SetData loads
 * the option lists from the private table manager's config on first use, sorted by Id. It then
 * either fills defaults, when given a null model, or copies name, topic, blind, cover and approval
 * from an existing table model. The Current* properties turn each dropdown's selected position
 * back into a config entry. Subscriptions made in Awake keep the paired toggles, the two buy-in
 * dropdowns, CurrentGameType and CurrentPublic in step with each other.
 */
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using SA.Common.Models;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public class PrivateTableSettingPc : MonoBehaviour
    {
        public enum PrivateTableSettingViewType
        {
            Create,
            ModifySetting
        }

        public const string PrefabPath = "UI/Popup/PrivateTable/PrivateTableSetting";
        /// <summary>
        /// Backing field for ViewType; its setter also switches the Create and ModifySetting
        /// panels.
        /// </summary>
        private PrivateTableSettingViewType _viewType;

        [SerializeField]
        public Image CoverImage;

        [SerializeField]
        public PrivateCoverList PrivateCoverList;

        [SerializeField]
        public InputFieldEx TitleInput;

        [SerializeField]
        public InputFieldEx TopicInput;

        [SerializeField]
        public GameObject CreateSettingGo;

        [SerializeField]
        public GameObject ModifySettingGo;

        [SerializeField]
        public TextExtension BlindText;

        [SerializeField]
        public TMP_DropdownEx FeeDropdown;

        [SerializeField]
        public TMP_DropdownEx BuyinDropdownMin;

        [SerializeField]
        public TMP_DropdownEx BuyinDropdownMax;

        [SerializeField]
        public TMP_DropdownEx MaxPlayerDropdown;

        [SerializeField]
        public TMP_DropdownEx TimeBettingDropdown;

        [SerializeField]
        public SwapToggle HoldemToggle;

        [SerializeField]
        public SwapToggle OmahaToggle;

        [SerializeField]
        public SwapToggle PublicToggle;

        [SerializeField]
        public SwapToggle PrivateToggle;

        [SerializeField]
        public SwapToggle PermissionToggle;

        [SerializeField]
        public Button CreateButton;

        [SerializeField]
        public Button ApplyButton;

        [SerializeField]
        public Button CancelButton;

        [SerializeField]
        public Button CloseButton;

        [SerializeField]
        public TextExtension PlayersValueText;

        /// <summary>
        /// Config entries sorted by Id, so an array position matches the position of the same
        /// entry's label in the matching string array below.
        /// </summary>
        private PrivateTableFee[] _privateTableFees;
        private PrivateTableBuyIn[] _advancedBuyIns;
        private PrivateTableMaxPlayer[] _privateTableMaxPlayers;
        private PrivateTableTimeBetting[] _privateTableTimeBettings;

        /// <summary>
        /// Display labels built in DefaultSetting from the current big blind, in the same order as
        /// the config arrays above.
        /// </summary>
        private string[] _privateTableFeeValues;
        private string[] _advancedBuyInValues;
        private string[] _privateTableMaxPlayerValues;
        private string[] _privateTableTimeBettingValues;
        private PrivateTableBlind[] _blindValues;

        /// <summary>
        /// Set by InitTemplateValues so the config is read and sorted only once per instance.
        /// </summary>
        private bool _isInit;
        private Sprite[] _coverSprites;

        public readonly ReactiveProperty<GameType> CurrentGameType = new ReactiveProperty<GameType>();

        public readonly ReactiveProperty<bool> CurrentPublic = new ReactiveProperty<bool>();

        #region Current Value
        public PrivateTableSettingViewType ViewType
        {
            get { return _viewType; }
            set
            {
                // Exactly one of the two panels is shown, and the title can be edited only when
                // creating a table.
                CreateSettingGo.SetActive(value.Equals(PrivateTableSettingViewType.Create));
                ModifySettingGo.SetActive(value.Equals(PrivateTableSettingViewType.ModifySetting));

                TitleInput.interactable = (value.Equals(PrivateTableSettingViewType.Create));

                _viewType = value;
            }
        }

        public PrivateTableBlind CurrentBlind { get; set; }

        /// <summary>
        /// Both blind values come from CurrentBlind, which DefaultSetting and SetData assign, so
        /// fee and buy-in amounts depend on that blind.
        /// </summary>
        private long SmallBlind
        {
            get { return CurrentBlind.SmallBlind; }
        }

        private long BigBlind
        {
            get { return CurrentBlind.BigBlind; }
        }

        /// <summary>
        /// The fee, seat and time dropdowns list every config entry in array order, so their value
        /// indexes the array directly.
        /// </summary>
        public PrivateTableFee CurrentFee
        {
            get { return _privateTableFees[FeeDropdown.value]; }
        }

        /// <summary>
        /// Buy-in dropdowns show only part of the list, so the selected option's text is mapped
        /// back to a position in the full buy-in array first.
        /// </summary>
        public PrivateTableBuyIn CurrentBuyInMin
        {
            get { return _advancedBuyIns[GetBuyinIdOfOptions(BuyinDropdownMin.options, BuyinDropdownMin.value)]; }
        }

        public PrivateTableBuyIn CurrentBuyInMax
        {
            get { return _advancedBuyIns[GetBuyinIdOfOptions(BuyinDropdownMax.options, BuyinDropdownMax.value)]; }
        }

        public PrivateTableMaxPlayer CurrentMaxPlayer
        {
            get { return _privateTableMaxPlayers[MaxPlayerDropdown.value]; }
        }

        public PrivateTableTimeBetting CurrentTimeBetting
        {
            get { return _privateTableTimeBettings[TimeBettingDropdown.value]; }
        }

        public int SelectCoverIndex
        {
            get { return PrivateCoverList.SelectIndex; }
        }

        #endregion


        /// <summary>
        /// Wires reactive bindings that live as long as this game object.
        /// </summary>
        private void Awake()
        {
            // A null sprite leaves the current cover image unchanged.
            PrivateCoverList.SelectImage.Subscribe((Sprite sprite) =>
                {
                    if (sprite != null)
                    {
                        CoverImage.sprite = sprite;
                    }

                }).AddTo(gameObject);


            // Any change to either buy-in end rebuilds both lists, so the min list never offers
            // values above the chosen max and the max list never offers values below the chosen
            // min.
            BuyinDropdownMin.onValueChanged.AsObservable().Subscribe(min =>
            {
                var minId = GetBuyinIdOfOptions(BuyinDropdownMin.options, min);
                var maxId = GetBuyinIdOfOptions(BuyinDropdownMax.options, BuyinDropdownMax.value);
                SetBuyinData(minId, maxId);

            }).AddTo(gameObject);

            BuyinDropdownMax.onValueChanged.AsObservable().Subscribe(max =>
            {
                var minId = GetBuyinIdOfOptions(BuyinDropdownMin.options, BuyinDropdownMin.value);
                var maxId = GetBuyinIdOfOptions(BuyinDropdownMax.options, max);
                SetBuyinData(minId, maxId);

            }).AddTo(gameObject);

            //game type
            CurrentGameType.ObserveEveryValueChanged(v => v.Value).Subscribe(gameType =>
                {
                    HoldemToggle.Value = (GameType.Holdem == gameType);
                    OmahaToggle.Value = (GameType.Omaha == gameType);
                }
            ).AddTo(gameObject);

            HoldemToggle.onValueChanged.AsObservable().Subscribe(isOn =>
                {
                    // A toggle that is on cannot be clicked, so the player switches by turning the
                    // other toggle on, and turning one off never clears the game type.
                    HoldemToggle.Interactable = !isOn;
                    if (isOn)
                    {
                        CurrentGameType.Value = GameType.Holdem;
                    }
                }
            ).AddTo(gameObject);

            OmahaToggle.onValueChanged.AsObservable().Subscribe(isOn =>
                {
                    OmahaToggle.Interactable = !isOn;
                    if (isOn)
                    {
                        CurrentGameType.Value = GameType.Omaha;
                    }
                }
            ).AddTo(gameObject);

            //privacy
            CurrentPublic.ObserveEveryValueChanged(v => v.Value).Subscribe(isPublic =>
                {
                    PublicToggle.Value = isPublic;
                    PrivateToggle.Value = (isPublic == false);
                }
            ).AddTo(gameObject);

            PublicToggle.onValueChanged.AsObservable().Subscribe(isOn =>
                {
                    PublicToggle.Interactable = !isOn;
                    if (isOn)
                    {
                        CurrentPublic.Value = true;
                    }
                }
            ).AddTo(gameObject);

            PrivateToggle.onValueChanged.AsObservable().Subscribe(isOn =>
                {
                    PrivateToggle.Interactable = !isOn;
                    if (isOn)
                    {
                        CurrentPublic.Value = false;
                    }
                }
            ).AddTo(gameObject);


            // Requiring approval makes the table private, and no approval makes it public; the
            // label text follows the same choice.
            PermissionToggle.ObserveEveryValueChanged(v => v.Value).Subscribe(isOn =>
                {
                    CurrentPublic.Value = !isOn;
                    PlayersValueText.text = StringTableHelper.FromStringTable(isOn ? "PrivateTableApproval" : "PrivateTableNotApproval");
                }
            ).AddTo(gameObject);
        }


        /// <summary>
        /// Converts a dropdown option position into a position in _advancedBuyInValues by matching
        /// label text. Example: the max list starts at buy-in 2, so option 0 maps to 2. A negative
        /// position gives 0, and text that is not found gives -1.
        /// </summary>
        private int GetBuyinIdOfOptions(System.Collections.Generic.IList<TMP_Dropdown.OptionData> options, int id)
        {
            if (id >= 0)
            {
                var buyin = options[id];
                return Array.IndexOf(_advancedBuyInValues, buyin.text);
            }
            return 0;
        }

        /// <summary>
        /// Reverse of GetBuyinIdOfOptions: finds where the buy-in at the given full-list position
        /// appears among the options. First throws if that label is not among them.
        /// </summary>
        private int GetIndexOfBuyins(System.Collections.Generic.IList<TMP_Dropdown.OptionData> options, int id)
        {
            if (id >= 0)
            {
                var minBuyin = _advancedBuyInValues[id];
                return options.IndexOf(options.First(data => data.text.Equals(minBuyin)));
            }

            return 0;
        }

        private void InitTemplateValues()
        {
            // Only buy-ins whose Available flags include Advanced are offered.
            _blindValues = ManageObjectFacade.PrivateTableManager.Config.Blinds.OrderBy(x => x.Id).ToArray();
            _advancedBuyIns = ManageObjectFacade.PrivateTableManager.Config.BuyIns.Where(x => (x.Available & PrivateTableAvailableLabel.Advanced) == PrivateTableAvailableLabel.Advanced).OrderBy(x => x.Id).ToArray();
            _privateTableFees = ManageObjectFacade.PrivateTableManager.Config.Fees.OrderBy(x => x.Id).ToArray();
            _privateTableMaxPlayers = ManageObjectFacade.PrivateTableManager.Config.MaxPlayers.OrderBy(x => x.Id).ToArray();
            _privateTableTimeBettings = ManageObjectFacade.PrivateTableManager.Config.TimeBetting.OrderBy(x => x.Id).ToArray();
            _coverSprites = ResourceManager.LoadSpriteAtlas(AtlasName.PrivateTableCover);
            _isInit = true;
        }

        /// <summary>
        /// On first call, loads the config before any value is looked up. A null model selects the
        /// defaults.
        /// </summary>
        public void SetData(PrivateTableViewModel privateTableViewModel)
        {
            if (!_isInit)
                InitTemplateValues();

            if (privateTableViewModel == null)
            {
                DefaultSetting();
                return;
            }

            TitleInput.text = privateTableViewModel.Name;
            TopicInput.text = privateTableViewModel.Topic;
            // The blind is found by matching both small and big blind of the model's stake; First
            // throws if no config blind matches.
            CurrentBlind = _blindValues.First(blind => blind.SmallBlind.Equals(privateTableViewModel.Stake.SmallBlind) && blind.BigBlind.Equals(privateTableViewModel.Stake.BigBlind));
            SetCoverImage(privateTableViewModel.CoverImageId, privateTableViewModel.CustomCoverImageUrl);
            // Auto-registered tables need no approval; the PermissionToggle binding in Awake then
            // also sets CurrentPublic.
            PermissionToggle.Value = (privateTableViewModel.IsAutoRegister == false);
        }

        /// <summary>
        /// Fills every control for a new table, using the lowest-Id blind as the base for all
        /// amounts.
        /// </summary>
        private void DefaultSetting()
        {
            CurrentBlind = _blindValues[0];

            // Fee labels round up. Example: a fee value of 0.5 with a big blind of 3 gives
            // Ceil(1.5) = 2.
            _privateTableFeeValues = _privateTableFees.Select(x => StringTableHelper.VirtualCurrencyFormatString((long)Mathf.Ceil(x.Value * BigBlind), CurrencyFormat.Contraction)).ToArray();
            // Each buy-in label is its multiplier times the big blind. Example: 100 with a big
            // blind of 2 shows 200 in contracted form.
            _advancedBuyInValues = _advancedBuyIns.Select(x => StringTableHelper.VirtualCurrencyFormatString(x.Multiplier * BigBlind, CurrencyFormat.Contraction)).ToArray();
            _privateTableMaxPlayerValues = _privateTableMaxPlayers.Select(x => x.Value.ToString()).ToArray();
            _privateTableTimeBettingValues = _privateTableTimeBettings.Select(x => StringTableHelper.FromStringTable("SimpleS", x.Value)).ToArray();

            TitleInput.text = string.Empty;
            TopicInput.text = StringTableHelper.FromStringTable("HomeGamePopUpTopic");
            SetCoverImage(-1);
            // The int literal picks the int overload, so this selects fee position 0 rather than
            // searching for a fee amount of 0.
            SetFeeData(0);
            // Starts with the full range, lowest to highest buy-in.
            SetBuyinData(0, _advancedBuyInValues.Length - 1);

            const string maxDefault = "7";
            const string timeBettingDefault = "20";
            // Defaults are found by label text; if a label is absent, IndexOf gives -1.
            SetMaxPlayerData(Array.IndexOf(_privateTableMaxPlayerValues, maxDefault));
            SetTimeBettingData(Array.IndexOf(_privateTableTimeBettingValues, StringTableHelper.FromStringTable("SimpleS", timeBettingDefault)));

            CurrentGameType.Value = GameType.Holdem;
            CurrentPublic.Value = true;
        }

        /// <summary>
        /// Finds the fee whose rounded-up amount equals feeAmount, then selects by that fee's Id;
        /// First throws if none matches.
        /// </summary>
        private void SetFeeData(long feeAmount)
        {
            SetFeeData(_privateTableFees.First(tableFee => Mathf.CeilToInt(tableFee.Value * BigBlind) == feeAmount).Id);
        }

        /// <summary>
        /// Rebuilds the fee options from the labels, then selects the given position.
        /// </summary>
        private void SetFeeData(int feeId)
        {
            FeeDropdown.gameObject.SetActive(true);
            FeeDropdown.ClearOptions();
            var options = _privateTableFeeValues.Select(fee => new TMP_Dropdown.OptionData(fee)).ToList();

            FeeDropdown.AddOptions(options);
            FeeDropdown.value = feeId;
        }

        private void SetMaxPlayerData(int maxPlayerId)
        {
            MaxPlayerDropdown.gameObject.SetActive(true);
            MaxPlayerDropdown.ClearOptions();
            var options = _privateTableMaxPlayerValues.Select(count => new TMP_Dropdown.OptionData(count)).ToList();

            MaxPlayerDropdown.AddOptions(options);
            MaxPlayerDropdown.value = maxPlayerId;
        }

        private void SetTimeBettingData(int timeBettingId)
        {
            TimeBettingDropdown.gameObject.SetActive(true);
            TimeBettingDropdown.ClearOptions();
            var options = _privateTableTimeBettingValues.Select(time => new TMP_Dropdown.OptionData(time)).ToList();

            TimeBettingDropdown.AddOptions(options);
            TimeBettingDropdown.value = timeBettingId;
        }

        /// <summary>
        /// Finds the buy-ins whose multiplier times big blind equal the given amounts, then passes
        /// their Ids on as list positions.
        /// </summary>
        private void SetBuyinData(long minBuyin, long maxBuyin)
        {
            var minBuyinId = _advancedBuyIns.First(buyin => (buyin.Multiplier * BigBlind) == minBuyin).Id;
            var maxBuyinId = _advancedBuyIns.First(buyin => (buyin.Multiplier * BigBlind) == maxBuyin).Id;

            SetBuyinData(minBuyinId, maxBuyinId);
        }

        /// <summary>
        /// Rebuilds both buy-in lists from positions in the full list: the min list holds positions
        /// 0..maxId and the max list holds minId..end. Example: with 5 buy-ins, minId 1 and maxId
        /// 3, min shows 0–3 and max shows 1–4.
        /// </summary>
        private void SetBuyinData(int minId, int maxId)
        {
            BuyinDropdownMin.gameObject.SetActive(true);
            BuyinDropdownMin.ClearOptions();

            BuyinDropdownMax.gameObject.SetActive(true);
            BuyinDropdownMax.ClearOptions();

            var minOptions = new System.Collections.Generic.List<TMP_Dropdown.OptionData>();
            var maxOptions = new System.Collections.Generic.List<TMP_Dropdown.OptionData>();

            for (var index = 0; index < _advancedBuyInValues.Length; index++)
            {
                var buyInValue = _advancedBuyInValues[index];
                if (index <= maxId)
                {
                    minOptions.Add(new TMP_Dropdown.OptionData(buyInValue));
                }

                if (index >= minId)
                {
                    maxOptions.Add(new TMP_Dropdown.OptionData(buyInValue));
                }
            }

            BuyinDropdownMin.AddOptions(minOptions);
            BuyinDropdownMax.AddOptions(maxOptions);

            // The selected positions are looked up again because each list starts at a different
            // place in the full list.
            var minIndex = GetIndexOfBuyins(BuyinDropdownMin.options, minId);
            var maxIndex = GetIndexOfBuyins(BuyinDropdownMax.options, maxId);
            BuyinDropdownMin.value = minIndex;
            BuyinDropdownMax.value = maxIndex;
        }

        /// <summary>
        /// Passes the sprites and cover id to the cover list. Id 0 means a custom cover loaded from
        /// a URL; with no URL it falls back to cover 1.
        /// </summary>
        private void SetCoverImage(int coverId, string coverImageUrl = null)
        {
            PrivateCoverList.SetData(_coverSprites, coverId);
            if (coverId == 0)
            {
                if (string.IsNullOrEmpty(coverImageUrl))
                {
                    PrivateCoverList.SetData(_coverSprites, 1);
                    return;
                }

                // A cached texture is used at once. Otherwise the loader sets the image when
                // loading finishes, and the Awake subscription then shows it in CoverImage.
                if (WWWTextureLoader.LocalCache.ContainsKey(coverImageUrl))
                {
                    PrivateCoverList.SelectImage.Value = WWWTextureLoader.LocalCache[coverImageUrl].ToSprite();
                }
                else
                {
                    var loader = WWWTextureLoader.Create();
                    loader.OnLoad += texture =>
                        {
                            PrivateCoverList.SelectImage.Value = texture.ToSprite();
                        };

                    loader.LoadTexture(coverImageUrl);
                }
            }
        }
    }
}
