using System;
using System.Globalization;

namespace GalroVex
{
	// Stand-ins for the Visual Basic helpers the converted code still calls.
	internal static class Simulate
	{
		internal enum DateInterval
		{
			Month
		}

		// True for text that reads as a number: sign, decimals, group separators, spaces around it.
		internal static bool IsNumeric(string sValue)
		{
			return sValue != null && double.TryParse(sValue, NumberStyles.Any, CultureInfo.CurrentCulture, out _);
		}

		// Counts the month boundaries crossed, as Visual Basic does: 31 Jan to 1 Feb is one month.
		internal static long DateDiff(DateInterval interval, DateTime dt1, DateTime dt2)
		{
			return (dt2.Year - dt1.Year) * 12L + dt2.Month - dt1.Month;
		}
	}
}
