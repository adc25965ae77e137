/*
 * Builds, when the nib loads, a window saying the product key has expired, with two buttons and
 * two link buttons. AwakeFromNib builds the view tree in code and wires each control to a click
 * handler. Buy opens a purchase page read from an ini file, link buttons open the URL kept in
 * their tooltip, and Close ends the whole process.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;
using CoreGraphics;

namespace GalroVex
{
	[Register ("TestTrial2")]
	public class TestTrial2 : AppKit.NSWindow
	{
		public TestTrial2 (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TestTrial2 (Foundation.NSCoder coder) : base (coder)
		{
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.Delegate = new TTDelegate();
            // Subviews[0] assumes the nib's content view already has at least one subview. Adding
            // it to the new full-size container takes it out of the content view, so all controls
            // end up inside one view.
            NSView oviewSub = this.ContentView.Subviews[0];
            NSView oview = new NSView(this.ContentView.Frame);
            this.ContentView.AddSubview(oview);
            oview.AddSubview(oviewSub);
            NSTextField otxt = new NSTextField(new CGRect(20, 200, 430, 140));
            otxt.Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 14);
            otxt.Editable = false;
            otxt.BackgroundColor = NSColor.Clear;
            otxt.Bordered = false;
            // A language number of 2 selects the German source string for GetLocalString, and any
            // other value uses the English one.
            if (ModDeclare.nLangNum == 2)
                otxt.StringValue = ModLocal.GetLocalString("Ihr Produktschlüssel ist abgelaufen");
            else
                otxt.StringValue = ModLocal.GetLocalString("Your product key has expired");
            oview.AddSubview(otxt);
            NSButton obtn = new NSButton(new CGRect(355, 100, 110, 24));
            obtn.Title = ModLocal.GetLocalString("Close");
            obtn.Activated += new EventHandler(this.btnClose_Click);
            oview.AddSubview(obtn);
            NSButton obtnBuy = new NSButton(new CGRect(135, 100, 110, 24));
            obtnBuy.Title = ModLocal.GetLocalString("Buy");
            obtnBuy.Activated += new EventHandler(this.btnBuy_Click);
            oview.AddSubview(obtnBuy);
            // Each link button keeps its target URL in ToolTip, which LblMessage_Activated reads
            // back, so title and tooltip must be changed together.
            URLButton olbl = new URLButton(new CGRect(20, 30, 160, 18));
            olbl.Alignment = NSTextAlignment.Left;
            olbl.Title = "support@draleza.com";
            olbl.ToolTip = "mailto:support@draleza.com";
            olbl.Bordered = false;
            olbl.AddCursorRect(olbl.Frame, NSCursor.PointingHandCursor);
            olbl.Activated += this.LblMessage_Activated;
            oview.AddSubview(olbl);
            // The x value aligns the button to the right: for a 480-wide view, x is 266 and the
            // 201-wide button ends at 467, leaving a 13-point margin.
            URLButton olbl2 = new URLButton(new CGRect(oview.Frame.Width - 214, 30, 201, 18));
            olbl2.Alignment = NSTextAlignment.Left;
            olbl2.Title = "Draleza Ltd. www.draleza.com";
            olbl2.ToolTip = "http://www.draleza.com";
            olbl2.Bordered = false;
            olbl2.AddCursorRect(olbl2.Frame, NSCursor.PointingHandCursor);
            olbl2.Activated += this.LblMessage_Activated;
            oview.AddSubview(olbl2);
        }

        private void btnBuy_Click(object sender, EventArgs e)
        {
            string szIniFile;
            szIniFile = ModDeclare.sResPath + "VisionWeb.ini";
            // Reads Buylink from the Settings section of the ini file in the resource path,
            // passing a built-in address as the fallback argument.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(ModMain.GetStringValue("Settings", "Buylink", "http://www.shop.draleza.com/ourshop/cat_713843-DRAVIRIO.html", szIniFile)));
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Ends the whole application with exit code 1 instead of just closing this window.
            System.Environment.Exit(1);
        }

        private void LblMessage_Activated(object sender, EventArgs e)
        {
            // Expects the sender to be an NSButton whose ToolTip holds a full URL.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(((NSButton)sender).ToolTip));
        }

    }
}
