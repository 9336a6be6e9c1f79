/*
 * Fills a row for a banned table member with avatar and nickname and wires its remove button to
 * send a request releasing the ban. SetData can be called again to reuse the row. It drops the
 * previous click subscription first, so a click sends a request only for the latest member.
 */
using System;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemBanMember : MonoBehaviour
    {
        public Image AvatarImage;
        public TextExtension UserNameText;
        public Button RemoveButton;

        private IDisposable _disposable;

        public Guid UserId { get; set; }

        public void SetData(PrivateMemberViewModel buddy, Guid tableId, SocketClientProtocolTableSender sender)
        {
            if (buddy == null)
                return;

            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }

            

            AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddy.AvatarId);
            UserNameText.text = buddy.NickName;
            RemoveButton.enabled = true;

            _disposable=RemoveButton.onClick.AsObservable()
                         .Subscribe(_ =>
                         {
                             // The button is disabled on click and stays off until the next
                             // SetData call enables it again.
                             RemoveButton.enabled = false;
                             sender.ReleaseBanTableUser(ManageObjectFacade.HeroModel.UserId, tableId, buddy.Id);
                         }).AddTo(gameObject);
        }
    }
}
