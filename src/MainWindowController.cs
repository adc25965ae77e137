/*
 * Controller for the main window, built from a native handle, from a nib coder, or directly from
 * the MainWindow nib, which exposes its window typed as MainWindow.
 */
using System;

using Foundation;
using AppKit;

namespace GalroVex
{
	[Register("MainWindowController")]
	public partial class MainWindowController : NSWindowController
	{
		public MainWindowController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MainWindowController(NSCoder coder) : base(coder)
		{
		}

		public MainWindowController() : base("MainWindow")
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		public override void ShowWindow(NSObject sender)
		{
			base.ShowWindow(sender);
		}

		/// <summary>
		/// The cast throws if the controller's window is not a MainWindow.
		/// </summary>
		public new MainWindow Window
		{
			get
			{
				return (MainWindow)base.Window;
			}
		}
	}
}
