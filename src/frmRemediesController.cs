/*
 * Window controller that loads the frmRemedies nib and returns its window as frmRemedies. Its
 * internal fields carry the rubric, popup value, tag, title and remedy that the window reads from
 * its controller.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
	[Register("frmRemediesController")]
	public class frmRemediesController : NSWindowController
	{
		// Set before Window is first read: the window's AwakeFromNib and RemView read them.
		internal Rubric r;
		internal int nPopUpValue;
		internal bool bVersion2;
		internal string sTag = "";
		internal string sTitle = "";
		internal Remedy Rx;

		public frmRemediesController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public frmRemediesController (NSCoder coder) : base (coder)
		{
		}

		public frmRemediesController () : base ("frmRemedies")
		{
		}

		public new frmRemedies Window {
			get { return (frmRemedies)base.Window; }
		}
	}
}
