namespace GalroVex
{
	internal partial class ModSearch
	{
		// Puts a remedy choice ("a;b;c") first among the previous comparisons, lower-cased, once.
		internal static void SaveRxCompare(ref string sRx)
		{
			sRx = (sRx ?? "").Trim().ToLower();
			if (sRx.Length == 0)
				return;
			string s = sRx;
			ModDeclare.asRxCompare.RemoveAll(x => string.Compare(x, s, true) == 0);
			ModDeclare.asRxCompare.Insert(0, s);
		}
	}
}
