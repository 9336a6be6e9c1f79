#pragma warning disable
namespace Weltador.Common
{

	/// <summary>
	/// Has no protobuf contract attribute, unlike most enums here.
	/// </summary>
	public enum RittOptionFlag
	{
		RittDecision = 0,
		RittAccept = 1,
		RittDecline = 2,
	}

}
