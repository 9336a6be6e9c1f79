/*
 * Shows one table seat as an empty-seat button, a reserved marker, or a player's avatar, name and
 * balance. The owner pushes a TablePlayer through UpdateTablePlayer or resets the seat with Clear,
 * and can toggle the empty and reserved states directly. Clicking the empty seat compares the
 * hero's balance with MinBuyin. If the balance is enough, TakeSeat is set for observers; otherwise
 * a modal not-enough-balance alert is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using UniRx;

namespace Assets.Scripts.UI.Item
{
    public class UIItemTablePlayerPC : MonoBehaviour
    {
        [Header("[SeatGroup]")]
        public Button SeatEmptyButton;
        public GameObject SeatReserve;


        [Header("[PlayerGroup]")]
        public GameObject PlayerParent;
        public Image AvatarImage;
        public TextExtension NameText;
        public TextExtension BalanceText;

        /// <summary>
        /// MinBuyin gates the empty-seat click. Left at its default of 0, any non-negative balance
        /// passes the check.
        /// </summary>
        public long MinBuyin;
        public long MaxBuyin;

        public TablePlayer TablePlayer;

        public readonly ReactiveProperty<bool> TakeSeat = new ReactiveProperty<bool>();

        private void Start()
        {
            Initialize();
        }

        public void SetActiveEmptySeat(bool value)
        {
            SeatEmptyButton.gameObject.SetActive(value);
        }

        public void SetActiveReserveSeat(bool value)
        {
            SeatReserve.SetActive(value);
        }

        /// <summary>
        /// This leaves the seat in the same state as UpdateTablePlayer(null).
        /// </summary>
        public void Clear()
        {
            TablePlayer = null;
            SeatEmptyButton.gameObject.SetActive(true);
            SeatReserve.gameObject.SetActive(false);
            PlayerParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// A null player shows the seat as empty. A real player hides both the empty and reserved
        /// states, so a reserve marker set earlier is cleared.
        /// </summary>
        public void UpdateTablePlayer(TablePlayer tablePlayer)
        {
            TablePlayer = tablePlayer;

            if (tablePlayer == null)
            {
                SeatEmptyButton.gameObject.SetActive(true);
                SeatReserve.SetActive(false);
                PlayerParent.SetActive(false);
                return;
            }

            AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(tablePlayer.AvatarId);
            NameText.text = tablePlayer.NickName;
            BalanceText.text = StringTableHelper.CurrencyFormatString(tablePlayer.Balance, CurrencyFormat.Contraction);
            SeatEmptyButton.gameObject.SetActive(false);
            SeatReserve.SetActive(false);
            PlayerParent.SetActive(true);
        }


        private void Initialize()
        {
            // The seat starts empty, with no reserve marker and no player shown, until the owner
            // supplies a player.
            SeatEmptyButton.gameObject.SetActive(true);
            SeatReserve.gameObject.SetActive(false);
            PlayerParent.gameObject.SetActive(false);

            SeatEmptyButton.OnClickAsObservable().Subscribe(_ =>
            {
                CheckMinBuyin();
            }).AddTo(gameObject);
        }

        private void CheckMinBuyin()
        {
            // An equal balance counts as enough. With MinBuyin 500, a balance of 500 takes the
            // seat and a balance of 499 shows the alert.
            if (MinBuyin <= ManageObjectFacade.HeroModel.Balance.Value)
            {
                TakeSeat.Value = true;
            }
            else
            {
                SystemAlert.SetMessage("AlertLabel",
                        StringTableHelper.FromStringTableKey(UnityClientError.ErrorNotEnoughBalance),
                        ButtonType.Ok)
                    .SetDialog(DialogType.Modal);
            }
        }
    }
}
