/*
 * Keeps a tourney's register, unregister and take-seat buttons in step with one TourneyViewModel,
 * and sends every click to one handler that acts on the tourney's current entry status. SetData
 * binds the model: it replaces earlier subscriptions, polls once a second while the object is
 * active in the hierarchy, and watches four reactive values, all of which call UpdateButton.
 * UpdateButton and the click handler branch on the same status and participation checks, so the
 * button on screen matches what a click does. Clicks do nothing until SetData has bound a model.
 */
using UnityEngine;
using Assets.Scripts.GameDataModels.Tourney;
using UnityEngine.UI;
using UniRx;
using Norsatix.Services.Protocol;
using Assets.Scripts.ManageObject;
using System;
using Assets.TableData;
using Assets.Scripts.Services;
using Assets.Scripts.Platform;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class TourneyRegistrationView : MonoBehaviour
    {
        /// <summary>
        /// Tells which screen hosts the view. It matters only for take-seat visibility while the
        /// tourney is Running, and None matches no case there, so that button's state is left as it
        /// was.
        /// </summary>
        public enum OwnerType
        {
            None,
            TounreyList,
            TounreyLobby
        }
        public Button RegistrationButton;
        public Button UnregistrationButton;
        public Button TakeSeatButton;

        /// <summary>
        /// Holds the subscriptions made by the latest SetData call, so the next SetData or
        /// OnDestroy can drop them together.
        /// </summary>
        private CompositeDisposable _disposable;
        /// <summary>
        /// Assigned at the end of SetData and read only when a button is clicked, so a click before
        /// any SetData reaches the handler with null and returns.
        /// </summary>
        private TourneyViewModel _tourneyViewModel;
        private OwnerType _viewOwnerType;

        /// <summary>
        /// All three buttons share OnTourneyRegistration, which picks the action from the model's
        /// state rather than from the button pressed. The subscriptions are bound to the GameObject
        /// and end when it is destroyed.
        /// </summary>
        private void Awake()
        {
            // Each button is optional. An unassigned one is skipped here and in every show or hide
            // below.
            if (RegistrationButton != null)
            {
                RegistrationButton.onClick.AsObservable().Subscribe(_ =>
                {
                    OnTourneyRegistration(_tourneyViewModel);
                }).AddTo(this.gameObject);
            }

            if (UnregistrationButton != null)
            {
                UnregistrationButton.onClick.AsObservable().Subscribe(_ =>
                {
                    OnTourneyRegistration(_tourneyViewModel);
                }).AddTo(this.gameObject);
            }

            if (TakeSeatButton != null)
            {
                TakeSeatButton.onClick.AsObservable().Subscribe(_ =>
                {
                    OnTourneyRegistration(_tourneyViewModel);
                }).AddTo(this.gameObject); ;
            }
        }

        private void OnDestroy()
        {
            Dispose();
        }

        /// <summary>
        /// Binds a model and the host screen. Calling it again replaces the earlier bindings.
        /// </summary>
        public void SetData(TourneyViewModel tourneyViewModel, OwnerType type)
        {
            // A null model keeps the previous model, owner type and subscriptions in place.
            if (tourneyViewModel == null)
            {
                return;
            }

            // Disposing first keeps an earlier model's watchers from going on to drive these
            // buttons.
            Dispose();
            _disposable = new CompositeDisposable();
            // Polling also catches inputs that no watcher covers, such as LocalTourneyPlayer and
            // whether the table is open in MultiTableManager. The Where filter skips ticks while
            // the object is hidden.
            _disposable.Add(Observable.Where(Observable.Interval(TimeSpan.FromSeconds(1)), _ => this.gameObject.activeInHierarchy).Subscribe(_ =>
            {
                UpdateButton(tourneyViewModel);
            }).AddTo(this.gameObject));

            // ObserveEveryValueChanged checks the value each frame and also emits the current
            // value, so the buttons are set right after binding.
            tourneyViewModel.CanRegister.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                UpdateButton(tourneyViewModel);
            }).AddTo(_disposable);

            tourneyViewModel.IsDroppedOut.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                UpdateButton(tourneyViewModel);
            }).AddTo(_disposable);

            tourneyViewModel.IsRegistered.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                UpdateButton(tourneyViewModel);
            }).AddTo(_disposable);

            tourneyViewModel.TourneyEntryStatus.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                UpdateButton(tourneyViewModel);
            }).AddTo(_disposable);

            // Stored only after the subscriptions exist. The lambdas above capture the parameter,
            // not these fields.
            _tourneyViewModel = tourneyViewModel;
            _viewOwnerType = type;
        }

        /// <summary>
        /// Setting the field to null makes a second call a no-op, for example SetData followed by
        /// OnDestroy.
        /// </summary>
        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private void UpdateButton(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                DisableButton();
                return;
            }

            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                // During registration, exactly one of register or unregister shows, chosen by
                // IsRegistered, and take-seat stays hidden.
                case TourneyEntryStatus.RegistrationStarted:
                    if(RegistrationButton != null)
                    {
                        RegistrationButton.gameObject.SetActive(!tourneyViewModel.IsRegistered.Value);
                    }

                    if (UnregistrationButton != null)
                    {
                        UnregistrationButton.gameObject.SetActive(tourneyViewModel.IsRegistered.Value);
                    }

                    if (TakeSeatButton != null)
                    {
                        TakeSeatButton.gameObject.SetActive(false);
                    }
                    break;

                case TourneyEntryStatus.Running:
                    // Called before LocalTourneyPlayer is read, so the participation check below
                    // uses a refreshed value. A player counts as taking part if registered or if a
                    // LocalTourneyPlayer exists.
                    tourneyViewModel.UpdateLocalTourneyPlayer();
                    if (tourneyViewModel.IsRegistered.Value || tourneyViewModel.LocalTourneyPlayer.Value != null)
                    {
                        if (tourneyViewModel.IsDroppedOut.Value)
                        {
                            DisableButton();
                        }
                        else
                        {
                            // The hero's current table. Without one there is nowhere to sit, so
                            // every button is hidden.
                            var playingTable = tourneyViewModel.GetPlayingTable(ManageObjectFacade.HeroModel.UserId);
                            if(playingTable == null)
                            {
                                DisableButton();
                            }
                            else
                            {
                                if(RegistrationButton != null)
                                {
                                    RegistrationButton.gameObject.SetActive(false);
                                }

                                if(UnregistrationButton != null)
                                {
                                    UnregistrationButton.gameObject.SetActive(false);
                                }

                                if(TakeSeatButton != null)
                                {
                                    switch(_viewOwnerType)
                                    {
                                        case OwnerType.TounreyList:
                                            TakeSeatButton.gameObject.SetActive(true);
                                            break;

                                        // In the lobby, take-seat shows only while no table with
                                        // this id is open in MultiTableManager. For example, if
                                        // that table is already open, isTableExist is true and the
                                        // button hides. From the list it always shows.
                                        case OwnerType.TounreyLobby:
                                            bool isTableExist = ManageObjectFacade.MultiTableManager.FindTableByTableId(playingTable.Id) != null;
                                            TakeSeatButton.gameObject.SetActive(!isTableExist);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    else if (tourneyViewModel.CanRegister.Value)
                    {
                        // Not taking part but still able to register while Running: only the
                        // register button shows.
                        if (RegistrationButton != null)
                        {
                            RegistrationButton.gameObject.SetActive(true);
                        }

                        if (UnregistrationButton != null)
                        {
                            UnregistrationButton.gameObject.SetActive(false);
                        }

                        if (TakeSeatButton != null)
                        {
                            TakeSeatButton.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        DisableButton();
                    }
                    break;

                // Any other status hides every button.
                default:
                    DisableButton();
                    break;
            }
        }

        /// <summary>
        /// Shared click handler. In REGISTRATION, a registered player sends the unregister request
        /// at once with no popup, and anyone else gets the register popup. In PLAYING, a player
        /// taking part (registered, or with a known LocalTourneyPlayer) who has not dropped out
        /// takes a seat; anyone else with CanRegister gets the register popup. Other statuses do
        /// nothing.
        /// </summary>
        private void OnTourneyRegistration(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.RegistrationStarted:
                    if (tourneyViewModel.IsRegistered.Value)
                    {
                        SocketClientProtocolSender.Instance.UnregisterTourneyEntry(tourneyViewModel.TourneyId);
                    }
                    else
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyRegister, tourneyViewModel);
                    }
                    break;

                case TourneyEntryStatus.Running:
                    // Unlike UpdateButton, this does not refresh LocalTourneyPlayer, so it uses
                    // the value from the last UpdateButton run.
                    if (tourneyViewModel.IsRegistered.Value || tourneyViewModel.LocalTourneyPlayer.Value != null)
                    {
                        if (!tourneyViewModel.IsDroppedOut.Value)
                        {
                            // takeSeat
                            var playingTable = tourneyViewModel.GetPlayingTable(ManageObjectFacade.HeroModel.UserId);
                            // A take-seat click with no current table does nothing.
                            if(playingTable == null)
                            {
                                return;
                            }

                            ClientGameTable table = ManageObjectFacade.MultiTableManager.FindTableByTableId(playingTable.Id);
                            if (table == null)
                            {
                                // Table not open yet: if tourney tables are already waiting, this
                                // tourney is handed to CheckWaitTouney instead of adding another
                                // join request.
                                if(ManageObjectFacade.MultiTableManager.TableWaitTourney.Count > 0)
                                {
                                    ManageObjectFacade.MultiTableManager.CheckWaitTouney(tourneyViewModel.TourneyId);
                                }
                                else
                                {
                                    // A new tourney join request, named after the tourney, with
                                    // IsTourneyStart and IsImmigration both false.
                                    var tableJoinRequestItem = new TableJoinRequesetItem();
                                    tableJoinRequestItem.TableName = tourneyViewModel.TourneyName;
                                    tableJoinRequestItem.TourneyId = tourneyViewModel.TourneyId;
                                    tableJoinRequestItem.TableForLobby = playingTable.TableForLobby;
                                    tableJoinRequestItem.IsTourneyStart = false;
                                    tableJoinRequestItem.IsImmigration = false;

                                    // The host name is resolved through DNS into an address string
                                    // here, while the port is copied unchanged.
                                    tableJoinRequestItem.IpAddress = NetworkHelper.GetIPEndPointByDns(playingTable.ServiceConnectInfo.HostUrl, playingTable.ServiceConnectInfo.HostPort).Address.ToString();
                                    tableJoinRequestItem.Port = playingTable.ServiceConnectInfo.HostPort;
                                    tableJoinRequestItem.JoinGameType = JoinGameType.Tourney;


                                    ManageObjectFacade.MultiTableManager.AddNewTableJoinRequest(tableJoinRequestItem);
                                }
                            }
                            else
                            {
                                // Table already open: the tourney info popup closes, and the flow
                                // moves to GameTableMain only when it is not already there, before
                                // that table is shown.
                                ManageObjectFacade.PopupManager.Hide(PopupStyle.TourneyInfo);
                                if(ManageObjectFacade.FlowManager.CurStyle != PopupStyle.GameTableMain)
                                {
                                    ManageObjectFacade.FlowManager.Change(PopupStyle.GameTableMain);
                                }
                                ManageObjectFacade.MultiTableManager.ShowTableByTableIndex(table.TableIndex, false);
                            }
                        }
                    }
                    else if (tourneyViewModel.CanRegister.Value)
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyRegister, tourneyViewModel);
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides every assigned button. It is used for a null model, unknown statuses, players who
        /// dropped out, players without a table and players who may not register.
        /// </summary>
        private void DisableButton()
        {
            if (RegistrationButton != null)
            {
                RegistrationButton.gameObject.SetActive(false);
            }

            if (UnregistrationButton != null)
            {
                UnregistrationButton.gameObject.SetActive(false);
            }

            if (TakeSeatButton != null)
            {
                TakeSeatButton.gameObject.SetActive(false);
            }
        }
    }
}
