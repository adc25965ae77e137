/*
 * Loads the frmCboRubric nib and exposes its window with the frmCboRubric type.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register("frmCboRubricController")]
	public class frmCboRubricController : NSWindowController
	{
		#region Constructors
		public frmCboRubricController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public frmCboRubricController(NSCoder coder) : base(coder)
		{
		}
		
		public frmCboRubricController() : base("frmCboRubric")
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		/// <summary>
		/// Casts the base window, so it throws if the nib's window is of another class.
		/// </summary>
		public new frmCboRubric Window
		{
			get { return (frmCboRubric)base.Window; }
		}
	}	
	#endregion
}
