using System;

namespace Weltador.Common.Attributes
{
	/// <summary>
	/// Without an argument the branch type defaults to ExposeBranchType.Nsus.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Field)]
	public class ExposeBranchAttribute : Attribute
	{
		private ExposeBranchType _exposeBranchType;

		public ExposeBranchAttribute()
		{
			_exposeBranchType = ExposeBranchType.Nsus;
		}

		public ExposeBranchAttribute(ExposeBranchType exposeBranchType)
		{
			_exposeBranchType = exposeBranchType;
		}
	}
}
