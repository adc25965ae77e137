/*
 * Orders remedies by Count, highest first, with ties broken by SRem ascending.
 */
using System;
using System.Collections.Generic;

namespace GalroVex
{
	class PolSort3 : IComparer<RCRemedy>
	{
		#region IComparer<RCRemedy> implementation

		public int Compare(RCRemedy x, RCRemedy y)
		{
			if (y.Count.CompareTo(x.Count) != 0)
			{
				// Counts 2 and 7 give 5, so y, with 7, sorts first.
				return y.Count - x.Count;
			}

			return string.Compare(x.SRem, y.SRem);
		}

		#endregion
	}
}
