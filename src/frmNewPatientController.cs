using System;
using AppKit;
using Foundation;
using Nevron.Nov;
using Nevron.Nov.Chart;
using UniformTypeIdentifiers;
using System.Runtime.CompilerServices;
using GalroVex;

namespace GalroVex
{
    [Register("frmNewPatientController")]
    public class frmNewPatientController : NSWindowController
    {
        /// <summary>
        /// Starts false for each new controller; nothing shown here sets it.
        /// </summary>
        internal bool IsAdded=false;

        #region Constructors

        // Called when created from unmanaged code
        public frmNewPatientController(nint handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public frmNewPatientController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public frmNewPatientController() : base("frmNewPatient")
        {
        }

        #endregion

        //strongly typed window accessor
        public new FrmNewPatient Window {
            get { return (FrmNewPatient)base.Window; }
        }

        /// <summary>
        /// Only forwards to the base class; the window gets no extra setup here.
        /// </summary>
        public override void AwakeFromNib()
        {

            base.AwakeFromNib();
        }
    }
}
