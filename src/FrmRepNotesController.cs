/*
 * Window controller for the notes window: it loads the "frmRepNotes" nib and carries the rubric
 * that FrmRepNotes reads in its AwakeFromNib.
 */
using System;
using AppKit;
using Foundation;
using GalroVex;
using static GalroVex.ModDeclare;

namespace GalroVex
{
	[Register ("frmRepNotesController")]
	public class frmRepNotesController : NSWindowController
	{
				
		/// <summary>
		/// Must be set before the window loads.
		/// </summary>
		internal Rubric lSymp;
		
		public frmRepNotesController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmRepNotesController (NSCoder coder) : base (coder)
		{
		}
		
		public frmRepNotesController() : base("frmRepNotes")
		{
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

		}
		
    	public new FrmRepNotes Window
	    {
    		get {return (FrmRepNotes) base.Window; }
    	}
		
		
	}
}
