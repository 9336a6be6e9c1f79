using System;

namespace Weltador.Common.Utilities
{
    /// <summary>
    /// Ids are Guids that carry a number in their first four bytes (a user id, a template id …)
    /// and their kind in the last byte; GenerateGuid builds one and GetValue reads the number back.
    /// </summary>
    public static class GuidHelper
    {
        /// <summary>
        /// Players are plain (Normal) ids, so a seat keyed by GenerateGuid(Player, 0, 0, n) is the
        /// same Guid as the user id n came from, and DEFAULT_PLAYERID finds that seat too.
        /// Guid.Empty is a Normal id with the value 0.
        /// </summary>
        public enum GuidType : byte
        {
            Normal = 0,
            Player = Normal,
            DEFAULT_PLAYERID = Player
        }

        public static Guid GenerateGuid(GuidType type, short b, short c, uint value)
        {
            return new Guid(unchecked((int)value), b, c, 0, 0, 0, 0, 0, 0, 0, (byte)type);
        }

        public static uint GetValue(this Guid guid)
        {
            return BitConverter.ToUInt32(guid.ToByteArray(), 0);
        }

        public static GuidType GetGuidType(this Guid guid)
        {
            return (GuidType)guid.ToByteArray()[15];
        }

        public static long GetUserId(this Guid guid)
        {
            return guid.GetValue();
        }
    }
}
