/*
 * Startup licensing window: on load it builds its own controls, asks ModDeclare.ta whether this
 * copy is genuinely activated, and then either loads the full book set or shows trial and
 * product-key controls. Activate stores and activates a key, Buy opens a purchase page, and Close
 * ends the process with code 1. Continue rechecks activation, loads the matching books and ends
 * the modal session with StopModal. isGenuine is the state shared by the startup check and the
 * Continue recheck; ShowTrial and DisableAppFeatures only change what the label, key box and
 * buttons show.
 */
using System;
using Foundation;
using System.Timers;
using System.Diagnostics;
using AppKit;
using CoreGraphics;

namespace GalroVex
{
	[Register("TestTrial")]
	public class TestTrial : NSWindow
	{
		/// <summary>
		/// Set by the startup check and again by CheckIfActivated.
		/// </summary>
		bool isGenuine = false;
		NSTextField lblTrialMessage, txtCode;
		NSButton btnActivate, btnClose, btnBuy, btnContinue;

		/// <summary>
		/// The startup check and ReVerifyNow both get these two values.
		/// </summary>
		const uint DaysBetweenChecks = 14;
		const uint GracePeriodLength = 7;
		/// <summary>
		/// The same flags go to UseTrial and to TrialDaysRemaining, so the day count refers to the
		/// trial just used.
		/// </summary>
		private readonly TA_Flags trialFlags = (TA_Flags.TA_USER | TA_Flags.TA_VERIFIED_TRIAL);

		public TestTrial (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public TestTrial (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Delegate = new TTDelegate ();

			// The nib's first subview t is re-added after the new full-frame view u, which puts t
			// back in front of u; u later holds the two link buttons.
			var t = ContentView.Subviews [0];
			var u = new NSView (ContentView.Frame);

			ContentView.AddSubview (u);
			ContentView.AddSubview (t);

			// Frames are fixed coordinates from the content view's bottom-left; the key box, trial
			// label and the button row at y 100 sit on top of both views.
			txtCode = new NSTextField (new CGRect (20, 140, 430, 24));
			txtCode.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 14);
			txtCode.PlaceholderString = ModLocal.GetLocalString("Enter your Product key here");
			ContentView.AddSubview (txtCode);

			lblTrialMessage = new NSTextField (new CGRect (20, 200, 430,140));
			lblTrialMessage.StringValue = ModLocal.GetLocalString("Your trial expires in");
			lblTrialMessage.Hidden = true;
			lblTrialMessage.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 14);
			lblTrialMessage.Editable = false;
			lblTrialMessage.BackgroundColor = NSColor.Clear;
			lblTrialMessage.Bordered = false;
			lblTrialMessage.TextColor = NSColor.Black;
			ContentView.AddSubview (lblTrialMessage);

			btnActivate = new NSButton (new CGRect (20, 100, 110, 24));
			btnActivate.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
			btnActivate.Title = ModLocal.GetLocalString("Activate");
			btnActivate.Activated += BtnActivate_Click;
			ContentView.AddSubview (btnActivate);

			btnClose = new NSButton (new CGRect (365, 100, 110, 24));
			btnClose.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
			btnClose.Title = ModLocal.GetLocalString("Close");
			btnClose.Activated += BtnClose_Click;
			ContentView.AddSubview (btnClose);

			btnBuy = new NSButton (new CGRect (135, 100, 110, 24));
			btnBuy.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
			btnBuy.Title = ModLocal.GetLocalString("Buy");
			btnBuy.Activated += BtnBuy_Click;
			ContentView.AddSubview (btnBuy);

			btnContinue = new NSButton (new CGRect (250, 100, 110, 24));
			btnContinue.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
			btnContinue.Title = ModLocal.GetLocalString("Continue");
			btnContinue.Activated += BtnContinue_Click;
			ContentView.AddSubview (btnContinue);
			// The link target is kept in ToolTip, which LblMessage_Activated opens.
			var l = new URLButton(new CGRect (20, 30, 160, 18)) { Title ="support@draleza.example",ToolTip ="mailto:support@draleza.example", Bordered = false, Alignment = NSTextAlignment.Left};
			l.AddCursorRect(l.Frame, NSCursor.PointingHandCursor);
			l.Activated += LblMessage_Activated;
			u.AddSubview(l);
			var lblMessageURL = new URLButton(new CGRect (ContentView.Frame.Width  - 214, 30, 201, 18)) { Title="Draleza Ltd. www.draleza.example",ToolTip = "http://www.draleza.example", Bordered= false, Alignment=NSTextAlignment.Left};
			lblMessageURL.AddCursorRect(lblMessageURL.Frame, NSCursor.PointingHandCursor);
			lblMessageURL.Activated += LblMessage_Activated;
			u.AddSubview(lblMessageURL);

