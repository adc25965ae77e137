/*
 * Orders remedies by Count, highest first, then by SumGrade, highest first, then by SRem
 * ascending.
 */
using System;
using System.Collections.Generic;

namespace GalroVex
{
	public class PolSort0 : IComparer<RCRemedy>
	{
		#region IComparer<RCRemedy> implementation

		public int Compare(RCRemedy x, RCRemedy y)
		{
			if (y.Count.CompareTo(x.Count) != 0)
			{
				// Subtracting x from y puts larger counts first: counts 5 and 3 give -2, so x
				// comes first.
				return y.Count - x.Count;
			}

			if (y.SumGrade.CompareTo(x.SumGrade) != 0)
			{
				return y.SumGrade - x.SumGrade;
			}

			return string.Compare(x.SRem, y.SRem);
		}

		#endregion
	}
}
