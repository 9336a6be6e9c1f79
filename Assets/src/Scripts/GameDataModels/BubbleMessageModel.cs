using System;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;

namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// Kind of a chat bubble; Text and Emoticon follow the protocol's BubbleMessageType.
    /// </summary>
    public enum SendBubbleType
    {
        Text,
        Emoticon,
        Voice
    }

    /// <summary>
    /// One chat line, emoticon or voice clip, at a table or in a buddy chat. ChatSeq is set only
    /// for messages the server has numbered (history and buddy chat).
    /// </summary>
    public class BubbleMessageModel
    {
        public Guid UserId;
        public bool IsLocal;
        public SendBubbleType SendBubbleType;
        public string NickName;
        public string Message;
        public int? ChatSeq;
        public DateTime DateTime;
        public int AvatarId;
        public string AvatarType;
        public string AvatarUrl;

        /// <summary>
        /// Emoticon category; Index is the emoticon within it (for text, the position in the
        /// table's chat list).
        /// </summary>
        public int CategoryId;
        public int Index;
        public VoiceChatPacket[] VoiceChatPackets;

        /// <summary>
        /// The buddy record of the sender, or one built from this message when the sender is no
        /// buddy.
        /// </summary>
        public BuddyInformation GetBuddyInformation()
        {
            return ManageObjectFacade.BuddyManager.GetBuddyInformation(UserId) ?? new BuddyInformation
            {
                UserId = UserId,
                NickName = NickName,
                AvatarId = AvatarId,
                AvatarType = AvatarType,
                AvatarUrl = AvatarUrl,
                BuddyStatus = BuddyStatus.None,
                IsOnline = true
            };
        }
    }
}
