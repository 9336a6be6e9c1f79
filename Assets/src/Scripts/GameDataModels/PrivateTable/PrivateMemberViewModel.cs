/*
 * Data holder for one member of a private table: identity and avatar, chips, stack and state
 * flags, plus two computed properties.
 */
using System;
using Assets.Scripts.ManageObject;
using Weltador.Common;

namespace Assets.Scripts.GameDataModels.PrivateTable {
    public class PrivateMemberViewModel {
        public PrivateMemberViewModel() { }

        public PrivateMemberViewModel(
            Guid id,
            string nickName,
            int avatarId,
            string avatarType,
            string avatarUrl,
            long memberChips,
            string joinMessage) {
            Id = id;
            NickName = nickName;
            AvatarId = avatarId;
            AvatarType = avatarType;
            AvatarUrl = avatarUrl;
            MemberChips = memberChips;
            JoinMessage = joinMessage;
        }

        /// <summary>
        /// Shorter form for members known only by identity and avatar: chips start at 0 and the
        /// join message is empty.
        /// </summary>
        public PrivateMemberViewModel(
            Guid id,
            string nickName,
            int avatarId,
            string avatarType,
            string avatarUrl)
            : this(id, nickName, avatarId, avatarType, avatarUrl, 0, string.Empty) {}

        public Guid Id { get; set; }
        public String NickName { get; set; }
        public Int32 AvatarId { get; set; }
        public String AvatarType { get; set; }
        public String AvatarUrl { get; set; }
        public String JoinMessage { get; set; }
        public TableMemberState MemberState { get; set; }
        /// <summary>
        /// True when this member is the logged-in player, compared against HeroModel.UserId on
        /// every read.
        /// </summary>
        public Boolean IsLocal { get { return Id.Equals(ManageObjectFacade.HeroModel.UserId); } }
        public Int64 TotalGivenChips { get; set; }
        /// <summary>
        /// Computed on each read, so MemberChips 500 and Stack 200 give 700.
        /// </summary>
        public Int64 TotalBalance { get { return MemberChips + Stack; } }
        public Int64 MemberChips { get; set; }
        public Int64 Stack { get; set; }
        public Boolean IsPlaying { get; set; }
        public Boolean IsOwner { get; set; }
    }
}
