/*
 * Window controller that loads the frmInput nib and carries the dialog's title and input text both
 * ways; callers set them before touching Window and read input after OK.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register("frmInputController")]
	public class frmInputController : NSWindowController
	{
		internal string input;
		internal string title;

		public frmInputController (IntPtr handle) : base (handle)
		{
		}
		[Export("initWithCoder:")]
		public frmInputController (NSCoder coder) : base (coder)
		{
		}
		public frmInputController () : base ("frmInput")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		//strongly typed window accessor
		public new frmInput Window {
			get {
				return (frmInput)base.Window;
			}
		}
	}
}
