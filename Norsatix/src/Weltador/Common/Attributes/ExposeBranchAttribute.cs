using System;

namespace Weltador.Common.Attributes
{
	/// <summary>
	/// Without an argument the branch type defaults to ExposeBranchType.Qualatix.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Field)]
	public class ExposeBranchAttribute : Attribute
	{
		private ExposeBranchType _exposeBranchType;

		public ExposeBranchAttribute()
		{
			_exposeBranchType = ExposeBranchType.Qualatix;
		}

		public ExposeBranchAttribute(ExposeBranchType exposeBranchType)
		{
			_exposeBranchType = exposeBranchType;
		}
	}
}
