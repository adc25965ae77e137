using System;

using Foundation;

using AppKit;
using CoreGraphics;
using System.CodeDom.Compiler;

namespace GalroVex
{
	[Register ("frmBookOrder")]
	public partial class FrmBookOrder : NSWindow
	{
		internal NSScrollView svBO1;
		internal NSScrollView svBO2;
		internal NSScrollView svBO3;
		internal NSScrollView svBO4;
		internal NSScrollView svBO5;
		internal NSScrollView svBO6;
		internal NSTableView tvBO1;
		internal NSTableView tvBO3;
		internal NSTableView tvBO5;
		internal NSTableView tvBO2;
		internal NSTableView tvBO4;
		internal NSTableView tvBO6;
		internal NSTabView tbBO;
		internal NSButton chb1;
		internal NSButton chb2;
		internal NSButton chb3;

		#region Constructors

		// Called when created from unmanaged code
		public FrmBookOrder (nint handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmBookOrder (NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
