using System;

namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// What the hero's profile shows. A value: HeroModel changes a copy and sets it back, which
    /// counts as a new value for the observers.
    /// </summary>
    public struct AccountViewModel
    {
        public string NickName;
        public int AvatarId;
        public string AvatarType;
        public string AvatarUrl;
        public string SelfIntroduction;

        public AccountViewModel(string nickName, Int32 avatarId, string avatarType, string avatarUrl, string selfIntroduction)
        {
            NickName = nickName;
            AvatarId = avatarId;
            AvatarType = avatarType;
            AvatarUrl = avatarUrl;
            SelfIntroduction = selfIntroduction;
        }
    }
}