			try {
				// InternetError counts as genuine, so a failed online check does not block the
				// copy.
				IsGenuineResult result = ModDeclare.ta.IsGenuine (DaysBetweenChecks, GracePeriodLength, true, false);
				isGenuine = result == IsGenuineResult.Genuine || result == IsGenuineResult.GenuineFeaturesChanged || result == IsGenuineResult.InternetError;
				// An activated copy that failed the check gets the ReVerifyNow dialog. Passing
				// makes it genuine; failing while still activated exits with code 1; a copy no
				// longer activated falls through to the trial screen.
				if (!isGenuine && ModDeclare.ta.IsActivated()) {
					ReVerifyNow reverify = new ReVerifyNow (ModDeclare.ta, DaysBetweenChecks, GracePeriodLength);
					if (reverify.bDialogResult) {
						isGenuine = true;
					} else {
						if (!reverify.noLongerActivated) {
							System.Environment.Exit (1);
							return;
						}
					}
				}
			} catch (TurboActivateException err) {
				ModMain.ShowMessage (ModLocal.GetLocalString("Failed to check if activated") + ": " + ModLocal.GetLocalString(err.Message));
				System.Environment.Exit (1);
				return;
			}

			// A copy that is not genuine gets the trial controls; a genuine copy loads the full
			// book set.
			if (!isGenuine) {
				ShowTrial (!isGenuine);
			} else {
				if (isGenuine)
					ModMain2.LoadValidBooksLime ();
			}
		}
	
