/*
 * Tree node with a display text, a start index (-1 when unset), a count and child nodes.
 */
using System.Collections.Generic;

namespace GalroVex
{
	public class HierData
	{
		public string sNode1;
		public string sDisplay;
		public int nStart;
		public int nCount;
		public List<HierData> aSubNode = new List<HierData>();
		public HierData()
		{
			sNode1 = "";
			sDisplay = "";
			nStart = -1;
			nCount = 0;
		}
	}
}
