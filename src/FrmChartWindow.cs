/*
 * Shows a bar chart of labelled counts in a resizable window. When loaded from the nib, the window
 * restores its saved frame and adds an NChartView that fills the content view and resizes with it.
 * ShowChart then rebuilds that view's single chart and title from a list of (label, count) pairs.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Chart;
using Nevron.Nov.Mac;

namespace GalroVex
{
	// Window of frmChartController: a bar chart; it opens where the last one was closed.
	[Register("FrmChart")]
	public class FrmChart : NSWindow
	{
		internal NChartView chartView;

		public FrmChart (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public FrmChart (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Delegate = new ChartDelegate ();
			try {
				CGRect rc = ModMain.GetRectValue ("Chart window", "");
				// A saved rectangle 100 points or smaller in either direction keeps the nib's
				// frame. A FormatException while reading the value is caught and has the same
				// effect.
				if (rc.Width > 100 && rc.Height > 100)
					SetFrame (rc, true);
			} catch (FormatException) {
			}
			chartView = new NChartView ();
			NNovWidgetHost host = new NNovWidgetHost (chartView) {
				Frame = ContentView.Bounds,
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
			};
			ContentView.AddSubview (host);
		}

		// Shows one bar per (label, count), titled with the controller's header.
		internal void ShowChart (List<KeyValuePair<string, int>> lPoints)
		{
			Title = ((frmChartController)WindowController).header;
			NBarSeries bars = new NBarSeries { Name = Title };
			foreach (var p in lPoints)
				bars.DataPoints.Add (new NBarDataPoint (p.Value, p.Key));
			NCartesianChart chart = new NCartesianChart ();
			chart.Series.Add (bars);
			// Clearing before adding leaves exactly one chart and one title, however often
			// ShowChart is called.
			chartView.Surface.Charts.Clear ();
			chartView.Surface.Charts.Add (chart);
			chartView.Surface.Titles.Clear ();
			chartView.Surface.Titles.Add (Title);
		}
	}
}
