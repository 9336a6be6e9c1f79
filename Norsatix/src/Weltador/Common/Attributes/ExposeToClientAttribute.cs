/*
 * Method attribute recording how a method is exposed to clients, whether it is a callback, and
 * request and response prefixes, all kept in private fields.
 */
using System;

namespace Weltador.Common.Attributes
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ExposeToClientAttribute : Attribute
	{
		private ExposeToClientType _exposeToClientType;
		private bool _isCallback;
		private string _requestPrefix;
		private string _responsePrefix;


		/// <summary>
		/// Both prefixes default to "C" when omitted.
		/// </summary>
		public ExposeToClientAttribute(
			ExposeToClientType exposeToClientType, 
			bool isCallback = false, 
			string requestPrefix = "C", 
			string responsePrefix = "C"
		)
		{
			_exposeToClientType = exposeToClientType;
			_isCallback = isCallback;
			_requestPrefix = requestPrefix;
			_responsePrefix = responsePrefix;
		}
	}
}
