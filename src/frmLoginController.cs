/*
 * Window controller that loads the frmLogin nib and returns its window typed as frmLogin; the cast
 * throws if the nib's window is of another class.
 */
using System;
using Foundation;
using AppKit;
using UserNotifications;
 
namespace GalroVex
{
	[Register("frmLoginController")]
	public class frmLoginController : NSWindowController
	{
		
		public frmLoginController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmLoginController (NSCoder coder) : base (coder)
		{
		}
		
		public frmLoginController () : base ("frmLogin")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		public new frmLogin Window {
			get { return (frmLogin)base.Window; }
		}
	}
}
