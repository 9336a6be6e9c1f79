using System;

namespace Weltador.Common.Attributes
{
	/// <summary>
	/// Inherited = true, so types deriving from a marked type, such as ProtocolBase messages, also
	/// carry it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
	public sealed class PreserveAttribute : Attribute 
	{
		/// <summary>
		/// Indicates that all members on this type should be preserved
		/// </summary>
		public bool AllMembers;

		/// <summary>
		/// Indicates that this member (or members on this type) should be preserved conditionally,
		/// if some other identified type is also preserved
		/// </summary>
		public bool Conditional;
	}

}
