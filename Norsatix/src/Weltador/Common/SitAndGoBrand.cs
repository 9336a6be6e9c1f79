/*
 * Flag set of sit-and-go brands, where each named brand owns one bit so several can combine in one
 * value.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    [global::System.Flags]
    public enum SitAndGoBrand
    {
        /// <summary>
        /// Unknown is zero, meaning no brand bit is set.
        /// </summary>
        Unknown = 0,
        FreeRoll = 1 << 0,
        Theomachy = 1 << 1,
        Dogfight = 1 << 2,
        Qualifier = 1 << 3,
	    Multiple = 1 << 4
    }

}
