/*
 * Keeps the game type chosen in the Macau lobby as a reactive property so subscribers see each
 * change; Init sets Hold'em.
 */
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Macau
{
    public class MacauBlindViewModel
    {
        public int GameLevel;
        public uint TableTypeId;
        public long SmallBlind;
        public long BigBlind;
        public GameType GameType;
        public GameBuyInType GameBuyInType;
    }

    public class MacauLobbyMediator : MonoBehaviour
    {
        public ReactiveProperty<GameType> SelectedGameType = new ReactiveProperty<GameType>();

        public void Init()
        {
            SelectedGameType.Value = GameType.Holdem;
        }

        /// <summary>
        /// Index 0 selects Hold'em; any other index, including a negative one, selects Omaha.
        /// </summary>
        public void OnSelectGameType(int index)
        {
            if (index == 0)
            {
                SelectedGameType.Value = GameType.Holdem;
            }
            else
            {
                SelectedGameType.Value = GameType.Omaha;
            }
        }

        public void SetLobbyViewModel(MacauLobbyViewModel model)
        {
            
        }
    }
}
