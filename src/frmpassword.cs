/*
 * Dialog that asks for a password twice and writes it to the settings file when both entries
 * match. AwakeFromNib builds the two secure fields, their captions and the OK and Cancel buttons
 * in code, stacked top to bottom. Cancel just closes; OK checks that the entries match, stores the
 * value and closes.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
    [Register("frmPassword")]
    public class frmPassword : NSWindow
    {
        internal NSTextField label1;
        internal NSTextField label3;
        private NSTextView label2;
        private NSTextView label4;
        internal NSButton bOK;
        internal NSButton bCancel;

        public frmPassword(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public frmPassword(NSCoder coder) : base(coder)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Delegate = new FrmLoginDelegate();

            // AppKit's y axis points up, so each caption sits 25 points above the field it names.
            label2 = new NSTextView(new CoreGraphics.CGRect(0, 125, 200, 25))
            {Editable = false, BackgroundColor = NSColor.Clear};
            label2.Value = ModLocal.GetLocalString("Password");
            label1 = new NSSecureTextField(new CoreGraphics.CGRect(0, 100, 200, 25))
                {Editable = true, BackgroundColor = NSColor.White};

            label4 = new NSTextView(new CoreGraphics.CGRect(0, 75, 200, 25))
            {Editable = false, BackgroundColor = NSColor.Clear};
            label4.Value = ModLocal.GetLocalString("Retype password");
            label3 = new NSSecureTextField(new CoreGraphics.CGRect(0, 50, 200, 25))
                {Editable = true, BackgroundColor = NSColor.White};

            bOK = new NSButton(new CoreGraphics.CGRect(40, 24, 80, 24))
            {
                Title = ModLocal.GetLocalString("OK")
            };
            bCancel = new NSButton(new CoreGraphics.CGRect(120, 24, 80, 24))
            {
                Title = ModLocal.GetLocalString("Cancel")
            };

            ContentView.AddSubview(label2);
            ContentView.AddSubview(label4);
            ContentView.AddSubview(label3);
            ContentView.AddSubview(label1);
            ContentView.AddSubview(bCancel);
            ContentView.AddSubview(bOK);

           
            bCancel.Activated += BtnCancel_Click;
            bOK.Activated += BtnOK_Click;
            ModMain.SetLocalText(this);
            // Puts the cursor in the first password field.
            label1.BecomeFirstResponder();
        }

        void BtnCancel_Click(object eventSender, EventArgs eventArgs)
        {
            Close();
        }

        void BtnOK_Click(object eventSender, EventArgs eventArgs)
        {
            // Ordinal comparison makes the match exact and case-sensitive; on a mismatch a message
            // is shown and the dialog stays open.
            if (string.Compare(label1.StringValue, label3.StringValue, StringComparison.Ordinal) != 0)
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Incorrect password"));
                return;
            }

            IniFileReader Ini = new IniFileReader(ModDeclare.sIniFile);
            // An empty password is stored as an empty value rather than an encrypted one.
            if (label1.StringValue.Length == 0)
            {
                Ini.SetIniValue("Settings", "Standard font style", "");
            }
            else
            {
                Ini.SetIniValue("Settings", "Standard font style", ClsEncrypt.EncryptStringOld(label1.StringValue));
            }
            // Saves the whole settings document back to the same path before closing.
            Ini.XmlDoc.Save(ModDeclare.sIniFile);
            Close();
        }
    }
}
