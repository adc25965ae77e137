/*
 * Window controller that, when made with no arguments, loads the window named frmQSearch and
 * returns it typed as frmQSearch, so its members can be reached without a cast.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register ("frmQSearchController")]
	public class frmQSearchController : NSWindowController 
	{
		public frmQSearchController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmQSearchController (NSCoder coder) : base (coder)
		{
		}
		
		public frmQSearchController () : base ("frmQSearch")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		public new frmQSearch Window
		{
			get { return (frmQSearch)base.Window; }
		}
	}
}
