/*
 * Drives a lobby sub-page that shows one cash-game table type in detail, with Holdem and Omaha
 * toggles that switch between two preview panels placed side by side inside the Viewer strip.
 * Initialize must run before Show: it loads and positions both previews and subscribes to the back
 * button, the two toggles and the server's table-type list. Show and each server update resolve
 * the Holdem and Omaha entries that share the selected StageId, then refresh the name, stake
 * texts, toggle visibility and preview. The toggles, SetPreviewTable and MovePreviewTable all
 * share _currentPreviewTableType and LobbyViewModel.SelectedTableType as the record of which game
 * is on screen.
 */
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.UI.Popup.Lobby
{
    //Tabletype을 게임상세뷰에 보여주는 페이지
    public class SubPageCashGameDetail : PcLobbyBase
    {
        [Header("[MenuButtonGroup]")]
        public Button BackButton;
        public Toggle HoldemToggle;
        public Toggle OmahaToggle;

        [Header("[LevelBoardGroup]")]
        public TextExtension LevelBoardText;
        public Color LvColor;

        [Header("[GameDetailGroup]")]
        public RectTransform Viewer;

        [Header("[TableTypeStakeGroup]")]
        [Tooltip("테이블 블라인드,바이인 정보 타이틀 배경색")]
        public Color HoldemTableTypeStakeColor;
        public Color OmahaTableTypeStakeColor;
        public GameObject TableTypeStakeParent;
        public Image BlindTitleImage;
        public Image BuyinTitleImage;
        public TextExtension BlindText;
        public TextExtension BuyinText;


        private const string _resourcesLoadPath = "UI/Popup/Lobby/SubPageCashGame";
        //pool에 있는 뷰 컨테이너들
        private readonly Dictionary<PreviewTableType, SubPageCashGameDetailPreviewBase> _previewTableContainer = new Dictionary<PreviewTableType, SubPageCashGameDetailPreviewBase>();
        //현재 보여지고 있는 뷰 컨테이너
        private PreviewTableType _currentPreviewTableType;

        /// <summary>
        /// Both are set in Show and on server updates to the entry with the selected StageId and
        /// that game type, or null when the server has none.
        /// </summary>
        private TableType _holdemTableType;
        private TableType _omahaTableType;

        public override void Initialize()
        {
            base.Initialize();
            Initialize_PreviewTable();

            // 뒤로가기 버튼 클릭
            BackButton.onClick.AsObservable().Subscribe(_ => { 
                MessageBroker.Default.Publish(new SubLobbyPageInfo(SubLobbyPage.Main));
            }).AddTo(this);
            // Level 변경
            HoldemToggle.OnValueChangedAsObservable()
                .Where(isOn => isOn)
                .Subscribe(_ =>
                {
                    // SetPreviewTable sets _currentPreviewTableType before switching the toggle
                    // on, so the event that switch raises returns here without starting a slide.
                    if (_currentPreviewTableType.Equals(PreviewTableType.HoldemDetail))
                    {
                        return;
                    }
                    // Null when the server list has no Holdem entry for this stage; the selection
                    // is then left unchanged.
                    if (_holdemTableType == null)
                    {
                        return;
                    }
                    ManageObjectFacade.LobbyViewModel.SelectedTableType = _holdemTableType;
                    SetTableName(_holdemTableType);
                    SetTableTypeStakeInformation(_holdemTableType);
                    MovePreviewTable(PreviewTableType.HoldemDetail);
                }).AddTo(this);

            OmahaToggle.OnValueChangedAsObservable()
                .Where(isOn => isOn)
                .Subscribe(_ =>
                {
                    if (_currentPreviewTableType.Equals(PreviewTableType.OmahaDetail))
                    {
                        return;
                    }
                    if (_omahaTableType == null)
                    {
                        return;
                    }
                    ManageObjectFacade.LobbyViewModel.SelectedTableType = _omahaTableType;
                    SetTableName(_omahaTableType);
                    SetTableTypeStakeInformation(_omahaTableType);
                    MovePreviewTable(PreviewTableType.OmahaDetail);
                }).AddTo(this);

            // ObserveEveryValueChanged polls the list reference each frame, and ThrottleFrame
            // emits only after 5 update frames without a further change, so a burst of
            // replacements triggers one refresh.
            ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer
                .ObserveEveryValueChanged(v => v.Value)
                .Where(v => v != null)
                .ThrottleFrame(5, FrameCountType.Update)
                .Subscribe(_ => 
                {
                    if (ManageObjectFacade.LobbyViewModel == null || ManageObjectFacade.LobbyViewModel.SelectedTableType == null)
                    {
                        return;
                    }

                    // If the selected stage is no longer in the server list, the page returns to
                    // the main lobby page.
                    TableType tableType = ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value.FirstOrDefault(type => type.StageId.Equals(ManageObjectFacade.LobbyViewModel.SelectedTableType.StageId));
                    if (tableType == null)
                    {
                        MessageBroker.Default.Publish(new SubLobbyPageInfo(SubLobbyPage.Main));
                        return;
                    }

                    var selectedTableType = ManageObjectFacade.LobbyViewModel.SelectedTableType;
                    var tableTypes = ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value;
                    _holdemTableType = tableTypes.FirstOrDefault(type => type.StageId.Equals(selectedTableType.StageId) && type.GameType.Equals(GameType.Holdem));
                    _omahaTableType = tableTypes.FirstOrDefault(type => type.StageId.Equals(selectedTableType.StageId) && type.GameType.Equals(GameType.Omaha));
                    // Prefers the same stage and same game type; otherwise it falls back to the
                    // first entry of that stage. For example, a selected Omaha table at a stage
                    // that now has only Holdem becomes the Holdem entry.
                    tableType = tableTypes.FirstOrDefault(type => type.StageId.Equals(selectedTableType.StageId) && type.GameType.Equals(selectedTableType.GameType)) ?? tableType;
                    ManageObjectFacade.LobbyViewModel.SelectedTableType = tableType;

                    SetTableName(tableType);
                    SetTableTypeStakeInformation(tableType);
                    UpdateGameTypeToggleButton();
                    // Refreshes whichever preview is currently on screen, not one chosen from
                    // tableType's game type.
                    UpdatePreviewTable(_currentPreviewTableType, tableType);
                }).AddTo(this);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Without a selection, only the level text is cleared; the toggles, stake group and
            // preview keep their previous state.
            if (ManageObjectFacade.LobbyViewModel == null || ManageObjectFacade.LobbyViewModel.SelectedTableType == null)
            {
                SetTableName(null);
                return;
            }

            var selectedTableType = ManageObjectFacade.LobbyViewModel.SelectedTableType;
            //서버에서 전달해준 테이블 리스트 중에서 찾는다.
            _holdemTableType = ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value.FirstOrDefault(type => type.StageId.Equals(selectedTableType.StageId) && type.GameType.Equals(GameType.Holdem));

            _omahaTableType = ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value.FirstOrDefault(type => type.StageId.Equals(selectedTableType.StageId) && type.GameType.Equals(GameType.Omaha));

            UpdateGameTypeToggleButton();
            SetTableName(ManageObjectFacade.LobbyViewModel.SelectedTableType);
            SetTableTypeStakeInformation(ManageObjectFacade.LobbyViewModel.SelectedTableType);
            // A game type other than Holdem or Omaha maps to Max, which SetPreviewTable ignores,
            // so no preview is positioned.
            SetPreviewTable(GetPreviewTableType(ManageObjectFacade.LobbyViewModel.SelectedTableType.GameType));
        }

        public override void Hide()
        {
            base.Hide();
            // Null entries are skipped, so a preview whose prefab lacked the component does not
            // stop the others from being cleared.
            foreach (var pair in _previewTableContainer)
            {
                var Preview = pair.Value;
                if (Preview == null)
                {
                    continue;
                }
                Preview.Clear();
            }
        }

        private void Initialize_PreviewTable()
        {
            // Loads enum values 0 and 1; the enum value also sets each panel's horizontal slot in
            // AddPreviewTable.
            for (int i = 0; i < 2; i++)
            {
                if (_previewTableContainer.ContainsKey((PreviewTableType)i))
                {
                    continue;
                }
                AddPreviewTable((PreviewTableType)i);
            }
        }

        private void AddPreviewTable(PreviewTableType type)
        {
            if (_previewTableContainer.ContainsKey(type))
            {
                Debug.Log($"Already Loaded PreviewTable!! - Type : {type}");
                return;
            }

            // The prefab path is the base path plus the enum name. For example, HoldemDetail gives
            // "UI/Popup/Lobby/SubPageCashGameHoldemDetail".
            var resource = ResourcesLoadExtensions.Load($"{_resourcesLoadPath}{type}") as GameObject;
            if (resource == null)
            {
                Debug.Log($"Invalid PreviewTable Resource!! - Path : {$"{_resourcesLoadPath}{type}"}");
                return;
            }
            var obj = Instantiate(resource);

            var rectTr = obj.GetComponent<RectTransform>();
            if (rectTr != null)
            {
                rectTr.SetParent(Viewer);
                rectTr.localScale = Vector3.one;
                rectTr.localPosition = Vector3.zero;
                // Each panel sits one Viewer width to the right per enum index. For example, with
                // width 800, index 0 is at x 0 and index 1 is at x 800.
                rectTr.anchoredPosition = new Vector2(Viewer.rect.width * (int)type, 0);
            }

            var preview = obj.GetComponent<SubPageCashGameDetailPreviewBase>();
            if (preview != null)
            {
                preview.Initialize();
            }

            // The entry is added even when preview is null, so ContainsKey checks elsewhere still
            // succeed for this type.
            _previewTableContainer.Add(type, preview);
        }

        //해당 타입 검색하여 표시하기(키 컨테이너 숨기기)
        private void SetPreviewTable(PreviewTableType type)
        {
            if (type.Equals(PreviewTableType.Max))
            {
                return;
            }
            if (!_previewTableContainer.ContainsKey(type))
            {
                Debug.Log($"Invalid PreviewTable!! - Type : {type}");
                return;
            }

            // Exactly one panel is shown and every other panel is hidden, with no animation.
            foreach (var pair in _previewTableContainer)
            {
                if (pair.Key.Equals(type))
                {
                    pair.Value.Show();
                }
                else
                {
                    pair.Value.Hide();
                }
            }

            _currentPreviewTableType = type;
            // Shifts the strip left by one width per index so the chosen panel lands at the
            // origin. For example, index 1 with width 800 gives x -800.
            Viewer.anchoredPosition = new Vector2(-Viewer.rect.width * (int)_currentPreviewTableType, 0);


            // Setting isOn raises the toggle's observable, whose handler returns early because
            // _currentPreviewTableType already matches.
            if (_currentPreviewTableType.Equals(PreviewTableType.HoldemDetail))
            {
                HoldemToggle.isOn = true;
            }

            if (_currentPreviewTableType.Equals(PreviewTableType.OmahaDetail))
            {
                OmahaToggle.isOn = true;
            }
        }

        //테이블 이름 갱신
        private void SetTableName(TableType tableType)
        {
            if (LevelBoardText == null)
            {
                return;
            }

            if (tableType == null)
            {
                LevelBoardText.text = string.Empty;
                return;
            }

            LevelBoardText.text = tableType.Name;
        }

        //테이블 스테이크 정보
        private void SetTableTypeStakeInformation(TableType tableType)
        {
            // A null table type hides the whole blind and buy-in group rather than leaving stale
            // values.
            if (tableType == null)
            {
                TableTypeStakeParent.SetActive(false);
                return;
            }

            TableTypeStakeParent.SetActive(true);
            BlindText.text = SupportCashGame.GetBlindText(tableType.Stake);
            BuyinText.text = SupportCashGame.GetBuyinText(tableType.Stake);

            // Game types other than Holdem and Omaha leave the title colours as they were.
            switch (tableType.GameType)
            {
                case GameType.Holdem:
                    BlindTitleImage.color = HoldemTableTypeStakeColor;
                    BuyinTitleImage.color = HoldemTableTypeStakeColor;
                    break;
                case GameType.Omaha:
                    //Bet Info Color Update
                    BlindTitleImage.color = OmahaTableTypeStakeColor;
                    BuyinTitleImage.color = OmahaTableTypeStakeColor;
                    break;
            }
        }

        //해당 타입 검색하여 이동하기(키 컨테이너 숨기기)
        private void MovePreviewTable(PreviewTableType type)
        {
            if (type.Equals(PreviewTableType.Max))
            {
                return;
            }
            if (!_previewTableContainer.ContainsKey(type))
            {
                Debug.Log($"Invalid PreviewTable!! - Type : {type}");
                return;
            }
            // Moving to the panel already shown does nothing, which also avoids restarting the
            // tween.
            if (_currentPreviewTableType.Equals(type))
            {
                return;
            }

            // Stops any slide still running on Viewer so the new one starts from the computed
            // position.
            TweenUtil.Stop(Viewer.gameObject, false);

            // The end point is from + to = -width * type, the same position SetPreviewTable uses.
            // For example, width 800 from index 0 to 1 gives count -1, from 0, to -800, end -800.
            var count = (int)_currentPreviewTableType - (int)type;
            var from = -(Viewer.rect.width * (int)_currentPreviewTableType);
            var to = Viewer.rect.width * count;

            //hide진행 할 뷰
            var hideType = _currentPreviewTableType;
            //show할 뷰 설정
            _currentPreviewTableType = type;

            // The target is shown before the slide so it is visible while moving in; the old panel
            // is hidden only in the completion callback.
            _previewTableContainer[type].Show();

            TweenUtil.MoveLocalToLocal(Viewer.gameObject, new Vector3(from, 0, 0), new Vector3(from + to, 0, 0), 0, 0, iTween.EaseType.easeOutExpo).SetCallback(() =>
            {
                if (_previewTableContainer.ContainsKey(hideType))
                {
                    _previewTableContainer[hideType].Hide();
                }
            });
        }


        //키 컨테이너 갱신(게임 상세보기 현재 뷰)
        private void UpdatePreviewTable(PreviewTableType type, TableType tableType)
        {
            // Max or a null table type is ignored, so there is no update without both a real panel
            // and data.
            if (type.Equals(PreviewTableType.Max) || tableType == null)
            {
                return;
            }
            if (!_previewTableContainer.ContainsKey(type))
            {
                return;
            }

            _previewTableContainer[type].UpdateTableType(tableType);
        }

        private PreviewTableType GetPreviewTableType(GameType type)
        {
            switch (type)
            {
                case GameType.Holdem:
                    return PreviewTableType.HoldemDetail;
                case GameType.Omaha:
                    return PreviewTableType.OmahaDetail;

                default:
                    // Max serves as the "no panel" result; SetPreviewTable, MovePreviewTable and
                    // UpdatePreviewTable all return early on it.
                    return PreviewTableType.Max;
            }
        }

        private void UpdateGameTypeToggleButton()
        {
            // A toggle is visible only when its game exists for the stage and has the Auto join
            // type.
            HoldemToggle.gameObject.SetActive(_holdemTableType != null && _holdemTableType.JoinType.Equals(JoinGameType.Auto));
            OmahaToggle.gameObject.SetActive(_omahaTableType != null && _omahaTableType.JoinType.Equals(JoinGameType.Auto));
        }
    }

}
