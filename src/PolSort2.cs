/*
 * Orders remedies only by SRem, as a culture-sensitive ascending string comparison.
 */
using System.Collections.Generic;

namespace GalroVex
{
	class PolSort2 : IComparer<RCRemedy>
	{
		#region IComparer<RCRemedy> implementation

		public int Compare(RCRemedy x, RCRemedy y)
		{
			return string.Compare(x.SRem, y.SRem);
		}

		#endregion
	}
}
