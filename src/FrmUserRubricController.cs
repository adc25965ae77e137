/*
 * Window controller for the user rubric window. The parameterless constructor loads the
 * "FrmUserRubric" nib, and Window returns the loaded window cast to FrmUserRubric.
 */
using CoreGraphics;
using Foundation;
using GalroVex;
using System;
using static GalroVex.ModDeclare;
using static GalroVex.ModLocal;
using static GalroVex.ModMain;
using static GalroVex.ModUser;

namespace GalroVex
{
	[Register("FrmUserRubricController")]
    public class FrmUserRubricController : AppKit.NSWindowController
    {
       
		public FrmUserRubricController(IntPtr handle) : base(handle)
        {
        }
        
		[Export("initWithCoder:")]
        public FrmUserRubricController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public FrmUserRubricController() : base("FrmUserRubric")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

        }

        public new FrmUserRubric Window
        {
            // The cast throws if the nib's window isn't a FrmUserRubric.
            get { return (FrmUserRubric)base.Window; }
        }
    }
	
	
}
