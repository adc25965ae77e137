/*
 * Window controller for the frmRepChart nib. It holds the chart's rubric, remedy and
 * cross-reference data, plus three colours taken from ModDeclare.fntCol. The index constructor
 * rereads those colours and falls back to white, orange and green when an entry is null.
 * AwakeFromNib sets the minimum window size and loads the symptom font into localfntRep.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

using System.Collections.Generic;

namespace GalroVex
{
	[Register("frmRepChartController")]

	public class frmRepChartController : NSWindowController
	{ 


		internal CBRubric[] aRubric;

        internal List<RCRemedy> aRx = new List<RCRemedy>();

        internal Remedy[,] arRems;
		internal int Index;
        internal NSColor cRx = ModDeclare.fntCol[5];
        internal NSColor cRx1 = ModDeclare.fntCol[11];
        internal NSColor cRx2 = ModDeclare.fntCol[12];

        internal List<XRefList> asRepList = new List<XRefList>();
        internal List<ModDeclare.XRefData> asRepXRefData = new List<ModDeclare.XRefData>();
        internal ModDeclare.MyFont localfntRep;

        #region Constructors

        // Called when created from unmanaged code
        public frmRepChartController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmRepChartController (NSCoder coder) : base (coder)
		{
		}

		// Shared initialization code
		public frmRepChartController(int i) : base ("frmRepChart")
		{
			// The null fallbacks below apply only in this constructor; the other constructors keep
			// the field-initializer values, which may be null.
			Index = i;
            cRx = ModDeclare.fntCol[5];
            cRx1 = ModDeclare.fntCol[11];
            cRx2 = ModDeclare.fntCol[12];
            if (cRx == null)
                cRx = NSColor.White;
            if (cRx1 == null)
                cRx1 = NSColor.Orange;
            if (cRx2 == null)
                cRx2 = NSColor.Green;  
		}

        //strongly typed window accessor
        public new FrmRepChart Window
		{
			get { return (FrmRepChart)base.Window; }
		}

		public frmRepChartController() : base("frmRepChart")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The window can't be resized below 400 by 200.
            Window.MinSize = new CGSize(400, 200);
            // Fills localfntRep through ref from the "Rep Symptom Font" setting and
            // ModDeclare.nRpSF.
            ModLoadSave.LoadFontSettings("Rep Symptom Font", ModDeclare.nRpSF, ref localfntRep);
        }
        #endregion
    }
}
