/*
 * Builds the PC table menu's centre strip: the emoticon, add-chip, rebuy and add-on buttons, which
 * it publishes as GameTableMenuEvent messages when clicked. Awake registers each button's
 * transform in _componentsByMenu under its MenuType and ties each click subscription to this
 * GameObject. The UpdateTableMenu overloads then decide which entries apply. Cash and private
 * tables get Emoticon, plus AddChip for public or private games. Tourneys watch the local tourney
 * player and set Rebuy and AddOn from the tourney's flags.
 */
using Assets.TableData;
using System;

using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class GameTableMenuCenterViewPC : GameTableMenuViewBase
    {
        //--------------------------------
        // Serialize Field
        //--------------------------------
        public Button EmoticonButton;
        public Button AddOnButton;
        public Button AddChipButton;
        public Button RebuyButton;

        public Transform Emoticon;
        public Transform AddOn;
        public Transform AddChip;
        public Transform Rebuy;

        //--------------------------------
        // Unity method
        //--------------------------------
        void Awake()
        {
            // Each transform must be registered before ClearMenu runs at the end of Awake, so that
            // every entry starts from the same cleared state.
            _componentsByMenu.Add(MenuType.Emoticon, Emoticon);

            // AddTo(this.gameObject) disposes the click subscription when this GameObject is
            // destroyed, so no handler outlives the view.
            EmoticonButton.onClick.AsObservable()
                                  .Subscribe(_ =>
                                    {
                                        MessageBroker.Publish(new GameTableMenuEvent(MenuType.Emoticon));
                                    })
                                  .AddTo(this.gameObject);

            _componentsByMenu.Add(MenuType.AddChip, AddChip);

            AddChipButton.onClick.AsObservable()
                                  .Subscribe(_ =>
                                  {
                                      MessageBroker.Publish(new GameTableMenuEvent(MenuType.AddChip));
                                  })
                                  .AddTo(this.gameObject);


            _componentsByMenu.Add(MenuType.Rebuy, Rebuy);
            _componentsByMenu.Add(MenuType.AddOn, AddOn);

            RebuyButton.onClick.AsObservable()
                               .Subscribe(_ =>
                                {
                                    MessageBroker.Publish(new GameTableMenuEvent(MenuType.Rebuy));
                                })
                               .AddTo(this.gameObject);

            AddOnButton.onClick.AsObservable()
                               .Subscribe(_ =>
                                {
                                    MessageBroker.Publish(new GameTableMenuEvent(MenuType.AddOn));
                                })
                               .AddTo(this.gameObject);

            // Runs only after all four entries are registered, so each of them is covered.
            ClearMenu();
        }

        public override void Initialize()
        {

        }
        //--------------------------------
        // Custom method
        //--------------------------------
        public override void UpdateTableMenu(GameDataModels.Table.TableViewModel tableViewModel)
        {
            if (tableViewModel == null)
            {
                return;
            }

            // Emoticon is requested for every non-null table; AddChip is added only when
            // IsPublicGame or IsPrivate is true, so a table with both false shows Emoticon alone.
            AddMenu(MenuType.Emoticon);
            if (tableViewModel.IsPublicGame || tableViewModel.IsPrivate)
                AddMenu(MenuType.AddChip);
        }

        public override void UpdateTableMenu(GameDataModels.PrivateTable.PrivateTableViewModel privateTableViewModel)
        {
            if (privateTableViewModel == null)
            {
                return;
            }
        }

        /// <summary>
        /// Per-player menu state is rebuilt each time the local tourney player changes, by calling
        /// the private overload below.
        /// </summary>
        public override void UpdateTableMenu(GameDataModels.Tourney.TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            // Disposing first drops every subscription made for the previous tourney, including
            // the RebuyAllInTrigger watchers, before a fresh CompositeDisposable collects the new
            // ones.
            DisposeTourneyViewModel();
            _tourneyViewModelDisposable = new CompositeDisposable();

            // ObserveEveryValueChanged polls the value each frame and emits its current value and
            // then each change, so the private overload runs at once and again whenever the local
            // player is replaced.
            tourneyViewModel.LocalTourneyPlayer
                            .ObserveEveryValueChanged(v => v.Value)
                            .Subscribe(tourneyPlayerViewModel =>
                            {
                                UpdateTableMenu(tourneyViewModel, tourneyPlayerViewModel);
                            })
                            .AddTo(_tourneyViewModelDisposable);
        }

        /// <summary>
        /// Only shows or hides the whole centre strip: it is hidden while there is no local player.
        /// tableViewModel is not read.
        /// </summary>
        public override void UpdateTableMenu(GameDataModels.Table.TablePlayerViewModel localPlayerViewModel, GameDataModels.Table.TableViewModel tableViewModel = null)
        {
            if (localPlayerViewModel == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returns early while the local player is still null, so Rebuy and AddOn stay as they were
        /// until a player appears.
        /// </summary>
        private void UpdateTableMenu(GameDataModels.Tourney.TourneyViewModel tourneyViewModel, GameDataModels.Tourney.TourneyPlayerViewModel tourneyPlayerViewModel)
        {
            if (tourneyViewModel == null || tourneyPlayerViewModel == null)
                return;

            // MenuFlag is given each tourney flag directly, so a tourney with rebuy but no add-on
            // passes true for Rebuy and false for AddOn.
            MenuFlag(MenuType.Rebuy, tourneyViewModel.IsRebuyTourney);
            MenuFlag(MenuType.AddOn, tourneyViewModel.IsAddOnTourney);

            if (tourneyViewModel.IsRebuyTourney)
            {
                // When the rebuy-all-in trigger turns true, the code publishes the same Rebuy
                // event as clicking RebuyButton. False values are filtered out. The subscription
                // joins _tourneyViewModelDisposable, so it lasts until the next tourney update
                // disposes that set.
                tourneyPlayerViewModel.RebuyAllInTrigger
                                      .ObserveEveryValueChanged(v => v.Value)
                                      .Where(x => x == true)
                                      .Subscribe(isTriggered =>
                                      {
                                          MessageBroker.Publish(new GameTableMenuEvent(MenuType.Rebuy));
                                      })
                                      .AddTo(_tourneyViewModelDisposable);
            }

        }
    }
}
