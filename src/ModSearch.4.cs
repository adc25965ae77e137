namespace GalroVex
{
	internal partial class ModSearch
	{
		/// <summary>
		/// Puts a remedy choice ("a;b;c") first in the list of previous comparisons, lower-cased as
		/// the ini keeps it, without repeats and at most ten, and saves the list as RXComp0, RXComp1, ...
		/// An empty choice changes nothing.
		/// </summary>
		internal static void SaveRxCompare(ref string sRx)
		{
			sRx = (sRx ?? "").Trim().ToLower();
			if (sRx.Length == 0)
				return;
			string s = sRx;
			ModDeclare.asRxCompare.RemoveAll(x => string.Compare(x, s, true) == 0);
			ModDeclare.asRxCompare.Insert(0, s);
			if (ModDeclare.asRxCompare.Count > 10)
				ModDeclare.asRxCompare.RemoveRange(10, ModDeclare.asRxCompare.Count - 10);
			for (int i = 0; i < ModDeclare.asRxCompare.Count; i++)
				ModMain.SetStringValue("Settings", "RXComp" + i.ToString(), ModDeclare.asRxCompare[i], ModDeclare.sIniFile);
		}
	}
}
