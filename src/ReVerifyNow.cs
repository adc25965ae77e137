/*
 * Opens a window that re-runs the licence check: it checks once as it opens, and again each time
 * Retry is pressed. The result goes into the message text and the two flags, which the caller can
 * read once the window closes. Genuine, or a refused activation, counts as decisive: Retry is
 * hidden, and after a retry the window closes itself. A server that cannot be reached, or an
 * exception, leaves both flags false and keeps Retry available.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace GalroVex
{
	// Re-checks an activated licence that is no longer verified. bDialogResult: genuine again;
	// noLongerActivated: the server refused the activation (not merely unreachable).
	[Register("ReVerifyNow")]
	public class ReVerifyNow : NSWindow
	{
		/// <summary>
		/// Both flags are only ever set from false to true, so a later retry cannot clear them;
		/// both false means the last check hit an internet error or an exception.
		/// </summary>
		internal bool bDialogResult = false;
		internal bool noLongerActivated = false;
		TurboActivate ta;
		uint DaysBetweenChecks, GracePeriodLength;
		NSTextField lblMessage;
		NSButton btnRetry, btnClose;

		public ReVerifyNow (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ReVerifyNow (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Builds every control in code before calling Verify, because Verify writes to lblMessage
		/// and btnRetry.
		/// </summary>
		public ReVerifyNow (TurboActivate ta, uint daysBetweenChecks, uint gracePeriodLength) : base ()
		{
			this.ta = ta;
			DaysBetweenChecks = daysBetweenChecks;
			GracePeriodLength = gracePeriodLength;
			Delegate = new FDelegate ();
			Title = ModLocal.GetLocalString("Re-verify activation");
			SetFrame (new CGRect (300, 300, 470, 200), true);

			lblMessage = new NSTextField (new CGRect (20, 70, 430, 110));
			lblMessage.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 14);
			lblMessage.Editable = false;
			lblMessage.Bordered = false;
			lblMessage.BackgroundColor = NSColor.Clear;
			ContentView.AddSubview (lblMessage);

			btnRetry = new NSButton (new CGRect (225, 20, 110, 24));
			btnRetry.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
			btnRetry.Title = ModLocal.GetLocalString("Retry");
			// Closes only after a decisive result; after an internet error or exception the window
			// stays open for another try.
			btnRetry.Activated += (s, e) => { Verify (); if (bDialogResult || noLongerActivated) BtnClose_Click (s, e); };
			ContentView.AddSubview (btnRetry);

			btnClose = new NSButton (new CGRect (340, 20, 110, 24));
			btnClose.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
			btnClose.Title = ModLocal.GetLocalString("Close");
			btnClose.Activated += BtnClose_Click;
			ContentView.AddSubview (btnClose);

			Verify ();
		}

		void Verify ()
		{
			try {
				// Genuine and GenuineFeaturesChanged both count as success, InternetError changes
				// no flag, and every other result sets noLongerActivated.
				IsGenuineResult igr = ta.IsGenuine (DaysBetweenChecks, GracePeriodLength, true, false);
				if (igr == IsGenuineResult.Genuine || igr == IsGenuineResult.GenuineFeaturesChanged) {
					bDialogResult = true;
					lblMessage.StringValue = ModLocal.GetLocalString("Vision is activated on this computer");
				} else if (igr == IsGenuineResult.InternetError) {
					lblMessage.StringValue = ModLocal.GetLocalString("Vision must re-verify its activation, but the activation server could not be reached. Connect to the internet and press Retry.");
				} else {
					noLongerActivated = true;
					lblMessage.StringValue = ModLocal.GetLocalString("Vision is no longer activated on this computer.");
				}
			} catch (TurboActivateException ex) {
				lblMessage.StringValue = ModLocal.GetLocalString("Failed to check if activated:") + " " + ex.Message;
			}
			// Once either flag is set, Close is the only button left.
			btnRetry.Hidden = bDialogResult || noLongerActivated;
		}

		void BtnClose_Click (object sender, EventArgs e)
		{
			Close ();
		}
	}
}
