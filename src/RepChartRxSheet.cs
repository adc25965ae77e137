/*
 * Provides a sheet panel shown over an FrmRepChart window, built in code in AwakeFromNib. It has a
 * one-column remedy table on the left half and Home, Find and Close buttons stacked on the right.
 * Find looks up the selected row in ModDeclare.dsRCRem.XRL, finds the remedy with the same name in
 * the controller's aRx list, highlights its view and moves the parent's sl2 slider to that index.
 * Home resets the slider to its minimum and closes the sheet, and the sheet expects its parent to
 * be an FrmRepChart driven by a frmRepChartController.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Runtime.CompilerServices;
using System.Timers;

namespace GalroVex
{
    [Register ("RepChartRxSheet")]
    public class RepChartRxSheet : NSPanel
    {
		public RepChartRxSheet(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public RepChartRxSheet(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{

		}

		[Outlet]
		RepChartRxSheet window {get; set;}

		internal NSTableView trv;

		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The scroll view spans the left half of the content view and leaves a 24-point strip
			// at the bottom.
			NSScrollView scroll1 = new NSScrollView(new CGRect(ContentView.Frame.Left, 24, ContentView.Frame.Width / 2, ContentView.Frame.Height - 24))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				Hidden = false
			};
			scroll1.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			scroll1.HasVerticalScroller = true;
			scroll1.HasVerticalRuler = true;

			trv = new NSTableView();
			trv.BackgroundColor = NSColor.White;
			NSTableColumn cl1 = new NSTableColumn("1")
			{
				Title = ModLocal.GetLocalString("Remedy"),
				Width = ContentView.Frame.Width
			};
			trv.AddColumn(cl1);
			scroll1.DocumentView = trv;

			ContentView.AddSubview(scroll1);

			// Buttons sit 10 points right of the centre line at heights 64, 40 and 16; for a
			// content width of 400 that puts their left edge at x = 210.
			NSButton bt1 = new NSButton(new CGRect(ContentView.Frame.Left + ContentView.Frame.Width / 2 + 10, 64, 100, 24))
			{
				Title = ModLocal.GetLocalString("Home")
			};
			//Set style of a push button
			bt1.SetButtonType(NSButtonType.MomentaryPushIn);
			//set the buttons apearance
			bt1.BezelStyle = NSBezelStyle.Rounded;
			bt1.Activated += HomeClick;
			ContentView.AddSubview(bt1);	

			NSButton bt2 = new NSButton(new CGRect(ContentView.Frame.Left + ContentView.Frame.Width / 2 + 10, 40, 100, 24))
			{
				Title = ModLocal.GetLocalString("Find")
			};
			//Set style of a push button
			bt2.SetButtonType(NSButtonType.MomentaryPushIn);
			//set the buttons apearance
			bt2.BezelStyle = NSBezelStyle.Rounded;
			bt2.Activated += FindClick;
			ContentView.AddSubview(bt2);

			NSButton bt3 = new NSButton(new CGRect(ContentView.Frame.Left + ContentView.Frame.Width / 2 + 10, 16, 100, 24))
			{
				Title = ModLocal.GetLocalString("Close")
			};
			//Set style of a push button
			bt3.SetButtonType(NSButtonType.MomentaryPushIn);
			//set the buttons apearance
			bt3.BezelStyle = NSBezelStyle.Rounded;
			bt3.Activated += CloseClick;
			ContentView.AddSubview(bt3);

			ModMain.SetLocalText(this);
		}

		public override void KeyDown(NSEvent theEvent)
		{
			// Both key codes run the same lookup as the Find button, and any other key is ignored
			// without reaching the base class.
			switch (theEvent.KeyCode)
			{
				case 76:
				case 36:
					FindClick(new object(), new EventArgs());
					break;
			}
		}

		void FindClick(object sender, EventArgs e)
		{
			// Each cast throws InvalidCastException if the sheet's parent window or its controller
			// is of another type.
			FrmRepChart f = (FrmRepChart)SheetParent;
			frmRepChartController w = (frmRepChartController)SheetParent.WindowController;
			// SelectedRow is -1 when no row is selected, so nothing happens in that case.
			if (trv.SelectedRow < 0)
			{
				return;
			}
            //Find Rx in arRxStore
            for (int i = 0; i < w.aRx.Count; i++)
            {
                // The selected row indexes XRL directly, and remedies are matched by their SRem
                // text; the break below stops at the first match.
                if (ModDeclare.dsRCRem.XRL[(int)trv.SelectedRow].SRem == w.aRx[i].SRem)
                {
                    //load rx
                    foreach (RCRemVertView rv in w.Window.vwRemedies.Subviews)
                    {
						if (rv.rRem.SRem == w.aRx[i].SRem)
						{
							rv.rRem.BHighLight = true;
						}
						else
						{
							rv.rRem.BHighLight = false;
						}
                    }
					f.vwRemedies.SetNeedsDisplayInRect(f.vwRemedies.Frame);
					f.sl2.IntValue = i;
					// Sliderchanged is called directly so the chart updates as if the user had
					// moved the slider to index i.
					f.Sliderchanged(f.sl2, new EventArgs());
					f.vwRemedies.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), f.vwRemedies.Frame.Size));
					break;
                }
            }
		}

		void HomeClick(object sender, EventArgs e)
		{
			FrmRepChart f = (FrmRepChart)SheetParent;
			f.sl2.IntValue = (int)f.sl2.MinValue;
			f.Sliderchanged(f.sl2, new EventArgs());
			f.vwRemedies.SetNeedsDisplayInRect(f.vwRemedies.Frame);
			// The sheet is ended before the panel is closed; Close skips the slider reset that
			// Home performs.
			NSApplication.SharedApplication.EndSheet(this);
			Close();
		}

		void CloseClick(object sender, EventArgs e)
		{
			NSApplication.SharedApplication.EndSheet(this);
			Close();
		}
    }
}