		void LblMessage_Activated (object sender, EventArgs e)
		{
			// sender is one of the two link buttons, and its ToolTip holds the URL.
			NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl ((sender as NSButton).ToolTip));
		}

		void BtnActivate_Click (object sender, EventArgs e)
		{
			try {
				TA_Flags flags = TA_Flags.TA_USER;
				// CheckAndSavePKey validates and stores the key, then Activate runs with the user
				// name; any failure, including Activate throwing, goes to the catch.
				if (ModDeclare.ta.CheckAndSavePKey (txtCode.StringValue, flags)) {
					string un = (string)NSString.FromData (((NSString)System.Environment.UserName).Encode (NSStringEncoding.UTF8, false), NSStringEncoding.UTF16LittleEndian);

					ModDeclare.ta.Activate (un);
					lblTrialMessage.StringValue = ModLocal.GetLocalString("Vision is activated on this computer");
					ModMain.ShowMessage ( ModLocal.GetLocalString("Vision has been activated"));
					// ShowTrial or DisableAppFeatures may have hidden or disabled Continue, so a
					// successful activation brings it back.
					btnContinue.Hidden = false;
					btnContinue.Enabled = true;
				} else {
					ModMain.ShowMessage (ModLocal.GetLocalString("Please enter a valid Product Key below"));
				}
			} catch (Exception fw) {
				// The error text is shown as a gray line near the bottom of the nib's first
				// subview.
				NSTextField lblMessage;
					lblMessage = new NSTextField (new CGRect (20, 10, 400, 20)) {
						TextColor = NSColor.Gray
					};
				lblMessage.StringValue = fw.Message;
				var w = ContentView.Subviews [0];
				w.AddSubview(lblMessage);
			}
		}

		void BtnBuy_Click (object sender, EventArgs e)
		{
			// The Buy link is read from key Buylink in section Settings of the ini file under
			// sResPath, with a built-in fallback.
			var v = ModDeclare.sResPath + "VisionWeb.ini";
			NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (ModMain.GetStringValue("Settings", "Buylink", "http://www.shop.draleza.example/ourshop/cat_713843-DRAVIRIO.html", v)));
		}

		void BtnClose_Click (object sender, EventArgs e)
		{
			System.Environment.Exit (1);
		}

		void BtnContinue_Click (object sender, EventArgs e)
		{
			// Books are loaded before StopModal ends the modal run. StopModal runs even when the
			// recheck failed and loaded nothing.
			P_Exited (sender, e);
			NSApplication.SharedApplication.StopModal ();
		}

		void P_Exited (object sender, EventArgs e)
		{
			// check if now activated
			CheckIfActivated ();
		}

		private delegate void IsActivatedDelegate ();

		private void CheckIfActivated ()
		{
			bool bIsActivated = false;
			try {
				// A failed query shows the message and returns with no books loaded.
				bIsActivated = ModDeclare.ta.IsActivated ();
			} catch (TurboActivateException ex) {
				ModMain.ShowMessage (ModLocal.GetLocalString ("Failed to check if activated") + ": " + ModLocal.GetLocalString (ex.Message));
				return;
			}

			// When activated, the full books load and the trial controls are hidden; otherwise the
			// default books load.
			if (bIsActivated) {
				isGenuine = true;
				ReEnableAppFeatures ();
				ShowTrial (false);
			} else {
				ModMain2.LoadDefaultBooks ();
			}
		}

		private void ShowTrial (bool show)
		{
			// Two states. 1) This is not yet activated. 2) We're in the Trial period
			lblTrialMessage.Hidden = !show;
			btnActivate.Hidden = !show;

			// In either state, a stored valid key is shown in the key box.
			if (ModDeclare.ta.IsProductKeyValid ()) {
				txtCode.StringValue = ModDeclare.ta.GetPKey ();
			}

			if (show) {
				// UseTrial is called before TrialDaysRemaining is read. An error from either
				// disables Continue with the message and ends here.
				uint trialDaysRemaining = 0;
				try {
					string un = (string)NSString.FromData (((NSString)System.Environment.UserName).Encode (NSStringEncoding.ASCIIStringEncoding, false), NSStringEncoding.UTF8);

					ModDeclare.ta.UseTrial (trialFlags,un);
					trialDaysRemaining = ModDeclare.ta.TrialDaysRemaining (trialFlags);
				} catch (TurboActivateException ex) {
					DisableAppFeatures (ModLocal.GetLocalString("Unable to start Vision") + ": " + ModLocal.GetLocalString(ex.Message));
					return;
				}

				// For language 2, Buy and Continue are hidden, the remaining titles go through
				// ModLocal again, and the label gets a fixed notice whatever the days left.
				if (ModDeclare.nLangNum == 2) {
					btnBuy.Hidden = true;
					btnBuy.Title = ModLocal.GetLocalString(btnBuy.Title);
					btnActivate.Title = ModLocal.GetLocalString(btnActivate.Title);
					btnClose.Title = ModLocal.GetLocalString(btnClose.Title);
					btnContinue.Title = ModLocal.GetLocalString(btnContinue.Title);
					btnContinue.Hidden = true;
					if (trialDaysRemaining == 0)
						DisableAppFeatures ("Vision ist auf Ihrem Computer noch nicht installiert worden." + Environment.NewLine + Environment.NewLine + "Geben Sie einen gültigen Aktivierungs Code (Product key) ein.");
					else
						DisableAppFeatures ("Vision ist auf Ihrem Computer noch nicht installiert worden." + Environment.NewLine + Environment.NewLine + "Geben Sie einen gültigen Aktivierungs Code (Product key) ein.");
				} else {
					// For other languages, no days left disables Continue with the notice.
					// Otherwise the notice adds the day count, so 5 days gives "there are 5 days
					// remaining".
					if (trialDaysRemaining == 0) {
						var message = "Vision is not yet activated on this computer.  You can activate Vision by entering a Product key in the box below and clicking 'Activate'.";
						DisableAppFeatures (message);
					} else {
						lblTrialMessage.StringValue = "Vision is not yet activated on this computer.  You can activate Vision by entering a Product key in the box below and clicking 'Activate'." + Environment.NewLine + Environment.NewLine + "If you are trialing Vision then there are " + trialDaysRemaining.ToString () + " days remaining of your trial.  Once the trial has finished you will need to purchase a Product key to continue using Vision.";
					}
				}
			}
		}

		/// <summary>
		/// Only the label and Continue change; Activate and Close stay usable, and a successful
		/// Activate enables Continue again.
		/// </summary>
		private void DisableAppFeatures(string sMessage)
		{
		// disable the app feature.
			lblTrialMessage.StringValue = sMessage;
			btnContinue.Enabled = false;
		}

		private void ReEnableAppFeatures()
		{
			ModMain2.LoadValidBooksLime ();
		}
	}

	[Register("TestTrialController")]
	public class TestTrialController : NSWindowController
	{
		public TestTrialController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public TestTrialController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the window from the nib named TestTrial.
		/// </summary>
		public TestTrialController () : base ("TestTrial")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		/// <summary>
		/// Hides the base Window property so the window comes back typed as TestTrial.
		/// </summary>
		public new TestTrial Window {
			get { return (TestTrial)base.Window; }
		}
	}
}
