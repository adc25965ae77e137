/*
 * Window controller that loads the FrmRubric nib and returns its window typed as FrmRubric.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
	[Register ("FrmRubricController")]
	public class FrmRubricController : NSWindowController
	{
		public FrmRubricController (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public FrmRubricController(NSCoder coder) : base(coder)
        {
        }

        public FrmRubricController() : base("FrmRubric")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        /// <summary>
        /// The cast throws if the nib's window is of another type.
        /// </summary>
        public new FrmRubric Window => (FrmRubric)base.Window;
    }
}
