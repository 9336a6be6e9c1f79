/*
 * Abstract base whose public fields and properties protobuf-net serializes implicitly.
 */
using ProtoBuf;
namespace Weltador.Common.Attributes
{
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public abstract class ProtocolBase
	{
	}
}
