/*
 * Loads the frmMMBooks nib and carries the sAbb and sSearch strings used by FrmMMBooks.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register("frmMMBooksController")]
	public class frmMMBooksController : NSWindowController
	{
		/// <summary>
		/// FrmMMBooks reads both fields when its window wakes from the nib, so set them first. On
		/// OK it replaces sSearch with the checked words.
		/// </summary>
		internal string sAbb;
		internal string sSearch;

		#region Constructors
		public frmMMBooksController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public frmMMBooksController(NSCoder coder) : base(coder)
		{
		}
		
		public frmMMBooksController() : base("frmMMBooks")
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		public new FrmMMBooks Window
		{
			get { return (FrmMMBooks)base.Window; }
		}
	}	
	#endregion
}
