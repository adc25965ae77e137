using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace GalroVex
{
    partial class frmClassController
	{
		#region Constructors

		// Called when created from unmanaged code
		public frmClassController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public frmClassController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public frmClassController() : base("frmClass")
		{
		}

        #endregion

        /// <summary>
        /// Nothing is added to the base nib wake-up; the window sets up its own controls in
        /// frmClass.AwakeFromNib.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        //strongly typed window accessor
        public new frmClass Window
		{
			// The cast assumes the nib named "frmClass" has a frmClass window; any other window
			// class throws InvalidCastException here.
			get { return (frmClass)base.Window; }
		}

	}
}
