/*
 * Flag set of stake levels with one bit each, so several levels can combine in one value.
 */
#pragma warning disable
namespace Weltador.Common
{
	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    [global::System.Flags]
    public enum StakeCategory
    {
        Unknown = 0,
        High = 1 << 0,
        Medium = 1 << 1,
        Low = 1 << 2,
        Micro = 1 << 3,
        FreeRoll = 1 << 4,
        /// <summary>
        /// All ORs the five bits, giving 31 (1+2+4+8+16).
        /// </summary>
        All = High | Medium | Low | Micro | FreeRoll,
    }

}
