/*
 * Panel that lists every colour theme as a clickable ColourSelector row, with an OK button below.
 * Clicking a row applies that theme at once. The panel runs as a sheet through NSApplication, so
 * each way of closing it ends the sheet before closing the panel.
 */
using AppKit;
using Foundation;
using System;
using CoreGraphics;

namespace GalroVex
{
	[Register ("ThemesSheet")]
	public class ThemesSheet : NSPanel
	{
		[Outlet]
		NSComboBox cbChapter { get; set; }

		[Outlet]
		NSButton chkIgnoreNoRem { get; set; }

		[Outlet]
		NSTextField loginPassword { get; set; }

		[Outlet]
		NSTextField loginUser { get; set; }

		[Outlet]
		NSButtonCell rbFirst { get; set; }

		[Outlet]
		NSButtonCell rbPosn { get; set; }

		[Outlet]
		NSTextField Text1 { get; set; }

		[Outlet]
		NSTextField Text2 { get; set; }

		[Outlet]
		NSTextField Text3 { get; set; }

		[Outlet]
		NSTextField Text4 { get; set; }

		[Outlet]
		LoginSheet window { get; set; }

		public ThemesSheet (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ThemesSheet (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize()
		{

		}

		public override void KeyDown(NSEvent theEvent)
		{
			// Ends the sheet on key code 53, or on key code 13 with Command held; base.KeyDown is
			// not called, so other keys go no further.
			if ((theEvent.KeyCode == (ushort)53) || ((theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask)&&theEvent.KeyCode == 13)))
			{
				NSApplication.SharedApplication.EndSheet(this);
				Close();
				return;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			ColourSelector tmpView;
			// One-based count, matching the index that ColourSelector uses to read MyColourThemes.
			int nCount = 1;

			foreach (ColourTheme theme in ModDeclare.MyColourThemes) {
				// Rows step down 24 points from y = 320; for example, the third theme sits at 320
				// - 2 * 24 = 272.
				tmpView = new ColourSelector(new CGRect(0, 320-((nCount-1)*24), Frame.Width, 24));
				tmpView.nTag = nCount;
				ContentView.AddSubview(tmpView);
				nCount++;
			}

			NSButton btn = new NSButton(new CGRect(0, 0, 720, 24));
			btn.BezelStyle = NSBezelStyle.Rounded;
			btn.Title = ModLocal.GetLocalString ("OK");
			btn.Activated += BOK_Activated;
			ContentView.AddSubview(btn);

			ModMain.SetLocalText (this);

		}

		void BOK_Activated(object sender, EventArgs e)
		{
			switch(ModDeclare.nTabCtlIndex)
			{
			case 1:
				break;
			case 2:
				break;
			case 3:
				break;
			case 4:
				break;
			case 5:
				break;
			}

			// Ending the sheet before closing returns the parent window to normal input.
			NSApplication.SharedApplication.EndSheet(this);
			Close();
		}

		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and then set to null, so a second call skips outlets that
			// are already released.
			if (cbChapter != null) {
				cbChapter.Dispose ();
				cbChapter = null;
			}

			if (chkIgnoreNoRem != null) {
				chkIgnoreNoRem.Dispose ();
				chkIgnoreNoRem = null;
			}

			if (loginPassword != null) {
				loginPassword.Dispose ();
				loginPassword = null;
			}

			if (loginUser != null) {
				loginUser.Dispose ();
				loginUser = null;
			}

			if (rbFirst != null) {
				rbFirst.Dispose ();
				rbFirst = null;
			}

			if (rbPosn != null) {
				rbPosn.Dispose ();
				rbPosn = null;
			}

			if (Text1 != null) {
				Text1.Dispose ();
				Text1 = null;
			}

			if (Text2 != null) {
				Text2.Dispose ();
				Text2 = null;
			}

			if (Text3 != null) {
				Text3.Dispose ();
				Text3 = null;
			}

			if (Text4 != null) {
				Text4.Dispose ();
				Text4 = null;
			}

			if (window != null) {
				window.Dispose ();
				window = null;
			}
		}
	}
}
