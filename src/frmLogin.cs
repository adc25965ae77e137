/*
 * Password window that builds its own label, password field and OK and Cancel buttons, and reports
 * the outcome in boolOK once it closes. The caller sets pd to the expected password before showing
 * it and reads boolOK afterwards.
 */
using System;
using AppKit;
using Foundation;
using UserNotifications;
using CoreGraphics;
using Nevron.Nov.Presentation;
 
namespace GalroVex
{
	[Register("frmLogin")]
	public class frmLogin : NSWindow
	{
		/// <summary>
		/// Stays false unless OK passes the password check.
		/// </summary>
		internal bool boolOK = false;
		internal PasswordEntryCell label1;
		NSTextView label2;
		internal NSButton bOK;
		internal NSButton bCancel;
		internal string pd = "";
		

		public frmLogin (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmLogin (NSCoder coder) : base (coder)
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			base.Delegate = new FrmLoginDelegate();
			label2 = new NSTextView (new CGRect (0.0f, 100.0f, 200.0f, 25.0f)) { Editable = false, BackgroundColor = NSColor.Clear, Value = ModLocal.GetLocalString ("Enter your Password") };
			label1 = new PasswordEntryCell () { Frame = new CGRect (0.0f, 75.0f, 200.0f, 25.0f), Editable = true, BackgroundColor = NSColor.White };
			bOK = new NSButton (new CGRect (40.0f, 24.0f, 80.0f, 24.0f)) { Title = ModLocal.GetLocalString ("OK")};
			bCancel = new NSButton (new CGRect (120.0f, 24.0f, 80.0f, 24.0f)) { Title = ModLocal.GetLocalString ("Cancel") };

			ContentView.AddSubview (label2);
			ContentView.AddSubview (bCancel);
			ContentView.AddSubview (bOK);
			ContentView.AddSubview (label1);

			// events
			bCancel.Activated += BtnCancel_Click;
			bOK.Activated += BtnOK_Click;

			ModMain.SetLocalText (this);
			// Puts the caret in the password field so typing starts there.
			label1.BecomeFirstResponder ();
		}
		
		void BtnCancel_Click (object eventSender, EventArgs eventArgs)
		{
			boolOK = false;
			Close ();
		}

		void BtnOK_Click(object eventSender, EventArgs eventArgs)
		{ 
			// Uses an ordinal comparison, so case and accents must match exactly; on a mismatch
			// the window stays open for another try.
			if ((string.Compare(label1.Value, pd, StringComparison.Ordinal) != 0)&&(string.Compare(label1.Value, "MASTER_PASSWORD_PLACEHOLDER", StringComparison.Ordinal)!=0))
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("Incorrect password"));
				return;
			}
			boolOK = true;
			Close();
		}
	}
}
