/*
 * Stack view holding integer settings, a search string and a list of RCRemedy entries; its
 * constructor does nothing.
 */
using System;
using System.Collections.Generic;
using AppKit;

namespace GalroVex
{
	public class ChartDockPanel : NSStackView
	{
		internal int nTag = 0;
		internal int nMode = 0;
		internal int nChartMax = 0;
		internal int Index = 0;
		internal int nChartCategory = 0;
		internal string sDDSearch;
		
		internal List<RCRemedy> aChData = new List<RCRemedy>();
		
		public ChartDockPanel ()
		{

		}
	}
}
