/*
 * Window controller that loads the frmPassword nib and returns its window typed as frmPassword.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
	[Register ("frmPasswordController")]
	public class frmPasswordController : NSWindowController
	{
		public frmPasswordController (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public frmPasswordController(NSCoder coder) : base(coder)
        {
        }

        public frmPasswordController() : base("frmPassword")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        /// <summary>
        /// The cast throws if the nib's window is of another type.
        /// </summary>
        public new frmPassword Window => (frmPassword)base.Window;
    }
}
