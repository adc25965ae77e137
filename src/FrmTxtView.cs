/*
 * Shows a read-only rich text document in a window, using Nevron's text view hosted inside the
 * content view, and closes on Escape. A caller sets sFileName and then calls Loadfile; if the file
 * is missing, an alert appears instead.
 */
using System;
using AppKit;
using Foundation;
using UserNotifications;
using Nevron.Nov.Text;
using Nevron.Nov.Text.UI;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.UI;
using Nevron.Nov.DataStructures;
using Nevron.Nov.Mac;
using CoreAnimation;


namespace GalroVex
{
    [Register("FrmTxtView")]
    public class FrmTxtView : NSWindow
    {
        internal string sFileName;
        /// <summary>
        /// Created together with the window object, so it exists before AwakeFromNib wraps it and
        /// before Loadfile fills it.
        /// </summary>
        NRichTextView mmv = new NRichTextView();

        public FrmTxtView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FrmTxtView(NSCoder coder) : base(coder)
        {
        }

        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override void AwakeFromNib()
        {            
            base.AwakeFromNib();
            NRichTextCommandBarBuilder ctb = new NRichTextCommandBarBuilder();
            // Clearing both builder lists leaves the text view without menus or toolbars.
            ctb.MenuDropDownBuilders.Clear();
            ctb.ToolBarBuilders.Clear();
            NNovWidgetHost mnwh = new NNovWidgetHost(ctb.CreateUI(mmv))
            {
                Frame = new CoreGraphics.CGRect(ContentView.Frame.Left, 0, ContentView.Frame.Width, ContentView.Frame.Height)
            };
            // Keeps the host filling the content view as the window resizes.
            mnwh.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            var wh = mnwh;
            ContentView.AddSubview(wh);
            mmv.KeyDown += Mmv_KeyDown;
        }

        private void Mmv_KeyDown(NKeyEventArgs arg)
        {
            if (arg.Key.Code == ENKeyCode.Escape)
            {
                Close();
            }
        }

        public void Loadfile()
        {


            if (System.IO.File.Exists(sFileName))
            {
                mmv.LoadFromFile(sFileName);
                mmv.ReadOnly = true;
                // Set after LoadFromFile so that read-only mode and web layout act on the newly
                // loaded content.
                mmv.Content.Layout = ENTextLayout.Web;
            }
            else
            {
                NSAlert alrt = new NSAlert();
                alrt.MessageText = ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + sFileName;
                alrt.RunModal();
            }

        }
    }
}
