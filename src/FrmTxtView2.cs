/*
 * Shows a text file read-only in a rich text view that fills the window and resizes with it.
 * AwakeFromNib builds the view inside a widget host and makes Escape in the view close the window.
 * sFileName must be set before Loadfile is called.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using AppKit;
using Foundation;
using Nevron.Nov.DataStructures;
using Nevron.Nov.Mac;
using Nevron.Nov.Text;
using Nevron.Nov.Text.UI;
using Nevron.Nov.UI;

namespace GalroVex
{
	[Register("FrmTxtView2")]
	public class FrmTxtView2 : AppKit.NSWindow
	{
		#region Constructors
		public FrmTxtView2 (IntPtr handle) : base(handle) { }
		
		[Export ("initWithCoder:")]
		public FrmTxtView2(NSCoder coder) : base(coder) { }

		#endregion
		internal string sFileName;
		NRichTextView mmv = new NRichTextView();

		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			base.Delegate = new UDelegate();
			NRichTextCommandBarBuilder CB1 = new NRichTextCommandBarBuilder();
			// All menu drop-down builders are cleared and the toolbar builders are removed from
			// the end until none remain, before CreateUI builds the UI around the view.
			CB1.MenuDropDownBuilders.Clear();
			while(CB1.ToolBarBuilders.Count>0)
			{
				CB1.ToolBarBuilders.RemoveAt(CB1.ToolBarBuilders.Count - 1);
			}
			NNovWidgetHost host = new NNovWidgetHost(CB1.CreateUI(mmv));
			host.Frame = new CoreGraphics.CGRect(ContentView.Frame.Left, 0,
				ContentView.Frame.Width, 
				ContentView.Frame.Height);
			host.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			NNovWidgetHost NNH = host;
			ContentView.AddSubview(NNH);
			mmv.KeyDown+= Mmv_KeyDown;
		}
		void Mmv_KeyDown(NKeyEventArgs arg)
		{
			if (arg.Key.Code == ENKeyCode.Escape)
				this.Close();
		}



		public void Loadfile()
		{
			if (File.Exists(this.sFileName))
			{
				mmv.LoadFromFile(this.sFileName);
				mmv.ReadOnly = true;
				mmv.Content.Layout = ENTextLayout.Print;
			}
			else
			{
				// A missing file gives an alert with the localized text and the path on a second
				// line, and the view is left unchanged.
				var am = new NSAlert
				{
					MessageText = ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + this.sFileName
				};
				am.RunModal();
			}
		}
	}
}
