/*
 * Window controller that loads the nib named "frmPT" and returns its window as FrmPT through a
 * typed Window property; its AwakeFromNib only calls the base.
 */
using System;
using Foundation;
using AppKit;
using Mono.Data;
using Mono.Data.Sqlite;

namespace GalroVex
{
	[Register ("frmPTController")]
	public class frmPTController : NSWindowController
	{
		public frmPTController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmPTController (NSCoder coder) : base (coder)
		{
		}
		
		public frmPTController () : base ("frmPT")
		{
		}

        public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
		}
		
		public new FrmPT Window {
			get { return (FrmPT)base.Window; }
		}
	}
}
