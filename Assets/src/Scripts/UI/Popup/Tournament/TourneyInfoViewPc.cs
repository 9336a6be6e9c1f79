/*
 * Fills a tournament information panel by handing one TourneyViewModel to each of its seven child
 * views. SetData is the single entry point: it ignores a null model, then calls one Init_ helper
 * per child in a fixed order. Each helper skips a child that was left unassigned, so the panel
 * works with any subset of the views wired up.
 */
using Assets.Scripts.GameDataModels.Tourney;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class TourneyInfoViewPc : MonoBehaviour
    {
        /// <summary>
        /// Child views assigned in the Unity inspector. Any of them may be null, and its Init_
        /// helper then leaves it alone.
        /// </summary>
        public EssentialInformationView EssentialInformationView;
        public StatusBoardView StatusBoardView;
        public TotalPrizePoolView TotalPrizePoolView;
        public DescriptionView DescriptionView;
        public PayoutsView PayoutsView;
        public PlayersView PlayersView;
        public TourneyRegistrationView TourneyRegistrationView;

        /// <summary>
        /// Every child receives the same model instance. A null model returns at once, so every
        /// child keeps whatever it showed before.
        /// </summary>
        public void SetData(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            // The children are filled one after another in this order. No child reads another's
            // result, so the order only decides which child is updated first.
            Init_EssentialInformationView(tourneyViewModel);

            Init_StatusBoardView(tourneyViewModel);

            Init_TotalPrizePool(tourneyViewModel);

            Init_DescriptionView(tourneyViewModel);

            Init_PayoutsView(tourneyViewModel);

            Init_PlayersView(tourneyViewModel);

            Init_TourneyRegistrationView(tourneyViewModel);
        }

        /// <summary>
        /// Each Init_ helper repeats the null-model check and then tests its own field, so a
        /// missing child never stops the others from being filled.
        /// </summary>
        private void Init_EssentialInformationView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (EssentialInformationView == null)
            {
                return;
            }

            EssentialInformationView.SetData(tourneyViewModel);
        }

        private void Init_StatusBoardView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (StatusBoardView == null)
            {
                return;
            }

            StatusBoardView.SetData(tourneyViewModel);
        }

        private void Init_TotalPrizePool(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (TotalPrizePoolView == null)
            {
                return;
            }

            TotalPrizePoolView.SetData(tourneyViewModel);
        }

        private void Init_DescriptionView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (DescriptionView == null)
            {
                return;
            }

            DescriptionView.SetData(tourneyViewModel);
        }

        private void Init_PayoutsView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (PayoutsView == null)
            {
                return;
            }

            PayoutsView.SetData(tourneyViewModel);
        }

        private void Init_PlayersView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (PlayersView == null)
            {
                return;
            }

            PlayersView.SetData(tourneyViewModel);
        }

        /// <summary>
        /// Unlike the other children, the registration view also takes an owner type that changes
        /// how its take-seat button behaves.
        /// </summary>
        private void Init_TourneyRegistrationView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                return;
            }

            if (TourneyRegistrationView == null)
            {
                return;
            }

            // As TounreyLobby, the take-seat button shows only while the player's tournament table
            // is not already open in the multi-table manager.
            TourneyRegistrationView.SetData(tourneyViewModel, TourneyRegistrationView.OwnerType.TounreyLobby);
        }
    }
}
