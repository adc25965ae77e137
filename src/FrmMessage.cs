/*
 * Builds a message window's text view, Yes/No/Cancel buttons and a "do not show again" checkbox in
 * code once the nib loads. No and Cancel only close the window. Yes stores the checkbox setting
 * when ticked, sets the controller's IsAdded flag and closes. Every close stops the application's
 * modal session through the window delegate.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
	[Register("FrmMessage")]
	public class FrmMessage : NSWindow
	{
		internal NSTextView label1;
		internal NSButton bOK;
		internal NSButton bNo;
		internal NSButton bCancel;
		internal NSButton bDoNotShow;
		
		// Called when created from unmanaged code
		public FrmMessage(IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public FrmMessage(NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		
			// Each close path, whether a button or the window's own close, ends the modal run
			// through this delegate's WillClose.
			Delegate = new FrmMsgDelegate();
		
			label1 = new NSTextView(new CoreGraphics.CGRect(0, 75, 314, 75));
			label1.Editable = false;
			label1.BackgroundColor = NSColor.Clear;
		
			bOK = new NSButton(new CoreGraphics.CGRect(40, 24, 80, 24));
			bOK.Title = ModLocal.GetLocalString("Yes");
		
			bNo = new NSButton(new CoreGraphics.CGRect(120, 24, 80, 24));
			bNo.Title = ModLocal.GetLocalString("No");
		
			bCancel = new NSButton(new CoreGraphics.CGRect(200, 24, 80, 24));
			bCancel.Title = ModLocal.GetLocalString("Cancel");
		
			bDoNotShow = new NSButton(new CoreGraphics.CGRect(10, 50, 314, 24));
			bDoNotShow.Title = ModLocal.GetLocalString("Do not display this message again");
			// The Switch type makes this a checkbox whose IntValue is 1 when ticked, which
			// BtnOK_Click reads.
			bDoNotShow.SetButtonType(NSButtonType.Switch);
			
			ContentView.AddSubview(label1);
			ContentView.AddSubview(bOK);
			ContentView.AddSubview(bNo);
			ContentView.AddSubview(bCancel);
			ContentView.AddSubview(bDoNotShow);
			ContentView.AddSubview(bOK);
			
			bCancel.Activated += BtnCancel_Click;
			// No shares the Cancel handler, so it closes without setting IsAdded.
			bNo.Activated += BtnCancel_Click;
			bOK.Activated += BtnOK_Click;
		}
		
		private void BtnCancel_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			base.Close();
		}
		
		private void BtnOK_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (bDoNotShow.IntValue == 1)
			{
				// Written only when ticked, so the stored value is always "True".
				ModMain.SetBoolValue("Settings", "Do not ask new setting", (bDoNotShow.IntValue == 1).ToString(), ModDeclare.sIniFile);
			}
			
			((FrmMessageController) WindowController).IsAdded = true;
			
			base.Close();
		}
	}
	
	class FrmMsgDelegate : NSWindowDelegate
	{
		public override void WillClose(Foundation.NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}
	}
}
