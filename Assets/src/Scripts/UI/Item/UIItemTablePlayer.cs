/*
 * Shows one table seat. The seat shows either an empty-seat button or the occupant's nickname,
 * balance and avatar from PreviewPlayerModel. The setter only stores into a reactive property,
 * which is polled every frame, so UpdateItem runs after a change is seen rather than inside the
 * setter. Clicking the empty seat sets TakeSeat to true for observers. It is not reset here, so a
 * later click while it is still true raises no new notification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using UniRx;

namespace Assets.Scripts.UI.Item
{
    public class UIItemTablePlayer : MonoBehaviour
    {
        public Text NickName;
        public Text Balance;
        public Image AvatarImage;
        public GameObject SeatOn;
        public Button SeatOff;
        public GameObject ReserveSeat;

        public readonly ReactiveProperty<bool> TakeSeat = new ReactiveProperty<bool>();

        private readonly ReactiveProperty<TablePlayer>
            _previewPlayerModel = new ReactiveProperty<TablePlayer>();

        public TablePlayer PreviewPlayerModel
        {
            get { return _previewPlayerModel.Value; }
            set
            {
                _previewPlayerModel.Value = value;
            }
        }

        public void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Each call adds another pair of subscriptions tied to the GameObject. Start calls it
        /// once.
        /// </summary>
        public void Initialize()
        {
            SetSeat(false);

            SeatOff.OnClickAsObservable().Subscribe(_ =>
            {
                TakeSeat.Value = true;
            }).AddTo(gameObject);

            _previewPlayerModel.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                UpdateItem();
            }).AddTo(gameObject);
        }

        private void UpdateItem()
        {
            // A null model hides the occupant view and shows the empty-seat button.
            if (_previewPlayerModel.Value == null)
            {
                SetSeat(false);
                return;
            }
            NickName.text = _previewPlayerModel.Value.NickName;
            Balance.text = StringTableHelper.CurrencyFormatString(_previewPlayerModel.Value.Balance, CurrencyFormat.Contraction);
            AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(_previewPlayerModel.Value.AvatarId);
            SetSeat(true);
        }

        /// <summary>
        /// This only ever shows the reserve marker, and a player with an empty UserId is ignored.
        /// Hiding the marker again is done by InitReserveSeat.
        /// </summary>
        public void UpdateReservePlayers(ReservedPlayer player)
        {
            if (player.UserId.Equals(Guid.Empty))
            {
                return;
            }

            ReserveSeat.SetActive(true);
        }

        public void InitReserveSeat()
        {
            ReserveSeat.SetActive(false);
        }

        /// <summary>
        /// Exactly one of the occupant view and the empty-seat button is active after this.
        /// </summary>
        private void SetSeat(bool value)
        {
            SeatOn.SetActive(value);
            SeatOff.gameObject.SetActive(!value);
        }
    }
}
