/*
 * Lobby zone whose five overrides, Initialize, ActiveLobby, InactiveLobby, Show and Hide, each
 * only call the PcLobbyBase version, so it behaves exactly like the base panel.
 */
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class DetailTourneyInfo : PcLobbyBase
    {
        #region Overrides of PcLobbyBase

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();

        }


        public override void InactiveLobby()
        {
            base.InactiveLobby();
        }

        /// <summary>
        /// The data arguments are handed to the base unchanged; nothing here reads them.
        /// </summary>
        public override void Show(params object[] data)
        {
            base.Show(data);

        }

        public override void Hide()
        {
            base.Hide();
        }

        #endregion
    }
}
