using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

namespace GalroVex
{
	/// <summary>
	/// Controller for the About window, loaded from the frmAbout nib.
	/// </summary>
	[Register ("frmAboutController")]
	public class frmAboutController : AppKit.NSWindowController
	{
		#region Constructors
		// Called when created from unmanaged code
		public frmAboutController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmAboutController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public frmAboutController () : base ("frmAbout")
		{
		}
		
		// Shared initialization code
		public override void AwakeFromNib ()
		{
            base.AwakeFromNib();
        }
        #endregion

        //strongly typed window accessor
        public new frmAbout Window {
			get {
				// The cast holds only while the nib's window is of class frmAbout.
				return (frmAbout)base.Window;
			}
		}
	}
}
