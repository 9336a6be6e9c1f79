/*
 * Builds the PC table menu's left strip: the sit-out and straddle toggles, the auto-play swap
 * toggle and the hand-history button, each of which publishes a GameTableMenuEvent. Awake
 * registers the components, wires the publishers and clears the menu. The table, private-table and
 * tourney overloads choose which entries to add. The local-player overload keeps the toggles in
 * step with the player's sit-out and straddle state. The table-action overload locks sit-out once
 * the kick-out countdown reaches one minute or less. The per-player and per-action subscriptions
 * sit in disposable sets that are rebuilt on each update.
 */
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.TableData;
using System;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Tourney;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class GameTableMenuLeftViewPC : GameTableMenuViewBase
    {
        //--------------------------------
        // Serialize Field
        //--------------------------------
        public Toggle SitoutToggle;
        public Toggle StraddleToggle;
        public SwapToggle AutoPlay;
        public Button HandHistory;
        public GameObject LowerMenuObject;

        //--------------------------------
        // Unity method
        //--------------------------------
        void Awake()
        {              
            // The auto-play value is sent with the event, so listeners receive the new on or off
            // state and not just a click.
            AutoPlay.onValueChanged.AsObservable()
                                   .Subscribe(isAutoPlay =>
                                     {
                                         MessageBroker.Publish(new GameTableMenuEvent(MenuType.AutoPlay, isAutoPlay));
                                     });

            // Sit-out and straddle are each registered under both a MenuType and a FeatureTypes
            // key, so either kind of key reaches the same toggle.
            _componentsByMenu.Add(MenuType.Sitout, SitoutToggle);
            _componentsByMenu.Add(FeatureTypes.Sitout, SitoutToggle);

            _componentsByMenu.Add(MenuType.Straddle, StraddleToggle);
            _componentsByMenu.Add(FeatureTypes.Straddle, StraddleToggle);

            _componentsByMenu.Add(MenuType.HandHistory, HandHistory);

            SitoutToggle.onValueChanged.AsObservable()
                                       .Subscribe(isSitOut =>
                                        {
                                            MessageBroker.Publish(new GameTableMenuEvent(MenuType.Sitout, isSitOut));
                                        })
                                       .AddTo(this.gameObject);

            StraddleToggle.onValueChanged.AsObservable()
                                         .Subscribe(isStraddle =>
                                        {
                                            MessageBroker.Publish(new GameTableMenuEvent(MenuType.Straddle, isStraddle));
                                        })
                                         .AddTo(this.gameObject);

            HandHistory.onClick.AsObservable()
                               .Subscribe(_ =>
                                {
                                    MessageBroker.Publish(new GameTableMenuEvent(MenuType.HandHistory));
                                })
                               .AddTo(this.gameObject);

            // Clearing happens after registration so every entry starts in the same state. The
            // auto-play visibility is set afterwards, so clearing does not affect it.
            ClearMenu();

            // 라이브인 경우 AutoPlay는 비활성화한다.
            AutoPlay.gameObject.SetActive(!ServiceProvider.Instance.IsLive);
        }

        public override void Initialize() { }
        //--------------------------------
        // Custom method
        //--------------------------------
        public override void UpdateTableMenu(TableViewModel tableViewModel)
        {
            if (tableViewModel == null)
            {
                return;
            }

            // A tourney gets only HandHistory. A non-tourney table gets Straddle and HandHistory
            // unless IsDumpTable is true, in which case nothing is added here.
            if (tableViewModel.IsTourney)
            {
                AddMenu(MenuType.HandHistory);
            }
            else if (!tableViewModel.IsDumpTable)
            {
                AddMenu(MenuType.Straddle, MenuType.HandHistory);
            }
        }

        public override void UpdateTableMenu(PrivateTableViewModel privateTableViewModel)
        {
            if (privateTableViewModel == null)
            {
                return;
            }

            AddMenu(MenuType.Straddle, MenuType.Sitout, MenuType.HandHistory);
        }

        public override void UpdateTableMenu(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            AddMenu(MenuType.Sitout);
        }

        /// <summary>
        /// Both view models are needed before anything is bound. A null player resets the strip,
        /// and a null table leaves the subscriptions disposed and nothing bound.
        /// </summary>
        public override void UpdateTableMenu(TablePlayerViewModel localPlayerViewModel, TableViewModel tableViewModel = null)
        {
            // Old subscriptions are dropped first, so a previous player's changes can no longer
            // move these toggles.
            DisposeLocalPlayerViewModel();
            _localTablePlayerViewModelDisposable = new CompositeDisposable();

            if (localPlayerViewModel == null)                           // local player viewmodel이 결정되지 않은 경우 return
            {
                // Setting isOn raises onValueChanged when the value changes, so turning a toggle
                // off here also publishes the Sitout or Straddle event with false through the
                // Awake subscriptions.
                StraddleToggle.isOn = false;
                SitoutToggle.isOn = false;

                if (LowerMenuObject != null)
                {
                    LowerMenuObject.SetActive(false);
                }
                return;
            }

            if (tableViewModel == null)
            {
                return;
            }

            LowerMenuObject.SetActive(true);
            localPlayerViewModel.IsSitOut.ObserveEveryValueChanged(v => v.Value)
                                         .Subscribe(isSitOut =>
                                         {
                                             SitoutToggle.isOn = isSitOut == true;
                                             // Sit-out can be used when the player is already
                                             // sitting out or the table is a tourney or private.
                                             // For example, a seated player at a public cash table
                                             // gets false, so the toggle is locked.
                                             var interactable = localPlayerViewModel.IsPlayerSitOut || tableViewModel.IsTourney || tableViewModel.IsPrivate;
                                             SitoutToggle.interactable = interactable;
                                         })
                                         .AddTo(_localTablePlayerViewModelDisposable);

            localPlayerViewModel.IsStraddle.ObserveEveryValueChanged(v => v.Value)   // straddle 변경된 상태를 event로 publish
                                           .Subscribe(isStraddle =>
                                           {
                                               StraddleToggle.isOn = isStraddle;
                                               MessageBroker.Publish(new GameTableMenuEvent(MenuType.Straddle, isStraddle));
                                           })
                                           .AddTo(_localTablePlayerViewModelDisposable);
        }

        /// <summary>
        /// The base call comes first, and only then is the countdown subscription added to
        /// _tableActionViewModelDisposable.
        /// </summary>
        public override void UpdateTableMenu(TableActionViewModel tableActionViewModel)
        {
            base.UpdateTableMenu(tableActionViewModel);

            if (tableActionViewModel == null)
            {
                return;
            }

            tableActionViewModel.KickOutRemainingSeconds
                                .ObserveEveryValueChanged(v => v.Value)
                                .Subscribe(seconds =>
                                {
                                    // Sit-out is usable only while more than 60 seconds remain: 61
                                    // unlocks it and 60 locks it. Each countdown change overwrites
                                    // the interactable state set by the IsSitOut subscription
                                    // above.
                                    SitoutToggle.interactable = (seconds > 60);
                                })
                                .AddTo(_tableActionViewModelDisposable);
        }
    }
}
