/*
 * Window controller that, when made with no arguments, loads the window named FrmTxtView2 and
 * returns it typed as FrmTxtView2, so its members can be reached without a cast.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register ("FrmTxtView2Controller")]
	public class FrmTxtView2Controller : NSWindowController 
	{
		public FrmTxtView2Controller (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public FrmTxtView2Controller (NSCoder coder) : base (coder)
		{
		}
		
		public FrmTxtView2Controller () : base ("FrmTxtView2")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		public new FrmTxtView2 Window
		{
			get { return (FrmTxtView2)base.Window; }
		}
	}
}
