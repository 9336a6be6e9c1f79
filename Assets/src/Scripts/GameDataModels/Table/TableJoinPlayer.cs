using System;

namespace Assets.Scripts.GameDataModels.Table
{
    /// <summary>
    /// A user who has entered the table, seated or not.
    /// </summary>
    public class TableJoinPlayer
    {
        public Guid UserId;
        public string NickName;
        public int AvatarId;
    }
}
