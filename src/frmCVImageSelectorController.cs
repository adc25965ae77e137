/*
 * Window controller for the frmCVImageSelector window, created from a native handle, from a coder
 * or from that nib name; it holds an IsAdded flag and an ImageFileName and returns its window
 * already typed as frmCVImageSelector.
 */
using System;
using GalroVex;
using AppKit;
using Foundation;

namespace GalroVex
{
	[Register ("frmCVImageSelectorController")]
	public class frmCVImageSelectorController : NSWindowController
	{
		internal bool IsAdded;
		internal string ImageFileName;
		
		public frmCVImageSelectorController(IntPtr handle) : base(handle)
		{

		}

		[Export ("initWithCoder:")]
		public frmCVImageSelectorController (NSCoder coder) : base (coder)
		{
		}

		public frmCVImageSelectorController () : base ("frmCVImageSelector")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		}

		new public frmCVImageSelector Window {
			get { return (frmCVImageSelector)base.Window; }
		}
	}
}
