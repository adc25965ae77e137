/*
 * Window controller that loads the FrmTxtView nib and returns its window typed as FrmTxtView; the
 * cast in Window throws if the nib's window is of another class.
 */
using System;
using Foundation;
using AppKit;
using UserNotifications;
 
namespace GalroVex
{
	[Register("FrmTxtViewController")]
	public class FrmTxtViewController : NSWindowController
	{
		
		public FrmTxtViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public FrmTxtViewController (NSCoder coder) : base (coder)
		{
		}
		
		public FrmTxtViewController () : base ("FrmTxtView")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		public new FrmTxtView Window {
			get { return (FrmTxtView)base.Window; }
		}
	}
}
