/*
 * Orders remedies by Pol, highest first, then alphabetically by SRem.
 */
using System;
using System.Collections.Generic;

namespace GalroVex
{
	class PolSortBgH : IComparer<RCRemedy>
	{
		#region IComparer<RCRemedy> implementation

		public int Compare(RCRemedy x, RCRemedy y)
		{
			if (y.Pol.CompareTo(x.Pol) != 0) {
				// Pol values 4 and 1 give -3, so the remedy with 4 comes first.
				return y.Pol - x.Pol;
			}

			return string.Compare(x.SRem, y.SRem);
		}

		#endregion
	}
}
