/*
 * Holds a drill-down state: nNode, five node names, five hierarchy numbers and nTopMkr.
 * Construction and Initialize give arrays of length 5 filled with "" and 0.
 */
namespace GalroVex
{
	public class DrillDown
	{
		public int nNode;
		public int[] nHier;
		public string[] sNode;
		public int nTopMkr;
		public DrillDown()
		{
			nNode = 0;
			sNode = new string[5];
			for(int i = 0;i <= sNode.GetUpperBound(0); i++) {
				sNode[i] = "";
			}
			nHier = new int[5];
			for(int i = 0; i <= nHier.GetUpperBound(0); i++) {
				nHier[i] = 0;
			}
			nTopMkr = 0;
		}


		/// <summary>
		/// Copies element by element into new arrays, so the copy shares no array with dd. dd must
		/// hold at least five entries in each array.
		/// </summary>
		public DrillDown(DrillDown dd)
		{
			nNode = dd.nNode;
			sNode = new string[5];
			for(int i = 0;i <= sNode.GetUpperBound(0); i++) {
				sNode[i] = dd.sNode[i];
			}
			nHier = new int[5];
			for(int i = 0; i <= nHier.GetUpperBound(0); i++) {
				nHier[i] = dd.nHier[i];
			}
			nTopMkr = dd.nTopMkr;
		}


		public void Initialize()
		{
			nNode = 0;
			sNode = new string[5];
			for(int i = 0;i <= sNode.GetUpperBound(0); i++) {
				sNode[i] = "";
			}
			nHier = new int[5];
			for(int i = 0; i <= nHier.GetUpperBound(0); i++) {
				nHier[i] = 0;
			}
			nTopMkr = 0;
		}

		/// <summary>
		/// Only the first s.Length names are compared, ignoring case. An empty s returns true, and
		/// an s longer than five throws IndexOutOfRangeException.
		/// </summary>
		public bool Equalto(string[] s)
		{
			for(int i = 0;i <= s.GetUpperBound(0); i++) {
				if(string.Compare(sNode[i], s[i], true) != 0) {
					return false;
				}
			}
			return true;
		}
	}

}
