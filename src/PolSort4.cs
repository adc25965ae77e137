/*
 * Orders remedies by Maxgrade, highest first, then by Count, highest first, then by SRem
 * ascending.
 */
using System;
using System.Collections.Generic;

namespace GalroVex
{
	class PolSort4 : IComparer<RCRemedy>
	{
		#region IComparer<RCRemedy> implementation

		public int Compare(RCRemedy x, RCRemedy y)
		{
			if (y.Maxgrade.CompareTo(x.Maxgrade) != 0)
			{
				// Calling CompareTo on y instead of x reverses the order, so a higher Maxgrade
				// sorts earlier.
				return y.Maxgrade.CompareTo(x.Maxgrade);
			}

			if (y.Count.CompareTo(x.Count) != 0)
			{
				return y.Count - x.Count;
			}

			return string.Compare(x.SRem, y.SRem);
		}

		#endregion
	}
}
