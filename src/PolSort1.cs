/*
 * Orders remedies by SumGrade, highest first, then by Count, highest first, then by SRem
 * ascending.
 */
using System;
using System.Collections.Generic;

namespace GalroVex
{
	class PolSort1 : IComparer<RCRemedy>
	{
		#region IComparer<RCRemedy> implementation

		public int Compare(RCRemedy x, RCRemedy y)
		{
			if (y.SumGrade.CompareTo(x.SumGrade) != 0)
			{
				// Sums 9 and 4 give -5, so the remedy with 9 sorts first.
				return y.SumGrade - x.SumGrade;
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
