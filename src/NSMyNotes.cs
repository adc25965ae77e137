using Nevron.Nov;
using Nevron.Nov.Editors;
using Nevron.Nov.Layout;
using Nevron.Nov.Mac;
using Nevron.Nov.Text;
using Nevron.Nov.UI;
using Nevron.Nov.Graphics;
using System;

using AppKit;
using Foundation;
using CoreGraphics;

namespace GalroVex
{
	/// <summary>
	/// Notes font window; lets the user choose a font name and a size from 6 to 36.
	/// </summary>
	[Register("FrmMMFont")]
	public class FrmMMFont : NSWindow
	{
        internal NFontNameThumbnailComboBox fpSelect;
		internal NSComboBox cbMMFont;

		#region Constructors

		// Called when created from unmanaged code
		public FrmMMFont(IntPtr handle)
			: base(handle)
		{}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public FrmMMFont(NSCoder coder)
			: base(coder)
		{}

		// Shared initialization code, called from AwakeFromNib
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The delegate ends the modal session when the window closes.
			Delegate = new MMFontDelegate();

			fpSelect = new NFontNameThumbnailComboBox
			{
                FontName = ModDeclare.MMFont.Name
			};

			try {
				// Selects the list item that matches the stored font name.
				for (int i = 0; i < fpSelect.Items.Count; i++) {
					if (fpSelect.Items[i].Text == ModDeclare.MMFont.Name) {
						fpSelect.SelectedIndex = i;
						break;
					}
				}
				// An unknown font name falls back to the first entry in the list.
				if (fpSelect.SelectedIndex == -1) {
					fpSelect.SelectedIndex = 0;
				}
			} catch {}

			// Add the nova widget
			NNovWidgetHost host = new NNovWidgetHost(fpSelect);
			// The font picker sits above the size box, which is placed at y 20.
			host.Frame = new CGRect(10, 50, 180, 30);
			host.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			ContentView.AddSubview(host);


			cbMMFont = new NSComboBox();
			cbMMFont.Frame = new CGRect(10, 20, 180, 30);
			cbMMFont.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			cbMMFont.VisibleItems = 10;
			// The size list runs from 6 to 36, since the upper bound is exclusive.
			for (int i = 6; i < 37; i++) 
			{
				cbMMFont.Add(new NSString(((i).ToString())));
			}

			try {
				// A stored size that is not a whole number from 6 to 36 finds no item, so nothing
				// is selected.
				var x = cbMMFont.IndexOf(new NSString(ModDeclare.MMFont.Size.ToString()));
				if (x > -1) {
					cbMMFont.SelectItem(x);
					cbMMFont.ScrollItemAtIndexToTop(x);
				}
			} catch {}
			ContentView.AddSubview(cbMMFont);
		}
		#endregion
	}
	class MMFontDelegate : NSWindowDelegate
	{
		public override void WillClose(NSNotification notification)
		{
			// Without StopModal, the RunModal call that showed this window would never return.
			NSApplication.SharedApplication.StopModal();
		}
	}

    [Register("FrmMMFontController")]
    public class FrmMMFontController : NSWindowController
    {

        #region Constructors

        // Called when created from unmanaged code
        public FrmMMFontController(IntPtr handle) : base(handle) { }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public FrmMMFontController(NSCoder coder) : base(coder) { }

        // Call to load from the XIB/NIB file
        public FrmMMFontController() : base("FrmMMFont") { }

        // Shared initialization code
        public override void AwakeFromNib() {

			base.AwakeFromNib();

        }

		#endregion

        /// <summary>
        /// Returns the correctly typed window from the Window property
        /// </summary>
		new public FrmMMFont Window {
			// Casts the base window; the result is only valid when the XIB window class is
			// FrmMMFont.
			get { return (FrmMMFont)base.Window; }
		}
    }
}
