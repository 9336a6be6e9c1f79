/*
 * Connects a poker table's action buttons, emoticon panel, shout-out button and sit-in controls to
 * the table view models and to the protocol sender. Awake wires button events into
 * _buttonBindDisposer, and Start wires view-model observers into _viewModelBindDisposer. Each
 * change of local player rebinds a third group held in _localPlayerDisposable. Button clicks
 * become ActionType values passed to SendAction, or calls on TableProtocolSender. Turn and
 * visibility changes in TableActionViewModel drive UpdateAction, which shows or hides the buttons.
 * Many branches split between the TwoacePc build, which uses a raise bar and an emoticon panel
 * without a slide, and other builds, which slide the table and offer voice recording.
 */
namespace Assets.TableData
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Assets.Scripts.Common;
	using Assets.Scripts.GameDataModels;
	using Assets.Scripts.GameDataModels.PrivateTable;
	using Assets.Scripts.GameDataModels.Table;
	using Assets.Scripts.ManageObject;
	using Assets.Scripts.PrefabsSource;
	using Assets.Scripts.Services;
	using Assets.Scripts.TableUI;
	using Assets.Scripts.UI;
	using Assets.Scripts.UI.Popup;
	using Assets.Scripts.UI.Popup.GameTable;
	using Assets.Scripts.Util;
	using Assets.Scripts.Util.Display;
	using Weltador.Common;
	using Weltador.Holdem.Utility;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	/// <summary>
	/// The properties below are assigned from outside and must be non-null by the time Awake runs.
	/// Awake reads TableEnabled, EmoticonView and ActionButtonView, and Init reads
	/// TableActionViewModel.
	/// </summary>
	public class ClientGameTableActionMediator : MonoBehaviour
	{
		/// <summary>
		/// Invoked with an action type and an amount for every betting action this class makes. A
		/// fold passes the current BetAmount, or 0 from MultiTableActionFoldButton.
		/// </summary>
		public ClientGameTable.DoAction SendAction { get; set; }

		public TableActionViewModel TableActionViewModel { get; set; }

		public TableViewModel TableViewModel { get; set; }

		/// <summary>
		/// Holds null while the local user has no seat. BindLocalPlayerViewModel, OpenEmoticon and
		/// the DealMeIn filter all test for that.
		/// </summary>
		public ReactiveProperty<TablePlayerViewModel> LocalPlayerViewModel { get; set; }

		public List<TablePlayerViewModel> PlayerViewModels { get; set; }

		public PrivateTableViewModel PrivateTableViewModel { get; set; }

		public SocketClientProtocolTableSender TableProtocolSender { get; set; }

		public ReactiveProperty<bool> TableEnabled { get; set; }

		/// <summary>
		/// DealMeIn sets this with a forced notify, so a buy-in request is raised even when an
		/// equal value was set before.
		/// </summary>
		public ReactiveProperty<BuyInViewModel> BuyInViewModel { get; set; }

		/// <summary>
		/// RaiseBarOn picks the raise bar tint by table kind, testing public first, then private,
		/// then tourney. A table that is none of these keeps the bar's previous color.
		/// </summary>
		[SerializeField]
		public Color PublicChipColor = Color.white;

		[SerializeField]
		public Color PrivateChipColor = Color.white;

		[SerializeField]
		public Color TourneyChipColor = Color.white;

		public ClientGameTableActionButtonView ActionButtonView;

		public ClientGameTableEmoticonView EmoticonView;

		public RectTransform GameTableRectTransform;

		public GameTableScrollView TableScroll;

		public VoiceChatRecodingView VoiceChatRecodingView;

		/// <summary>
		/// Holds the subscriptions made in BindEventWithView. OnDestroy disposes it and sets it to
		/// null.
		/// </summary>
		private CompositeDisposable _buttonBindDisposer = new CompositeDisposable();

		/// <summary>
		/// Holds the view-model subscriptions. OnUnSubscribe disposes it and OnSubscribe builds a
		/// fresh one, so the two may be paired more than once.
		/// </summary>
		private CompositeDisposable _viewModelBindDisposer = new CompositeDisposable();

		/// <summary>
		/// Holds the sit-out watch for the current local player and is replaced each time
		/// LocalPlayerViewModel changes.
		/// </summary>
		private CompositeDisposable _localPlayerDisposable;

		/// <summary>
		/// Holds the per-frame slide of the table while the emoticon panel opens or closes. Every
		/// open and close ends the previous slide first, so only one runs at a time.
		/// </summary>
		private IDisposable _emoticonMoving;

		/// <summary>
		/// Holds the watch that stops a recording when its countdown reaches zero. It exists only
		/// while recording.
		/// </summary>
		private IDisposable _voiceChatTimerDisposer;

		/// <summary>
		/// Holds the ten-second timer that re-enables the shout-out button after a recording stops.
		/// </summary>
		private IDisposable _voiceChatReactiveTimerDisposer;

		public ClientGameTableActionMediator.DelegateOpenOrCloseEmoticon OpenOrCloseEmoticonDelegate;

		/// <summary>
		/// Buttons are wired before Init runs. So when Init sets WaitForBigBlindToggle.isOn, the
		/// toggle subscription writes the same value back to the view model, which leaves it
		/// unchanged.
		/// </summary>
		private void Awake()
		{
			this.BindEventWithView();
			this.Init();
			// On TwoacePc the raise bar's own callback goes to ActionRaiseButton. While the bar is
			// active, that call sends a Bet or a Raise with the bar's value instead of opening the
			// bar.
			if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.ActionButtonView.RaiseBar.ActionRaise = new RaiseBar.DelegateActionRaise(this.ActionRaiseButton);
			}
		}

		private void Start()
		{
			this.OnSubscribe();
		}

		/// <summary>
		/// Tears down in this order: subscriptions, then any running table slide (which also hides
		/// a closed panel), then the shout-out timer. Outside TwoacePc it then stops any recording,
		/// which also restores the sound-effect volume.
		/// </summary>
		private void OnDestroy()
		{
			this.Dispose();
			this.EmoticonMovingComplete();
			this.VoiceChatReactiveTimerDispose();
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.StopRecording();
			}
		}

		/// <summary>
		/// Each helper checks for null and then clears its field, so repeat calls do nothing.
		/// </summary>
		private void Dispose()
		{
			this.DisposeViewEvent();
			this.DisposeViewModel();
			this.DisposeLocalPlayer();
		}

		private void DisposeViewEvent()
		{
			if (this._buttonBindDisposer != null)
			{
				this._buttonBindDisposer.Dispose();
				this._buttonBindDisposer = null;
			}
		}

		private void DisposeViewModel()
		{
			if (this._viewModelBindDisposer != null)
			{
				this._viewModelBindDisposer.Dispose();
				this._viewModelBindDisposer = null;
			}
		}

		private void DisposeLocalPlayer()
		{
			if (this._localPlayerDisposable != null)
			{
				this._localPlayerDisposable.Dispose();
				this._localPlayerDisposable = null;
			}
		}

		/// <summary>
		/// BindEventWithViewModel disposes any earlier group first, so a second call does not
		/// double the subscriptions.
		/// </summary>
		public void OnSubscribe()
		{
			this.BindEventWithViewModel();
		}

		/// <summary>
		/// Drops only the view-model observers. The button subscriptions and the local-player
		/// sit-out watch stay live.
		/// </summary>
		public void OnUnSubscribe()
		{
			this.DisposeViewModel();
		}

		private void BindEventWithView()
		{
			this.DisposeViewEvent();
			this._buttonBindDisposer = new CompositeDisposable();
			// ObserveEveryValueChanged polls each frame. Take(1) makes EmoticonView.Init run only
			// the first time the table is enabled, including when it is already enabled at
			// binding.
			this.TableEnabled.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Where((bool b) => b).Take(1).Subscribe(delegate(bool _)
			{
				this.EmoticonView.Init();
			}).AddTo(this._buttonBindDisposer);
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				// Outside TwoacePc, every IsMoving emission closes the emoticon panel, whether the
				// value is true or false.
				this.TableScroll.IsMoving.Subscribe(delegate(bool _)
				{
					this.CloseEmoticon();
				}).AddTo(this._buttonBindDisposer);
			}
			// While the panel is open, a press on this object that hovers nothing inside
			// EmoticonView closes it. Presses inside the panel are left to the panel's own
			// handlers.
			EventExtentions.OnPointerDownAsObservable(this).Where((PointerEventData _) => this.EmoticonView.IsOpen).Subscribe(delegate(PointerEventData eventData)
			{
				if (!eventData.hovered.Any((GameObject o) => o.transform.IsChildOf(this.EmoticonView.transform)))
				{
					this.CloseEmoticon();
				}
			}).AddTo(this._buttonBindDisposer);
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.ActionButtonView.Emoji.OnPointerClickAsObservable().Subscribe(delegate(PointerEventData _)
				{
					if (this.EmoticonView.IsOpen)
					{
						this.CloseEmoticon();
					}
					else
					{
						this.OpenEmoticon();
					}
				}).AddTo(this._buttonBindDisposer);
			}
			// An emoticon pick arrives as a pair of ints, passed unchanged as the last two bubble
			// arguments along with the current game id, table id and user id. The panel closes
			// afterwards.
			this.EmoticonView.OnEmoticonClick.AsObservable().Subscribe(delegate(Pair<int, int> pair)
			{
				this.TableProtocolSender.SendBubbleMessage(this.TableViewModel.CurrentGameId.Value, this.TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId, BubbleMessageType.Emoticon, pair.Left, pair.Right);
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			this.ActionButtonView.DumpTableInvite.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.DumpTableInviteSearch, new object[]
				{
					this.TableProtocolSender,
					this.TableViewModel.TableForLobby
				});
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			this.ActionButtonView.ShowMuckButton.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				this.DoShowMuck();
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			// On TwoacePc the fold button is disabled right after the fold is sent.
			this.ActionButtonView.Fold.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				this.ActionFoldButton();
				this.CloseEmoticon();
				if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
				{
					this.TableActionViewModel.IsFoldButtonDisable.Value = true;
				}
			}).AddTo(this._buttonBindDisposer);
			this.ActionButtonView.Call.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				this.ActionCallButton();
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			// Check shares ActionCallButton with Call. That method picks Check or Call from the
			// visibility flags, not from which button was pressed.
			this.ActionButtonView.Check.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				this.ActionCallButton();
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			this.ActionButtonView.Raise.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				this.ActionRaiseButton();
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			this.ActionButtonView.AllIn.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				this.ActionAllinButton();
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			// The filter drops clicks unless a local player exists and is sitting out. This also
			// guarantees that the LocalPlayerViewModel.Value reads below are non-null.
			this.ActionButtonView.DealMeIn.onClick.AsObservable().Where((Unit _) => this.LocalPlayerViewModel.Value != null && this.LocalPlayerViewModel.Value.IsPlayerSitOut).Subscribe(delegate(Unit _)
			{
				// Clears the sit-out flag first: TourneySitOut in a tourney, otherwise
				// SitOutNextHand. A tourney needs nothing more, so it returns here.
				this.DoAutoActionFlag(this.TableViewModel.IsTourney ? AutoActionFlag.TourneySitOut : AutoActionFlag.SitOutNextHand, false);
				if (this.TableViewModel.IsTourney)
				{
					return;
				}
				// On a private table, a stack under two big blinds needs chips added before
				// sitting in. Example: with a big blind of 100, a stack of 150 takes this branch,
				// while a stack of 200 goes straight to DoSitin.
				if (this.TableViewModel.IsPrivate && this.PrivateTableViewModel != null && this.LocalPlayerViewModel.Value.Stack.Value < this.PrivateTableViewModel.Stake.BigBlind * 2L)
				{
					// With no member record, or member chips below the minimum buy-in, the
					// not-enough-balance alert shows and nothing else happens.
					if (this.PrivateTableViewModel.LocalMember.Value == null || this.PrivateTableViewModel.LocalMember.Value.MemberChips < this.PrivateTableViewModel.Stake.MinBuyIn)
					{
						SystemAlert.SetMessage("AlertLabel", "PrivateTableNotEnoughBalance", ButtonType.Ok).SetDialog(DialogType.Modal, base.gameObject);
						return;
					}
					long userBalance = this.PrivateTableViewModel.LocalMember.Value.MemberChips;
					if (userBalance >= this.PrivateTableViewModel.Stake.MinBuyIn)
					{
						long minValue = this.PrivateTableViewModel.Stake.MinBuyIn;
						// A private MaxBuyIn of -1 makes the limit the balance, never below the
						// minimum. Otherwise the limit is the smaller of TableViewModel's MaxBuyIn
						// and the balance. Example: min 1000, balance 5000 and -1 give 5000; a
						// TableViewModel cap of 3000 gives 3000.
						long maxValue = (this.PrivateTableViewModel.Stake.MaxBuyIn == -1L) ? Math.Max(minValue, userBalance) : Math.Min(this.TableViewModel.Stake.MaxBuyIn, userBalance);
						PopupBuyInRequest request = new PopupBuyInRequest
						{
							TableId = this.PrivateTableViewModel.Id,
							TableTypeId = this.PrivateTableViewModel.TableForLobby.TableType.Id,
							BuyinType = UIPopupBuyIn.BuyinType.AddChip,
							UserBalance = userBalance,
							MaxValue = maxValue,
							MinValue = minValue
						};
						// The buy-in popup is raised from outside through this property. The
						// request is of type AddChip, and DoSitin is not called on this path.
						this.BuyInViewModel.SetValueAndForceNotify(new BuyInViewModel
						{
							Request = request,
							TableSender = this.TableProtocolSender,
							TableViewModel = this.TableViewModel
						});
					}
					else
					{
						SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError.ErrorNotEnoughBalance), ButtonType.Ok).SetDialog(DialogType.Modal, base.gameObject);
					}
				}
				else
				{
					this.DoSitin(this.TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId);
					// Stays non-interactable until UpdateSitoutAction sets it back, so a second
					// click cannot send another sit-in.
					this.ActionButtonView.DealMeIn.interactable = false;
					this.CloseEmoticon();
				}
			}).AddTo(this._buttonBindDisposer);
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				// Press-and-hold recording: pointer down starts it and pointer up stops it.
				this.ActionButtonView.ShoutOut.OnPointerDownAsObservable().Subscribe(delegate(PointerEventData _)
				{
					this.StartRecording();
				}).AddTo(this._buttonBindDisposer);
				this.ActionButtonView.ShoutOut.OnPointerUpAsObservable().Subscribe(delegate(PointerEventData _)
				{
					this.StopRecording();
				}).AddTo(this._buttonBindDisposer);
			}
			else
			{
				// On TwoacePc the raise button's label follows the slider, formatted as virtual or
				// real currency in contracted form.
				this.ActionButtonView.RaiseBar.SliderValue.ObserveEveryValueChanged((ReactiveProperty<long> v) => v.Value).Subscribe(delegate(long value)
				{
					this.ActionButtonView.AmountText(this.ActionButtonView.Raise, this.TableViewModel.IsVirtualChip ? StringTableHelper.VirtualCurrencyFormatString(value, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(value, CurrencyFormat.Contraction));
				}).AddTo(this._buttonBindDisposer);
				// When only a call is possible, the bar's controls are made non-interactable.
				this.ActionButtonView.RaiseBar.OnlyCall.Subscribe(delegate(bool value)
				{
					this.ActionButtonView.RaiseBar.SetInteractable(!value);
				}).AddTo(this._buttonBindDisposer);
			}
			// Toggling on reserves a fold for the local player's next turn, and toggling off
			// clears it. UpdateAction reads ReservedAction when the turn comes. On TwoacePc during
			// a hand, the fold button is disabled and IsReservedFold is set to the opposite of the
			// toggle.
			this.ActionButtonView.ReserveFoldToggle.onValueChanged.AsObservable().Subscribe(delegate(bool isOn)
			{
				this.TableActionViewModel.ReservedAction = (isOn ? ActionType.Fold : ActionType.Unknown);
				if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc) && !this.TableViewModel.GameHoldemState.Value.Equals(GameHoldemState.None))
				{
					this.TableActionViewModel.IsFoldButtonDisable.Value = true;
					this.TableActionViewModel.IsReservedFold = !isOn;
				}
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
			// Only the view model is written here. The IsReserveWaitForBigBlind observer then
			// sends the WaitForBigBlind flag to the server.
			this.ActionButtonView.WaitForBigBlindToggle.onValueChanged.AsObservable().Subscribe(delegate(bool isOn)
			{
				this.TableActionViewModel.IsReserveWaitForBigBlind.Value = isOn;
				this.CloseEmoticon();
			}).AddTo(this._buttonBindDisposer);
		}

		private void BindEventWithViewModel()
		{
			this.DisposeViewModel();
			this._viewModelBindDisposer = new CompositeDisposable();
			// Every new local player, including null, goes to BindLocalPlayerViewModel.
			this.LocalPlayerViewModel.ObserveEveryValueChanged((ReactiveProperty<TablePlayerViewModel> v) => v.Value).Subscribe(this.BindLocalPlayerViewModel).AddTo(this._viewModelBindDisposer);
			// Both streams poll the same flag each frame. This one passes only true values.
			IObservable<bool> dumpTableStarted = this.TableViewModel.IsDumpTableStartd.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Where((bool value) => value);
			IObservable<bool> dumpTableEnded = this.TableViewModel.IsDumpTableStartd.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Skip(1).Where((bool value) => !value);
			// Buffer emits when the flag turns false after binding (the value seen at binding is
			// skipped: a table bound as it opens would be left at once). The guard plus
			// IsDumpTable decide whether the table is actually left.
			dumpTableStarted.Buffer(dumpTableEnded).Where((IList<bool> _) => this.TableViewModel.IsConnectTable.Value && !this.TableViewModel.TableId.Equals(Guid.Empty)).Subscribe(delegate(IList<bool> _)
			{
				this.LeaveDumpTableUser();
			}).AddTo(this._viewModelBindDisposer);
			// A new game id clears the reserve toggles. This also runs once at binding with the
			// current id.
			this.TableViewModel.CurrentGameId.ObserveEveryValueChanged((ReactiveProperty<uint> v) => v.Value).Subscribe(delegate(uint _)
			{
				this.ActionButtonView.ReserveReset();
			}).AddTo(this._viewModelBindDisposer);
			// Runs on each turn change. The reserve toggles show only when IsReserveActionShow is
			// set. With a turn player, the fold toggle follows ReserveActionStatus, and other
			// status values leave it as it is. UpdateAction gets true only when the turn player is
			// the local user.
			this.TableActionViewModel.CurrentTurnPlayer.ObserveEveryValueChanged((ReactiveProperty<TablePlayerViewModel> v) => v.Value).Subscribe(delegate(TablePlayerViewModel model)
			{
				if (this.TableActionViewModel.IsReserveActionShow)
				{
					this.ActionButtonView.ReserveActionToggles.SetActive(true);
					if (model != null)
					{
						switch (this.TableActionViewModel.ReserveActionStatus)
						{
						case ReserveActionStatus.Fold:
						case ReserveActionStatus.FoldToAnyBet:
							this.ActionButtonView.FoldToggleSet(true, this.TableActionViewModel.ReserveFoldButtonText);
							break;
						case ReserveActionStatus.Unknown:
							this.ActionButtonView.FoldToggleSet(false, null);
							break;
						}
					}
				}
				else
				{
					this.ActionButtonView.ReserveActionToggles.SetActive(false);
				}
				if (model != null)
				{
					this.UpdateAction(ManageObjectFacade.HeroModel.UserId.Equals(model.UserId.Value));
				}
				else
				{
					this.UpdateAction(false);
				}
			}).AddTo(this._viewModelBindDisposer);
			// A false LocalTurnToAct hides the action buttons through UpdateAction(false). True
			// values are filtered out here, because the turn-player observer above decides when
			// the buttons show.
			this.TableActionViewModel.LocalTurnToAct.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Where((bool x) => !x).Subscribe(this.UpdateAction).AddTo(this._viewModelBindDisposer);
			// These three flags map straight to SetActive on their buttons.
			this.TableActionViewModel.WaitForJoinActiveShow.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Subscribe(this.ActionButtonView.WaitForBigBlindToggle.gameObject.SetActive).AddTo(this._viewModelBindDisposer);
			this.TableActionViewModel.ShowMuckActiveShow.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Subscribe(this.ActionButtonView.ShowMuckButton.gameObject.SetActive).AddTo(this._viewModelBindDisposer);
			this.TableActionViewModel.DumpTableInviteShow.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Subscribe(this.ActionButtonView.DumpTableInvite.gameObject.SetActive).AddTo(this._viewModelBindDisposer);
			// Keeps the toggle in step with the view model. It sends a WaitForBigBlind add or
			// remove on every change, including the value present at binding.
			this.TableActionViewModel.IsReserveWaitForBigBlind.ObserveEveryValueChanged((ReactiveProperty<bool> v) => v.Value).Subscribe(delegate(bool isWaitForBigBlind)
			{
				this.ActionButtonView.WaitForBigBlindToggle.isOn = isWaitForBigBlind;
				this.DoAutoActionFlag(AutoActionFlag.WaitForBigBlind, isWaitForBigBlind);
			}).AddTo(this._viewModelBindDisposer);
		}

		/// <summary>
		/// Shows or hides the seated-only controls, then replaces the sit-out watch. With no local
		/// player it stops after clearing. Outside TwoacePc, a new seat re-enables the shout-out
		/// button and cancels any pending re-enable timer.
		/// </summary>
		private void BindLocalPlayerViewModel(TablePlayerViewModel localPlayerViewModel)
		{
			bool hasLocalPlayer = localPlayerViewModel != null;
			this.SeatInToggleSet(hasLocalPlayer);
			this.DisposeLocalPlayer();
			if (!hasLocalPlayer)
			{
				return;
			}
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.VoiceChatEnable();
			}
			this._localPlayerDisposable = new CompositeDisposable();
			// IsSitOut is nullable. Only true counts as sitting out, so null acts like false.
			ObserveExtensions.ObserveEveryValueChanged<ReactiveProperty<bool?>, bool?>(localPlayerViewModel.IsSitOut, (ReactiveProperty<bool?> v) => v.Value, FrameCountType.Update, false).Subscribe(delegate(bool? isSitout)
			{
				this.UpdateSitoutAction(isSitout == true);
			}).AddTo(this._localPlayerDisposable);
		}

		/// <summary>
		/// Tags the recorder with this table. Only if recording starts are this table's sound
		/// effects muted and the countdown view started, and the recording stops by itself once
		/// RemainingSeconds comes within 0.1 of zero. The emoticon panel closes in both cases.
		/// </summary>
		private void StartRecording()
		{
			VoiceChat.VoiceChatRecorder.Instance.TableId = this.TableViewModel.TableId;
			if (VoiceChat.VoiceChatRecorder.Instance.StartRecording())
			{
				ManageObjectFacade.SoundManager.GetGroup(this.TableViewModel.SoundGroupId).SoundEffectVolume = 0f;
				this.VoiceChatRecodingView.RecodeStart();
				this._voiceChatTimerDisposer = Observable.Where<float>(ObserveExtensions.ObserveEveryValueChanged<ReactiveProperty<float>, float>(this.VoiceChatRecodingView.RemainingSeconds, (ReactiveProperty<float> v) => v.Value, FrameCountType.Update, false), (float seconds) => Math.Abs(seconds) < 0.1).Subscribe(delegate(float seconds)
				{
					this.StopRecording();
				}).AddTo(this._buttonBindDisposer);
			}
			this.CloseEmoticon();
		}

		/// <summary>
		/// Restores the sound-effect volume from the saved options (1 when on, 0 when off), then
		/// stops the view and the recorder. It greys out the shout-out button for ten seconds
		/// through VoiceChatDisable(true). It runs on every pointer up and on destroy, whether or
		/// not a recording started.
		/// </summary>
		private void StopRecording()
		{
			ManageObjectFacade.SoundManager.GetGroup(this.TableViewModel.SoundGroupId).SoundEffectVolume = ((!ManageObjectFacade.LastSettingInfoModel.GameOption.SoundEffectOn) ? 0 : 1);
			this.VoiceChatRecodingView.RecodeStop();
			if (VoiceChat.VoiceChatRecorder.Instance != null)
			{
				VoiceChat.VoiceChatRecorder.Instance.StopRecording();
			}
			this.VoiceChatDisable(true);
			if (this._voiceChatTimerDisposer != null)
			{
				this._voiceChatTimerDisposer.Dispose();
				this._voiceChatTimerDisposer = null;
			}
		}

		private void VoiceChatReactiveTimerDispose()
		{
			if (this._voiceChatReactiveTimerDisposer != null)
			{
				this._voiceChatReactiveTimerDisposer.Dispose();
				this._voiceChatReactiveTimerDisposer = null;
			}
		}

		/// <summary>
		/// Blocks clicks by turning off raycasts and fades the children from white to gray over 0.1
		/// seconds. Any pending re-enable is cancelled. When isTemporary is true, a new ten-second
		/// timer, tied to the game object's lifetime, calls VoiceChatEnable.
		/// </summary>
		private void VoiceChatDisable(bool isTemporary)
		{
			this.ActionButtonView.ShoutOut.raycastTarget = false;
			Color startColor = Color.white;
			Color endColor = Color.gray;
			this.ActionButtonView.ShoutOut.ChildrenCrossFadeColor(startColor, endColor, 0.1f, true, false);
			this.VoiceChatReactiveTimerDispose();
			if (isTemporary)
			{
				this._voiceChatReactiveTimerDisposer = Observable.Timer(TimeSpan.FromSeconds(10.0)).Subscribe(delegate(long _)
				{
					this.VoiceChatEnable();
				}).AddTo(base.gameObject);
			}
		}

		/// <summary>
		/// Undoes VoiceChatDisable: it cancels the timer, restores raycasts and fades from gray
		/// back to white.
		/// </summary>
		private void VoiceChatEnable()
		{
			this.VoiceChatReactiveTimerDispose();
			this.ActionButtonView.ShoutOut.raycastTarget = true;
			Color startColor = Color.gray;
			Color endColor = Color.white;
			this.ActionButtonView.ShoutOut.ChildrenCrossFadeColor(startColor, endColor, 0.1f, true, false);
		}

		/// <summary>
		/// Reached from the buffered dump-table stream. It leaves the table through the multi-table
		/// manager, and only when the table is a dump table.
		/// </summary>
		private void LeaveDumpTableUser()
		{
			if (!this.TableViewModel.IsDumpTable)
			{
				return;
			}
			ManageObjectFacade.MultiTableManager.LeaveTable(this.TableViewModel.TableId);
		}

		/// <summary>
		/// Outside TwoacePc, the emoji, shout-out and chat buttons show only while seated, and the
		/// recording view is reset. Losing the seat also closes the panel, hides the reserve
		/// toggles, and hides DealMeIn through UpdateSitoutAction(false).
		/// </summary>
		private void SeatInToggleSet(bool isOn)
		{
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.ActionButtonView.Emoji.gameObject.SetActive(isOn);
				this.ActionButtonView.ShoutOut.gameObject.SetActive(isOn);
				this.ActionButtonView.Chatting.gameObject.SetActive(isOn);
				this.VoiceChatRecodingView.RecodeStop();
			}
			if (isOn)
			{
				return;
			}
			if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.CloseEmoticon();
			}
			this.ActionButtonView.ReserveActionToggles.SetActive(false);
			this.UpdateSitoutAction(false);
		}

		/// <summary>
		/// Each frame moves the table a fraction (10 × deltaTime) of the way to the target. It
		/// snaps and stops once within 0.5. For example, going from 0 to 350 at deltaTime 0.016
		/// gives a factor of 0.16, so y becomes 56.
		/// </summary>
		private void LerpToObject(float position)
		{
			Vector2 anchoredPosition = this.GameTableRectTransform.anchoredPosition;
			if (Math.Abs(this.GameTableRectTransform.anchoredPosition.y - position) > 0.5)
			{
				anchoredPosition.y = Mathf.Lerp(this.GameTableRectTransform.anchoredPosition.y, position, Time.deltaTime * 10f);
			}
			else
			{
				anchoredPosition.y = position;
				this.EmoticonMovingComplete();
			}
			this.GameTableRectTransform.anchoredPosition = anchoredPosition;
		}

		/// <summary>
		/// Stops any slide. It hides the panel only when the panel is closed, so a call right after
		/// opening leaves it visible.
		/// </summary>
		private void EmoticonMovingComplete()
		{
			if (this._emoticonMoving != null)
			{
				this._emoticonMoving.Dispose();
				this._emoticonMoving = null;
			}
			if (!this.EmoticonView.IsOpen)
			{
				this.EmoticonView.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Needs a seated local player. It stops any running slide, shows the panel and marks it
		/// open, then slides the table toward y 350 each frame until LerpToObject ends the slide.
		/// </summary>
		private void OpenEmoticon()
		{
			if (this.LocalPlayerViewModel.Value == null)
			{
				return;
			}
			this.EmoticonMovingComplete();
			this.EmoticonView.gameObject.SetActive(true);
			this.EmoticonView.IsOpen = true;
			this._emoticonMoving = Observable.EveryUpdate().Subscribe(delegate(long _)
			{
				this.LerpToObject(350f);
			}).AddTo(base.gameObject);
		}

		/// <summary>
		/// Works like OpenEmoticon without the slide, so the panel shows at once. IsOpen is set
		/// before EmoticonMovingComplete so that call does not hide the panel.
		/// </summary>
		private void OpenEmoticonPC()
		{
			if (this.LocalPlayerViewModel.Value == null)
			{
				return;
			}
			this.EmoticonView.gameObject.SetActive(true);
			this.EmoticonView.IsOpen = true;
			this.EmoticonMovingComplete();
		}

		/// <summary>
		/// Does nothing when the panel is already closed. Otherwise it marks the panel closed. On
		/// TwoacePc the panel hides at once; elsewhere the table slides back to y 0 and the panel
		/// hides when the slide ends.
		/// </summary>
		public void CloseEmoticon()
		{
			if (!this.EmoticonView.IsOpen)
			{
				return;
			}
			this.EmoticonMovingComplete();
			this.EmoticonView.IsOpen = false;
			if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.EmoticonMovingComplete();
			}
			else
			{
				this._emoticonMoving = Observable.EveryUpdate().Subscribe(delegate(long _)
				{
					this.LerpToObject(0f);
				}).AddTo(base.gameObject);
			}
		}

		/// <summary>
		/// Opening always uses the version without the slide, whatever the build.
		/// </summary>
		public void OpenOrCloseEmoticon(bool isOpen)
		{
			if (isOpen)
			{
				this.OpenEmoticonPC();
			}
			else
			{
				this.CloseEmoticon();
			}
		}

		/// <summary>
		/// Sitting out hides the action buttons. With a local player, it also shows an enabled
		/// DealMeIn and hides show-muck. Otherwise DealMeIn is hidden and the action buttons are
		/// left as they are.
		/// </summary>
		public void UpdateSitoutAction(bool isSitout)
		{
			if (isSitout)
			{
				this.UpdateAction(false);
			}
			if (this.LocalPlayerViewModel.Value != null && isSitout)
			{
				this.ActionButtonView.DealMeIn.gameObject.SetActive(true);
				this.ActionButtonView.DealMeIn.interactable = true;
				this.TableActionViewModel.ShowMuckActiveShow.Value = false;
			}
			else
			{
				this.ActionButtonView.DealMeIn.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// On the local turn, it brings the window forward. A reserved Fold or Call clicks that
		/// button and returns at once. A reserved Check clicks Check and still lays out the
		/// buttons: Check or Call, Raise when a bet or raise is allowed, and always Fold. A dump
		/// table shows All-in or Call instead. Off turn, every action button is hidden. In both
		/// cases the multi-table manager gets this table's turn state.
		/// </summary>
		private void UpdateAction(bool isMyTurn)
		{
			if (isMyTurn)
			{
				ForeGrounder.SetFocusAlarmWindow();
				switch (this.TableActionViewModel.ReservedAction)
				{
				case ActionType.Fold:
					// Invoking onClick runs the same subscription as a user click, so the reserved
					// action is sent and the panel closes.
					this.ActionButtonView.Fold.onClick.Invoke();
					return;
				case ActionType.Check:
					this.ActionButtonView.Check.onClick.Invoke();
					break;
				case ActionType.Call:
					this.ActionButtonView.Call.onClick.Invoke();
					return;
				}
				if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
				{
					this.RaiseBarOn();
					this.ActionButtonView.AllIn.gameObject.SetActive(true);
					this.ActionButtonView.BG.SetActive(true);
				}
				if (!this.TableViewModel.IsDumpTable)
				{
					if (this.TableActionViewModel.CheckVisibility)
					{
						this.ActionButtonView.Check.gameObject.SetActive(true);
						this.ActionButtonView.ActionText(this.ActionButtonView.Check, null);
					}
					else if (this.TableActionViewModel.CallVisibility)
					{
						this.ActionButtonView.Call.gameObject.SetActive(true);
						this.ActionButtonView.AmountText(this.ActionButtonView.Call, this.TableActionViewModel.CallButtonAmountText);
						// On TwoacePc, with no raise allowed, the bar is shown snapped to the call
						// amount.
						if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc) && !this.TableActionViewModel.RaiseVisibility)
						{
							this.ActionButtonView.RaiseBar.ShowAndSnapValue(this.TableActionViewModel.AmountToCall);
						}
					}
					if (this.TableActionViewModel.BetVisibility || this.TableActionViewModel.RaiseVisibility)
					{
						this.ActionButtonView.Raise.gameObject.SetActive(true);
						this.ActionButtonView.ActionText(this.ActionButtonView.Raise, this.TableActionViewModel.RaiseButtonText);
						if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
						{
							// Setting OnlyCall to false makes the bar's controls interactable
							// again through the subscription in BindEventWithView.
							this.ActionButtonView.RaiseBar.OnlyCall.Value = false;
							this.ActionButtonView.AllIn.interactable = true;
						}
					}
					else if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
					{
						this.ActionButtonView.RaiseBar.OnlyCall.Value = true;
						this.ActionButtonView.AllIn.interactable = false;
					}
				}
				else if (this.TableActionViewModel.BetVisibility || this.TableActionViewModel.RaiseVisibility)
				{
					this.ActionButtonView.AllIn.gameObject.SetActive(true);
					this.ActionButtonView.AmountText(this.ActionButtonView.AllIn, this.TableActionViewModel.AllInButtonAmountText);
				}
				else if (this.TableActionViewModel.CallVisibility)
				{
					this.ActionButtonView.Call.gameObject.SetActive(true);
					this.ActionButtonView.AmountText(this.ActionButtonView.Call, this.TableActionViewModel.CallButtonAmountText);
				}
				this.ActionButtonView.Fold.gameObject.SetActive(true);
				this.ActionButtonView.ActionText(this.ActionButtonView.Fold, this.TableActionViewModel.FoldButtonText);
				this.ActionButtonView.ReserveActionToggles.SetActive(false);
				ManageObjectFacade.SoundManager.PlaySound(SoundType.TurnToAct, this.TableViewModel.SoundGroupId);
			}
			else
			{
				if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
				{
					this.ActionButtonView.BG.SetActive(false);
				}
				this.ActionButtonView.Fold.gameObject.SetActive(false);
				this.ActionButtonView.Call.gameObject.SetActive(false);
				this.ActionButtonView.Check.gameObject.SetActive(false);
				this.ActionButtonView.Raise.gameObject.SetActive(false);
				this.ActionButtonView.AllIn.gameObject.SetActive(false);
				this.ActionButtonView.RaiseBar.gameObject.SetActive(false);
			}
			ManageObjectFacade.MultiTableManager.SetTurnToAct(this.TableViewModel.TableIndex, isMyTurn);
		}

		/// <summary>
		/// Shows the bar and labels Raise with a confirm text. It loads the pot amounts and the
		/// betting range from TableActionViewModel. Both build branches pass the same arguments.
		/// </summary>
		private void RaiseBarOn()
		{
			this.ActionButtonView.ActionText(this.ActionButtonView.Raise, StringTableHelper.FromStringTable("FlashMegaSpinConfirm"));
			this.ActionButtonView.RaiseBar.IsVirtual = this.TableViewModel.IsVirtualChip;
			this.ActionButtonView.RaiseBar.gameObject.SetActive(true);
			this.ActionButtonView.RaiseBar.SetPotBetAmount(this.TableActionViewModel.FlatCallAmount, this.TableActionViewModel.MaxCanRaiseBetAmount);
			if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.ActionButtonView.RaiseBar.SetBettingRange(this.TableActionViewModel.MinBetAmount, this.TableActionViewModel.MaxBetAmount, this.TableActionViewModel.SmallBlind, this.TableViewModel.TableType.GameType, this.TableActionViewModel.BigBlind);
			}
			else
			{
				this.ActionButtonView.RaiseBar.SetBettingRange(this.TableActionViewModel.MinBetAmount, this.TableActionViewModel.MaxBetAmount, this.TableActionViewModel.SmallBlind, this.TableViewModel.TableType.GameType, this.TableActionViewModel.BigBlind);
			}
			if (this.TableViewModel.IsPublicGame)
			{
				this.ActionButtonView.RaiseBar.SetColor(this.PublicChipColor);
			}
			else if (this.TableViewModel.IsPrivate)
			{
				this.ActionButtonView.RaiseBar.SetColor(this.PrivateChipColor);
			}
			else if (this.TableViewModel.IsTourney)
			{
				this.ActionButtonView.RaiseBar.SetColor(this.TourneyChipColor);
			}
		}

		/// <summary>
		/// When the fold-to-any-bet option is shown, it sends a check instead of a fold and
		/// reserves a fold with the toggle on, so the next turn goes through the reserved-fold path
		/// in UpdateAction. Otherwise it sends a fold with the current BetAmount.
		/// </summary>
		private void ActionFoldButton()
		{
			this.SendAction(this.TableActionViewModel.ShowFoldToAnyBetButton ? ActionType.Check : ActionType.Fold, this.TableActionViewModel.BetAmount.Value);
			if (this.TableActionViewModel.ShowFoldToAnyBetButton)
			{
				this.TableActionViewModel.ReservedAction = ActionType.Fold;
				this.ActionButtonView.ReserveFoldToggle.isOn = true;
			}
		}

		/// <summary>
		/// On the local turn it works like ActionFoldButton, but a plain fold sends 0. Off turn it
		/// only reserves the fold. LocalPlayerViewModel must hold a player when this is called.
		/// </summary>
		public void MultiTableActionFoldButton()
		{
			if (this.LocalPlayerViewModel.Value.IsTurnToAct.Value.Equals(true))
			{
				if (this.TableActionViewModel.ShowFoldToAnyBetButton)
				{
					this.SendAction(ActionType.Check, this.TableActionViewModel.BetAmount.Value);
					this.TableActionViewModel.ReservedAction = ActionType.Fold;
					this.ActionButtonView.ReserveFoldToggle.isOn = true;
				}
				else
				{
					this.SendAction(ActionType.Fold, 0L);
				}
			}
			else
			{
				this.TableActionViewModel.ReservedAction = ActionType.Fold;
				this.ActionButtonView.ReserveFoldToggle.isOn = true;
			}
		}

		/// <summary>
		/// Call wins over Check when both flags are set, because it is tested last. With neither
		/// flag set, nothing is sent.
		/// </summary>
		private void ActionCallButton()
		{
			ActionType actionType = ActionType.Unknown;
			if (this.TableActionViewModel.CheckVisibility)
			{
				actionType = ActionType.Check;
			}
			if (this.TableActionViewModel.CallVisibility)
			{
				actionType = ActionType.Call;
			}
			if (actionType == ActionType.Unknown)
			{
				return;
			}
			this.SendAction(actionType, this.TableActionViewModel.BetAmount.Value);
		}

		/// <summary>
		/// Raising takes two steps. If the bar is hidden, the first press opens it and sends
		/// nothing. Once the bar shows, Raise wins over Bet and the bar's value is sent.
		/// </summary>
		private void ActionRaiseButton()
		{
			ActionType actionType = ActionType.Unknown;
			if (!this.ActionButtonView.RaiseBar.gameObject.activeSelf)
			{
				this.RaiseBarOn();
				return;
			}
			if (this.TableActionViewModel.BetVisibility)
			{
				actionType = ActionType.Bet;
			}
			if (this.TableActionViewModel.RaiseVisibility)
			{
				actionType = ActionType.Raise;
			}
			if (actionType == ActionType.Unknown)
			{
				return;
			}
			this.SendAction(actionType, this.ActionButtonView.RaiseBar.Value);
		}

		private void ActionAllinButton()
		{
			// On PC, all-in only snaps the slider to the maximum. The amount is sent when raise is
			// confirmed through the RaiseBar action wired in Awake. A practice table offers no
			// raise to confirm (its raise bar is fixed at the all-in): there all-in sends it.
			if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc) && !this.TableViewModel.IsDumpTable)
			{
				this.ActionButtonView.RaiseBar.SnapRaiseSlide.value = (float)this.TableActionViewModel.MaxBetAmount;
				return;
			}
			// Raise wins over Bet, and both win over Call. Raise and Bet copy BetUserInputAmount
			// into BetAmount; Call copies AmountToCall.
			ActionType actionType = ActionType.Unknown;
			if (this.TableActionViewModel.RaiseVisibility)
			{
				actionType = ActionType.Raise;
				this.TableActionViewModel.BetAmount.Value = this.TableActionViewModel.BetUserInputAmount;
			}
			else if (this.TableActionViewModel.BetVisibility)
			{
				actionType = ActionType.Bet;
				this.TableActionViewModel.BetAmount.Value = this.TableActionViewModel.BetUserInputAmount;
			}
			else if (this.TableActionViewModel.CallVisibility)
			{
				actionType = ActionType.Call;
				this.TableActionViewModel.BetAmount.Value = this.TableActionViewModel.AmountToCall;
			}
			// On TwoacePc this is reached only for a dump table. There the amount is always
			// MaxBetAmount, whatever type was picked.
			if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				this.TableActionViewModel.BetAmount.Value = this.TableActionViewModel.MaxBetAmount;
			}
			if (actionType == ActionType.Unknown)
			{
				return;
			}
			this.SendAction(actionType, this.TableActionViewModel.BetAmount.Value);
		}

		/// <summary>
		/// Resets to the unseated state and syncs the wait-for-big-blind toggle from the view
		/// model.
		/// </summary>
		public void Init()
		{
			this.SeatInToggleSet(false);
			this.ActionButtonView.ReserveReset();
			this.ActionButtonView.WaitForBigBlindToggle.isOn = this.TableActionViewModel.IsReserveWaitForBigBlind.Value;
		}

		/// <summary>
		/// Sends show-muck with the hole-card count, then hides the button.
		/// </summary>
		public void DoShowMuck()
		{
			this.TableProtocolSender.ShowMuck(this.TableViewModel.CurrentGameId.Value, this.TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId, this.TableViewModel.HoleCardCount);
			this.TableActionViewModel.ShowMuckActiveShow.Value = false;
		}

		/// <summary>
		/// With isAdd true, the flag is set on the server for this user and table; with false, it
		/// is cleared.
		/// </summary>
		public void DoAutoActionFlag(AutoActionFlag flag, bool isAdd)
		{
			this.TableProtocolSender.SetAutoActionFlags(this.TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId, flag, isAdd);
		}

		/// <summary>
		/// Sends sit-in with the table's buy-in percentage. Any exception thrown by the sender is
		/// caught and ignored.
		/// </summary>
		public void DoSitin(Guid tableId, Guid userId)
		{
			try
			{
				this.TableProtocolSender.SitIn2(tableId, userId, this.TableViewModel.BuyinPercent);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Signature shared by OpenOrCloseEmoticon and the OpenOrCloseEmoticonDelegate field.
		/// </summary>
		public delegate void DelegateOpenOrCloseEmoticon(bool isOpen);
	}
}
