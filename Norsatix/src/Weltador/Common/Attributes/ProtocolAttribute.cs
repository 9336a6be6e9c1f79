/*
 * Stores a protocol number; without AttributeUsage it fits any target.
 */
using System;

namespace Weltador.Common.Attributes
{
	public class ProtocolAttribute : Attribute
	{
		private int _protocolNumber;
		public ProtocolAttribute(int protocolNumber)
		{
			_protocolNumber = protocolNumber;
		}
	}
}
