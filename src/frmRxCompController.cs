/*
 * Controls the window loaded from the frmRxComp nib. The int constructor records an index,
 * AwakeFromNib sets a 400 by 200 minimum size, and Window returns the base window cast to
 * FrmRxComp, which throws if it is another type.
 */
using Foundation;
using AppKit;
using System;
using System.CodeDom.Compiler;

namespace GalroVex
{
	[Register ("frmRxCompController")]
	public class frmRxCompController : NSWindowController
	{
		internal int Index;
		internal FrmRxSearch CalledBy;
		public frmRxCompController (IntPtr handle) : base (handle)
		{
			
		}
		
		[Export ("initWithCoder:")]
		public frmRxCompController (NSCoder coder) : base (coder)
		{
		}

		public frmRxCompController (int i) : base ("frmRxComp")
		{
			this.Index = i;			
		}

		public frmRxCompController () : base ("frmRxComp")
		{
		}
				
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Window.MinSize = new CoreGraphics.CGSize (400, 200);
		}
		
		public new FrmRxComp Window {
			get { return (FrmRxComp)base.Window; }
		}
	}
}
