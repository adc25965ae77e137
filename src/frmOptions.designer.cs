using System;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using System.Diagnostics;
using Nevron.Nov.Host.XamarinMac;
using Nevron.Nov.Presentation;
using Nevron.Nov.Text;
using Nevron.Nov.Chart;

namespace GalroVex
{
	[Register ("frmOptions")]
	public class FrmOptions : NSWindow
	{
		internal GalroVex.MainWindow mw;
		internal AppKit.NSScrollView svAu1;
		internal AppKit.NSScrollView svAu2;
		internal AppKit.NSScrollView svBO1;
		internal AppKit.NSScrollView svBO2;
		internal AppKit.NSScrollView svBO3;
		internal AppKit.NSScrollView svBO4;
		internal AppKit.NSScrollView svBO5;
		internal AppKit.NSScrollView svBO6;
		AppKit.NSTableView tvAuth1, tvAuth2, tvBO1, tvBO2, tvBO3, tvBO4, tvBO5, tvBO6;
		internal AppKit.NSTabView tb, tbBO;
		internal AppKit.NSButton chb1, chb2, chb3;
		internal AuthorDataSource dsBk, dsBkEx, dsMM, dsMMEx, dsMMS, dsMMSEx;
		internal AppKit.NSView pnlDisplay, pnlExpert;
		AppKit.NSStepper NumUD1, NumUD2, NumUD3, NumUD4, NumUD5, NumUD6, NumEUD1, NumEUD2, NumEUD3, NumEUD31, NumEUD4, NumEUD5, NumEUD6;
		AppKit.NSTextField txtUD1, txtUD2, txtUD3, txtUD4, txtUD5, txtUD6;
		AppKit.NSComboBox cbLang;

		#region Constructors

		// Called when created from unmanaged code
		public FrmOptions (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmOptions (NSCoder coder) : base (coder)
		{
		}
		
		#endregion

		public override void AwakeFromNib()
		{
			this.Delegate = new ODelegate();
			base.AwakeFromNib ();

			var r1 = ContentView.Frame;

			r1.Height -= 40;
			r1.Y += 40;
			this.tb = new NSTabView(r1);
			this.tb.AutoresizingMask = NSViewResizingMask.NotSizable;
			this.tb.Delegate = (NSTabViewDelegate)(new OptionsDelegate());
			NSTabViewItem tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Display");
			tb.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Font");
			tb.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Book order");
			tb.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Authors");
			tb.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Expert");
			tb.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Noise");
			tb.Add(tbItem);
			this.ContentView.AddSubview(tb);
			var r2 = tb.Frame;
			this.pnlDisplay = new NSView(r2);
			this.pnlDisplay.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.pnlDisplay.Hidden = false;
			var label = new NSTextView(new CGRect(pnlDisplay.Frame.Width - 120, pnlDisplay.Frame.Height - 60, 100, 20));
			label.Value = ModLocal.GetLocalString("Language");
			label.Editable = false;
			var nchLabel = label; 
			pnlDisplay.AddSubview(nchLabel);
			cbLang = new NSComboBox(new CGRect(pnlDisplay.Frame.Width - 120, pnlDisplay.Frame.Height - 85, 100, 30));
			cbLang.UsesDataSource = false;
			cbLang.Add((NSString)ModLocal.GetLocalString("English"));
			cbLang.Add((NSString)ModLocal.GetLocalString("German"));
            cbLang.SelectItem(ModDeclare.nLangNum - 1);
            cbLang.SelectionChanged += CbLang_Changed ;
			pnlDisplay.AddSubview(cbLang);
			this.ContentView.AddSubview(pnlDisplay);

			var r3 = new CGRect(tb.Frame.Left + 20, tb.Frame.Top + 20, (tb.Frame.Width - 40) / 2 - 40, tb.Frame.Height - 50);
			this.svAu1 = new NSScrollView(r3);
			this.svAu1.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svAu1.HasVerticalScroller = true;
			this.svAu1.Hidden = true;
			this.tvAuth1 = new NSTableView(r3);
			var col = new NSTableColumn("1");
			col.Title = "Number";
			col.Width = 80;
			tvAuth1.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = "Author";
			col.Width = tvAuth1.Frame.Width - 80;
			this.tvAuth1.AddColumn(col);
			svAu1.DocumentView = tvAuth1;
			col.Width = tvAuth1.Frame.Width - 80;
			this.ContentView.AddSubview(svAu1);

			r3 =  new CGRect(tb.Frame.Left + 60 + (tb.Frame.Width - 40) / 2, tb.Frame.Top + 20 , (tb.Frame.Width - 40) / 2 - 40, tb.Frame.Height - 50);
			this.svAu2 = new NSScrollView(r3);
			this.svAu2.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svAu2.HasVerticalScroller = true;
			this.svAu2.Hidden = true;
			this.tvAuth2 = new NSTableView(r3);
			col = new NSTableColumn("1");
			col.Title = "Number";
			col.Width = 80;
			tvAuth2.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = "Author";
			col.Width = tvAuth2.Frame.Width - 80;
			this.tvAuth2.AddColumn(col);
			svAu2.DocumentView = tvAuth2;
			col.Width = tvAuth2.Frame.Width - 80;
			this.ContentView.AddSubview(svAu2);

			r3 = new CGRect(tb.Frame.Left + 10, tb.Frame.Top + 10,  tb.Frame.Width - 20, tb.Frame.Height - 40);
			this.tbBO = new NSTabView(r3);
			this.tbBO.AutoresizingMask = NSViewResizingMask.NotSizable;
			this.tbBO.Delegate = (NSTabViewDelegate)(new OptionsDelegate());
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Repertories");
			tbBO.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Mat Med (browse)");
			tbBO.Add(tbItem);
			tbItem = new NSTabViewItem();
			tbItem.Label = ModLocal.GetLocalString("Mat Med (search)");
			tbBO.Add(tbItem);
			tbBO.Hidden = true;

			r3 = new CGRect(tbBO.Frame.Left + 10, tbBO.Frame.Top - 10, (tbBO.Frame.Width - 20) / 2 - 30, tb.Frame.Height - 104);
			this.svBO1 = new NSScrollView(r3);
			this.svBO1.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svBO1.HasVerticalScroller = true;
			this.svBO1.Hidden = false;
			this.svBO3 = new NSScrollView(r3);
			this.svBO3.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svBO3.HasVerticalScroller = true;
			this.svBO3.Hidden = true;
			this.svBO5 = new NSScrollView(r3);
			this.svBO5.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svBO5.HasVerticalScroller = true;
			this.svBO5.Hidden = true;
            this.tvBO1 = new NSTableView(r3);
            col = new NSTableColumn("1");
            col.Hidden = true;
            col.Title = ModLocal.GetLocalString("Number"); 
            col.Width = 0;
            tvBO1.AddColumn(col);
            col = new NSTableColumn("2");
            col.Title = ModLocal.GetLocalString("Book");
            col.Width = tvBO1.Frame.Width;
            tvBO1.AddColumn(col);
            svBO1.DocumentView = tvBO1;
            col.Width = tvBO1.Frame.Width - 80;
            tbBO.AddSubview(svBO1);
			this.tvBO3 = new NSTableView(r3);
			col = new NSTableColumn("1");
			col.Hidden = true;
			col.Title = "Number";
			col.Width = 0;
			tvBO3.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = ModLocal.GetLocalString("Book");
			col.Width = tvBO3.Frame.Width;
			tvBO3.AddColumn(col);
			svBO3.DocumentView = tvBO3;
			col.Width = tvBO3.Frame.Width ;
			tbBO.AddSubview(svBO3);
			this.tvBO5 = new NSTableView(r3);
			col = new NSTableColumn("1");
			col.Hidden = true;
			col.Title = "Number";
			col.Width = 0;
			tvBO5.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = ModLocal.GetLocalString("Book");
			col.Width = tvBO5.Frame.Width;
			tvBO5.AddColumn(col);
			svBO5.DocumentView = tvBO5;
			col.Width = tvBO5.Frame.Width;
			tbBO.AddSubview(svBO5);

			r3 = new CGRect(tbBO.Frame.Left + 20 + (tbBO.Frame.Width - 20) / 2, tbBO.Frame.Top - 10, (tbBO.Frame.Width - 20) / 2 - 30, tb.Frame.Height - 104);
			this.svBO2 = new NSScrollView(r3);
			this.svBO2.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svBO2.HasVerticalScroller = true;
			this.svBO2.Hidden = false;
			this.svBO4 = new NSScrollView(r3);
			this.svBO4.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svBO4.HasVerticalScroller = true;
			this.svBO4.Hidden = true;
			this.svBO6 = new NSScrollView(r3);
			this.svBO6.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.svBO6.HasVerticalScroller = true;
			this.svBO6.Hidden = true;

			this.tvBO2 = new NSTableView(r3);
			col = new NSTableColumn("1");
			col.Hidden = true;
			col.Title = "Number";
			col.Width = 0;
			tvBO2.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = ModLocal.GetLocalString("Book");
			col.Width = tvBO2.Frame.Width;
			tvBO2.AddColumn(col);
			svBO2.DocumentView = tvBO2;
			col.Width = tvBO2.Frame.Width;
			tbBO.AddSubview(svBO2);
			this.tvBO4 = new NSTableView(r3);
			col = new NSTableColumn("1");
			col.Hidden = true;
			col.Title = "Number";
			col.Width = 0;
			tvBO4.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = ModLocal.GetLocalString("Book");
			col.Width = tvBO4.Frame.Width;
			tvBO4.AddColumn(col);
			svBO4.DocumentView = tvBO4;
			col.Width = tvBO4.Frame.Width;
			tbBO.AddSubview(svBO4);
			this.tvBO6 = new NSTableView(r3);
			col = new NSTableColumn("1");
			col.Hidden = true;
			col.Title = ModLocal.GetLocalString("Number");
			col.Width = 0;
			tvBO6.AddColumn(col);
			col = new NSTableColumn("2");
			col.Title = ModLocal.GetLocalString("Book");
			col.Width = tvBO6.Frame.Width;
			tvBO6.AddColumn(col);
			svBO6.DocumentView = tvBO6;
			col.Width = tvBO6.Frame.Width;
			tbBO.AddSubview(svBO6);

			this.chb1 = new NSButton(new CGRect(tbBO.Frame.Left + 20, tbBO.Frame.Bottom - 44, 200, 24));
			this.chb1.Hidden = false;
			this.chb1.Title = ModLocal.GetLocalString("Use original order");
			this.chb1.SetButtonType(NSButtonType.Switch);
			chb1.Activated += new System.EventHandler(this.Chb1_Activated);
			if (ModDeclare.bRepOrder)
			{
				chb1.IntValue = 1;
			}
			else
			{
				chb1.IntValue = 0;
			}
			tbBO.AddSubview(chb1);
			this.chb2 = new NSButton(new CGRect(tbBO.Frame.Left + 20, tbBO.Frame.Bottom - 44, 200, 24));
			this.chb2.Hidden = true;
			this.chb2.Title = ModLocal.GetLocalString("Use original order");
			this.chb2.SetButtonType(NSButtonType.Switch);
			chb2.Activated += new System.EventHandler(this.Chb2_Activated);
			if (ModDeclare.bMMOrder)
			{
				chb2.IntValue = 1;
			}
			else
			{
				chb2.IntValue = 0;
			}
			tbBO.AddSubview(chb2);
			this.chb3 = new NSButton(new CGRect(tbBO.Frame.Left + 20, tbBO.Frame.Bottom - 44, 200, 24));
			this.chb3.Hidden = true;
			this.chb3.Title = ModLocal.GetLocalString("Use original order");
			this.chb3.SetButtonType(NSButtonType.Switch);
			chb3.Activated += new System.EventHandler(this.Chb3_Activated);
			if (ModDeclare.bMMSrchOrder)
			{
				chb3.IntValue = 1;
			}
			else
			{
				chb3.IntValue = 0;
			}
			tbBO.AddSubview(chb3);

			r3 = new CGRect(tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 15, tbBO.Frame.Bottom - 200, 30, 24);
			var BSelect = new NSButton(r3);
			BSelect.BezelStyle = NSBezelStyle.RoundRect;
			BSelect.Title = ModLocal.GetLocalString("Exclude");
			BSelect.Activated += new System.EventHandler(this.BExc_Activated);
			tbBO.AddSubview(BSelect);

			r3 = new CGRect(tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 15, tbBO.Frame.Bottom - 170, 30, 24);
			var BDeselect = new NSButton(r3);
			BDeselect.BezelStyle = NSBezelStyle.RoundRect;
			BDeselect.Title = ModLocal.GetLocalString("Include");
			BDeselect.Activated += new System.EventHandler(this.BInc_Activated);
			tbBO.AddSubview(BDeselect);
			this.ContentView.AddSubview(tbBO);

			var r4 = tb.Frame;
			this.pnlExpert = new NSView(r4);
			this.pnlExpert.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			this.pnlExpert.Hidden = true;
			r4 = new CGRect(70, tb.Frame.Height - 60, 24, 24);
			this.NumUD1 = new NSStepper(r4);
			this.NumUD1.MinValue = 1;
			this.NumUD1.MaxValue = 5;
			this.NumUD1.Increment = 0.25;
			this.NumUD1.FloatValue = (float)ModDeclare.g_sngExpWt;
			this.NumUD1.ValueWraps = false;
			this.NumUD1.Activated += new System.EventHandler(this.Stepper1Activated);
			this.pnlExpert.AddSubview(NumUD1);
			r4 = new CGRect(30, tb.Frame.Height - 60, 40, 24);
			this.txtUD1 = new NSTextField(r4);
			this.txtUD1.FloatValue = (float)ModDeclare.g_sngExpWt;
			this.txtUD1.Editable = false;
			pnlExpert.AddSubview(txtUD1);
			r4 = new CGRect(100, tb.Frame.Height - 60, 100, 24);
			var labelUD1 = new NSTextField(r4);
			labelUD1.BackgroundColor = NSColor.Clear;
			labelUD1.Bordered = false;
			labelUD1.StringValue = ModLocal.GetLocalString("Weight");
			labelUD1.Editable = false;
			var nlabelUD1 = labelUD1; 
			pnlExpert.AddSubview(nlabelUD1);

			r4 = new CGRect(70, tb.Frame.Height - 90, 24, 24);
			this.NumUD2 = new NSStepper(r4);
			this.NumUD2.MinValue = 1;
			this.NumUD2.MaxValue = 5;
			this.NumUD2.Increment = 0.25;
			this.NumUD2.FloatValue = (float)ModDeclare.g_sngExpSRP;
			this.NumUD2.ValueWraps = false;
			this.NumUD2.Activated += new System.EventHandler(this.Stepper2Activated);
			this.pnlExpert.AddSubview(NumUD2);
			r4 = new CGRect(30, tb.Frame.Height - 90, 40, 24);
			this.txtUD2 = new NSTextField(r4);
			this.txtUD2.FloatValue = (float)ModDeclare.g_sngExpSRP;
			this.txtUD2.Editable = false;
			pnlExpert.AddSubview(txtUD2);
			r4 = new CGRect(100, tb.Frame.Height - 90, 100, 24);
			var labelUD2 = new NSTextField(r4);
			labelUD2.BackgroundColor = NSColor.Clear;
			labelUD2.Bordered = false;
			labelUD2.StringValue = ModLocal.GetLocalString("Strange");
			labelUD2.Editable = false;
			var nlabelUD2 = labelUD2; 
			pnlExpert.AddSubview(nlabelUD2);

			r4 = new CGRect(70, tb.Frame.Height - 120, 24, 24);
			this.NumUD3 = new NSStepper(r4);
			this.NumUD3.MinValue = 1;
			this.NumUD3.MaxValue = 5;
			this.NumUD3.Increment = 0.25;
			this.NumUD3.FloatValue = (float)ModDeclare.g_sngExpSmall;
			this.NumUD3.ValueWraps = false;
			this.NumUD3.Activated += new System.EventHandler(this.Stepper3Activated);
			this.pnlExpert.AddSubview(NumUD3);
			r4 = new CGRect(30, tb.Frame.Height - 120, 40, 24);
			this.txtUD3 = new NSTextField(r4);
			this.txtUD3.FloatValue = (float)ModDeclare.g_sngExpSmall;
			this.txtUD3.Editable = false;
			pnlExpert.AddSubview(txtUD3);
			r4 = new CGRect(100, tb.Frame.Height - 120, 100, 24);
			var labelUD3 = new NSTextField(r4);
			labelUD3.BackgroundColor = NSColor.Clear;
			labelUD3.Bordered = false;
			labelUD3.StringValue = ModLocal.GetLocalString("Small");
			labelUD3.Editable = false;
			var nlabelUD3 = labelUD3; 
			pnlExpert.AddSubview(nlabelUD3);

			r4 = new CGRect(70, tb.Frame.Height - 150, 24, 24);
			this.NumUD4 = new NSStepper(r4);
			this.NumUD4.MinValue = 1;
			this.NumUD4.MaxValue = 5;
			this.NumUD4.Increment = 0.25;
			this.NumUD4.FloatValue = (float)ModDeclare.g_sngExpSig;
			this.NumUD4.ValueWraps = false;
			this.NumUD4.Activated += new System.EventHandler(this.Stepper4Activated);
			this.pnlExpert.AddSubview(NumUD4);
			r4 = new CGRect(30, tb.Frame.Height - 150, 40, 24);
			this.txtUD4 = new NSTextField(r4);
			this.txtUD4.FloatValue = (float)ModDeclare.g_sngExpSig;
			this.txtUD4.Editable = false;
			pnlExpert.AddSubview(txtUD4);
			r4 = new CGRect(100, tb.Frame.Height - 150, 100, 24);
			var labelUD4 = new NSTextField(r4);
			labelUD4.BackgroundColor = NSColor.Clear;
			labelUD4.Bordered = false;
			labelUD4.StringValue = ModLocal.GetLocalString("Significance");
			labelUD4.Editable = false;
			var nlabelUD4 = labelUD4; 
			pnlExpert.AddSubview(nlabelUD4);

			r4 = new CGRect(70, tb.Frame.Height - 180, 24, 24);
			this.NumUD5 = new NSStepper(r4);
			this.NumUD5.MinValue = 1;
			this.NumUD5.MaxValue = 5;
			this.NumUD5.Increment = 0.25;
			this.NumUD5.FloatValue = (float)ModDeclare.g_sngExpCaus;
			this.NumUD5.ValueWraps = false;
			this.NumUD5.Activated += new System.EventHandler(this.Stepper5Activated);
			this.pnlExpert.AddSubview(NumUD5);
			r4 = new CGRect(30, tb.Frame.Height - 180, 40, 24);
			this.txtUD5 = new NSTextField(r4);
			this.txtUD5.FloatValue = (float)ModDeclare.g_sngExpCaus;
			this.txtUD5.Editable = false;
			pnlExpert.AddSubview(txtUD5);
			r4 = new CGRect(100, tb.Frame.Height - 180, 100, 24);
			var labelUD5 = new NSTextField(r4);
			labelUD5.BackgroundColor = NSColor.Clear;
			labelUD5.Bordered = false;
			labelUD5.StringValue = ModLocal.GetLocalString("Caus");
			labelUD5.Editable = false;
			var nlabelUD5 = labelUD5; 
			pnlExpert.AddSubview(nlabelUD5);

			r4 = new CGRect(70, tb.Frame.Height - 210, 24, 24);
			this.NumUD6 = new NSStepper(r4);
			this.NumUD6.MinValue = 1;
			this.NumUD6.MaxValue = 5;
			this.NumUD6.Increment = 0.25;
			this.NumUD6.FloatValue = (float)ModDeclare.g_sngExpElim;
			this.NumUD6.ValueWraps = false;
			this.NumUD6.Activated += new System.EventHandler(this.Stepper6Activated);
			this.pnlExpert.AddSubview(NumUD6);
			r4 = new CGRect(30, tb.Frame.Height - 210, 40, 24);
			this.txtUD6 = new NSTextField(r4);
			this.txtUD6.FloatValue = (float)ModDeclare.g_sngExpElim;
			this.txtUD6.Editable = false;
			pnlExpert.AddSubview(txtUD6);
			r4 = new CGRect(100, tb.Frame.Height - 210, 100, 24);
			var labelUD6 = new NSTextField(r4);
			labelUD6.BackgroundColor = NSColor.Clear;
			labelUD6.Bordered = false;
			labelUD6.StringValue = ModLocal.GetLocalString("Elim");
			labelUD6.Editable = false;
			var nlabelUD6 = labelUD6; 
			pnlExpert.AddSubview(nlabelUD6);

			this.ContentView.AddSubview(pnlExpert);

			var rr1 = new CGRect(this.Frame.Width / 2 - 80, 20, 80, 24);
			var BRestore = new NSButton(rr1);
			BRestore.BezelStyle = NSBezelStyle.RoundRect;
			BRestore.Title = ModLocal.GetLocalString("Restore");
			BRestore.Activated += new System.EventHandler(this.BRestore_Activated);
			this.ContentView.AddSubview(BRestore);

			var rr2 = new CGRect(this.Frame.Width / 2, 20, 80, 24);
			var BOK = new NSButton(rr2);
			BOK.BezelStyle = NSBezelStyle.RoundRect;
			BOK.Title = ModLocal.GetLocalString("OK");
			BOK.Activated += new System.EventHandler(this.BOK_Activated);
			this.ContentView.AddSubview(BOK);

			var rr3 = new CGRect(this.Frame.Width / 2 + 80, 20, 80, 24);
			var BApply = new NSButton(rr3);
			BApply.BezelStyle = NSBezelStyle.RoundRect;
			BApply.Title = ModLocal.GetLocalString("Apply");
			BApply.Activated += new System.EventHandler(this.BApply_Activated);
			this.ContentView.AddSubview(BApply);

			var rr4 = new CGRect(this.Frame.Width / 2 + 160, 20, 80, 24);
			var Bcancel = new NSButton(rr4);
			Bcancel.BezelStyle = NSBezelStyle.RoundRect;
			Bcancel.Title = ModLocal.GetLocalString("Cancel");
			Bcancel.Activated += new System.EventHandler(this.BCancel_Activated);
			this.ContentView.AddSubview(Bcancel);

			this.NumEUD1 = new NSStepper();
			if (ModDeclare.g_sngFactorWt <= 5)
			{
				this.NumEUD1.FloatValue = (float)ModDeclare.g_sngFactorWt;
			}
			else
			{
				this.NumEUD1.FloatValue = 1;
			}
			this.NumEUD2 = new NSStepper();
			if (ModDeclare.g_sngFactorSRP <= 5)
			{
				this.NumEUD2.FloatValue = (float)ModDeclare.g_sngFactorSRP;
			}
			else
			{
				this.NumEUD2.FloatValue = 1;
			}
			this.NumEUD3 = new NSStepper();
			if (ModDeclare.g_sngFactorSRP2 <= 5)
			{
				this.NumEUD3.FloatValue = (float)ModDeclare.g_sngFactorSRP2;
			}
			else
			{
				this.NumEUD3.FloatValue = 1;
			}
			this.NumEUD31 = new NSStepper();
			if (ModDeclare.g_sngFactorSmall <= 5)
			{
				this.NumEUD31.FloatValue = (float)ModDeclare.g_sngFactorSmall;
			}
			else
			{
				this.NumEUD31.FloatValue = 1;
			}
			this.NumEUD4 = new NSStepper();
			if (ModDeclare.g_sngFactorSig <= 5)
			{
				this.NumEUD4.FloatValue = (float)ModDeclare.g_sngFactorSig;
			}
			else
			{
				this.NumEUD4.FloatValue = 1;
			}
			this.NumEUD5 = new NSStepper();
			if (ModDeclare.g_sngFactorCaus <= 5)
			{
				this.NumEUD5.FloatValue = (float)ModDeclare.g_sngFactorCaus;
			}
			else
			{
				this.NumEUD5.FloatValue = 1;
			}
			this.NumEUD6 = new NSStepper();
			if (ModDeclare.g_sngFactorElim <= 5)
			{
				this.NumEUD6.FloatValue = (float)ModDeclare.g_sngFactorElim;
			}
			else
			{
				this.NumEUD6.FloatValue = 1;
			}

			LoadData();
		}

		void Stepper1Activated(object sender, System.EventArgs e)
		{
			txtUD1.FloatValue = NumUD1.FloatValue;
		}
		void Stepper2Activated(object sender, System.EventArgs e)
		{
			txtUD2.FloatValue = NumUD2.FloatValue;
		}
		void Stepper3Activated(object sender, System.EventArgs e)
		{
			txtUD3.FloatValue = NumUD3.FloatValue;
		}
		void Stepper4Activated(object sender, System.EventArgs e)
		{
			txtUD4.FloatValue = NumUD4.FloatValue;
		}
		void Stepper5Activated(object sender, System.EventArgs e)
		{
			txtUD5.FloatValue = NumUD5.FloatValue;
		}
		void Stepper6Activated(object sender, System.EventArgs e)
		{
			txtUD6.FloatValue = NumUD6.FloatValue;
		}

		void BInc_Activated(object sender, System.EventArgs e) 
		{
			switch (new string[] { "Repertories", "Mat Med (browse)", "Mat Med (search)" }[(int)this.tbBO.IndexOf(this.tbBO.Selected)])
			{
				case "Repertories":
					if (tvBO2.SelectedRow > -1)
					{
						dsBkEx.XRL.RemoveAt((int)tvBO2.SelectedRow);
						tvBO2.ReloadData();
						tvBO2.SetNeedsDisplayInRect(tvBO2.Frame);
					}
					break;
				case "Mat Med (browse)":
					if (tvBO4.SelectedRow > -1)
					{
						dsMMEx.XRL.RemoveAt((int)tvBO4.SelectedRow);
						tvBO4.ReloadData();
						tvBO4.SetNeedsDisplayInRect(tvBO4.Frame);
					}
					break;
				case "Mat Med (search)":
					if (tvBO6.SelectedRow > -1)
					{
						dsMMSEx.XRL.RemoveAt((int)tvBO6.SelectedRow);
						tvBO6.ReloadData();
						tvBO6.SetNeedsDisplayInRect(tvBO6.Frame);
					}
					break;
			}
		}

		void BExc_Activated(object sender, System.EventArgs e) 
		{
			switch (new string[] { "Repertories", "Mat Med (browse)", "Mat Med (search)" }[(int)this.tbBO.IndexOf(this.tbBO.Selected)])
			{
				case "Repertories":
					if (tvBO1.SelectedRow > -1)
					{
                        XRefList x = dsBk.XRL[(int)tvBO1.SelectedRow];
						dsBkEx.XRL.Add(x);
						tvBO2.ReloadData();
						tvBO2.SetNeedsDisplayInRect(tvBO2.Frame);
					}
					break;
				case "Mat Med (browse)":
					if (tvBO3.SelectedRow > -1)
					{
                        XRefList x = dsMM.XRL[(int)tvBO3.SelectedRow];
						dsMMEx.XRL.Add(x);
						tvBO4.ReloadData();
						tvBO4.SetNeedsDisplayInRect(tvBO4.Frame);
					}
					break;
				case "Mat Med (search)":
					if (tvBO5.SelectedRow > -1)
					{
                        XRefList x = dsMMS.XRL[(int)tvBO5.SelectedRow];
						dsMMSEx.XRL.Add(x);
						tvBO6.ReloadData();
						tvBO6.SetNeedsDisplayInRect(tvBO6.Frame);
					}
					break;
			}
		}

		void BRestore_Activated(object sender, System.EventArgs e) 
		{
			ModDeclare.sIniFile = ModDeclare.sDocPath + "VisionDefault.ini";
			ModMain.LoadIniFile(ModDeclare.sIniFile);
			ModMain.LoadSettings();
			ModDeclare.sIniFile = ModDeclare.sDocPath + "Vision.ini";
			ModDeclare.mainWindowController.Window.ContentView.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.ContentView.Frame);

		}

		void BOK_Activated (object sender, System.EventArgs e)
		{
            ModDeclare.nRemHt = 0;
			ModDeclare.g_sngExpWt = NumUD1.FloatValue;
			ModDeclare.g_sngExpSRP = NumUD2.FloatValue;
			ModDeclare.g_sngExpSmall = NumUD3.FloatValue;
			ModDeclare.g_sngExpSig = NumUD4.FloatValue;
			ModDeclare.g_sngExpCaus = NumUD5.FloatValue;
			ModDeclare.g_sngExpElim = NumUD6.FloatValue;
			ModDeclare.g_sngFactorWt = NumEUD1.FloatValue;
			ModDeclare.g_sngFactorSRP = NumEUD2.FloatValue;
			ModDeclare.g_sngFactorSRP2 = NumEUD3.FloatValue;
			ModDeclare.g_sngFactorSmall = NumEUD31.FloatValue;
			ModDeclare.g_sngFactorSig = NumEUD4.FloatValue;
			ModDeclare.g_sngFactorCaus = NumEUD5.FloatValue;
			ModDeclare.g_sngFactorElim = NumEUD6.FloatValue;
			ModMain.SetFloatValue("Expert", "Weighting", (float)ModDeclare.g_sngExpWt, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "SRP", (float)ModDeclare.g_sngExpSRP, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Small Remedies", (float)ModDeclare.g_sngExpSmall, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Significance", (float)ModDeclare.g_sngExpSig, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Causative", (float)ModDeclare.g_sngExpCaus, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Eliminative", (float)ModDeclare.g_sngExpElim, ModDeclare.sIniFile);
            this.Close();
        }
		void BApply_Activated(object sender, System.EventArgs e)
		{
            ModDeclare.nRemHt = 0;
			ModDeclare.g_sngExpWt = NumUD1.FloatValue;
			ModDeclare.g_sngExpSRP = NumUD2.FloatValue;
			ModDeclare.g_sngExpSmall = NumUD3.FloatValue;
			ModDeclare.g_sngExpSig = NumUD4.FloatValue;
			ModDeclare.g_sngExpCaus = NumUD5.FloatValue;
			ModDeclare.g_sngExpElim = NumUD6.FloatValue;
			ModDeclare.g_sngFactorWt = NumEUD1.FloatValue;
			ModDeclare.g_sngFactorSRP = NumEUD2.FloatValue;
			ModDeclare.g_sngFactorSRP2 = NumEUD3.FloatValue;
			ModDeclare.g_sngFactorSmall = NumEUD31.FloatValue;
			ModDeclare.g_sngFactorSig = NumEUD4.FloatValue;
			ModDeclare.g_sngFactorCaus = NumEUD5.FloatValue;
			ModDeclare.g_sngFactorElim = NumEUD6.FloatValue;
			ModMain.SetFloatValue("Expert", "Weighting", (float)ModDeclare.g_sngExpWt, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "SRP", (float)ModDeclare.g_sngExpSRP, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Small Remedies", (float)ModDeclare.g_sngExpSmall, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Significance", (float)ModDeclare.g_sngExpSig, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Causative", (float)ModDeclare.g_sngExpCaus, ModDeclare.sIniFile);
			ModMain.SetFloatValue("Expert", "Eliminative", (float)ModDeclare.g_sngExpElim, ModDeclare.sIniFile);
		}
		void BCancel_Activated(object sender, System.EventArgs e)
		{
			this.Close();
		}
		void Chb1_Activated(object sender, System.EventArgs e) 
		{
			ModDeclare.bRepOrder = (chb1.IntValue == 1);
		}
		void Chb2_Activated(object sender, System.EventArgs e) 
		{
			ModDeclare.bMMOrder = (chb2.IntValue == 1);
		}
		void Chb3_Activated(object sender, System.EventArgs e) 
		{
			ModDeclare.bMMSrchOrder = (chb3.IntValue == 1);
		}
		void CbLang_Changed(object sender, System.EventArgs e)
		{
			ModDeclare.nLangNum = (int)cbLang.SelectedIndex + 1;
			ModMain.SetIntValue("Settings", "Language", ModDeclare.nLangNum, ModDeclare.sIniFile);
			ModMain.ShowMessage(ModLocal.GetLocalString("Restart Vision to apply language changes"));
		}
		void LoadData()
		{
			System.Data.DataView dvVision;
			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("select [Book Code], [Book Name], [Book Type] from [Books] order by [Book Code]", ModDeclare.SQLiteConnection1);
			System.Data.DataTable dtVision = new System.Data.DataTable();
			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dtVision);
			dvVision = new System.Data.DataView(dtVision);
			dvVision.RowFilter = "[Book Type]='Repertory'";
			dsBk = new AuthorDataSource();
			dsBkEx = new AuthorDataSource();
			dvVision.Sort = "[Book Name]";
            if (ModDeclare.bRepOrder)
			{
				if (dvVision.Count > 0)
				{
					for (int i = 0; i < dvVision.Count; i++)
					{
                        XRefList x = new XRefList();
                        x.SName = dvVision[i]["Book Name"].ToString();
						x.NCount = 1;
                        x.LOrdRef = 0;
                        x.NIndex = Convert.ToInt32(dvVision[i]["Book Code"]);
						dsBk.XRL.Add(x);
					}
					tvBO1.DataSource = dsBk;
					tvBO1.Delegate = new AuthorDelegate(dsBk);
					tvBO1.SetNeedsDisplayInRect(tvBO1.Frame);
				}
			}
			else if (ModDeclare.bRepOrder == false)
			{
				int nIndex;
				foreach (string i in ModDeclare.asRepBook)
				{
					nIndex =  dvVision.Find(i);
					if (nIndex > -1)
					{
                        XRefList x = new XRefList();
                        x.SName = i;
						x.NCount = 1;
                        x.LOrdRef = 0;
                        x.NIndex = Convert.ToInt32(dvVision[nIndex]["Book Code"]);
						dsBk.XRL.Add(x);
					}
				}
				tvBO1.DataSource = dsBk;
				tvBO1.Delegate = new AuthorDelegate(dsBk);
				tvBO1.SetNeedsDisplayInRect(tvBO1.Frame);
			}
			foreach (string i in ModDeclare.asRepExcl)
			{
				var nIndex = dvVision.Find(i);
				if (nIndex > -1)
				{
                    XRefList x = new XRefList();
					x.SName = i;
                    x.NCount = 1;
                    x.LOrdRef = 0;
                    x.NIndex = Convert.ToInt32(dvVision[nIndex]["Book Code"]);
					dsBkEx.XRL.Add(x);
				}
			}
			tvBO2.DataSource = dsBkEx;
			tvBO2.Delegate = new AuthorDelegate(dsBkEx);
			tvBO2.SetNeedsDisplayInRect(tvBO2.Frame);

			dvVision.RowFilter = "[Book Type]='Materia Medica'";
			dsMM = new AuthorDataSource();
			dsMMEx = new AuthorDataSource();
            if (ModDeclare.bMMOrder)
			{
				if (dvVision.Count > 0)
				{
					for (int i = 0; i < dvVision.Count; i++)
					{
                        XRefList x = new XRefList();
						x.SName = dvVision[i]["Book Name"].ToString();
                        x.NCount = 1;
                        x.LOrdRef = 0;
                        x.NIndex = Convert.ToInt32(dvVision[i]["Book Code"]);
						dsMM.XRL.Add(x);
					}
					tvBO3.DataSource = dsMM;
					tvBO3.Delegate = new AuthorDelegate(dsMM);
					tvBO3.SetNeedsDisplayInRect(tvBO3.Frame);
				}
			}
			else
			{
				int nIndex;
				dvVision.Sort = "[Book Name]";
				foreach (string i in ModDeclare.asMMBook)
				{
					nIndex = dvVision.Find(i);
					if (nIndex > -1)
					{
                        XRefList x = new XRefList();
                        x.SName = i;
						x.NCount = 1;
                        x.LOrdRef = 0;
                        x.NIndex = Convert.ToInt32(dvVision[nIndex]["Book Code"]);
						dsMM.XRL.Add(x);
					}
				}
				tvBO3.DataSource = dsMM;
				tvBO3.Delegate = new AuthorDelegate(dsMM);
				tvBO3.SetNeedsDisplayInRect(tvBO3.Frame);
			}
			foreach (string i in ModDeclare.asMMExcl)
			{
				var nIndex = dvVision.Find(i);
				if (nIndex > -1)
				{
                    XRefList x = new XRefList();
					x.SName = i;
                    x.NCount = 1;
                    x.LOrdRef = 0;
                    x.NIndex = Convert.ToInt32(dvVision[nIndex]["Book Code"]);
					dsMMEx.XRL.Add(x);
				}
			}
			tvBO4.DataSource = dsMMEx;
			tvBO4.Delegate = new AuthorDelegate(dsMMEx);
			tvBO4.SetNeedsDisplayInRect(tvBO4.Frame);

			dsMMS = new AuthorDataSource();
			dsMMSEx = new AuthorDataSource();
            if (ModDeclare.bMMSrchOrder)
			{
				if (dvVision.Count > 0)
				{
					for (int i = 0; i < dvVision.Count; i++)
					{
                        XRefList x = new XRefList();
						x.SName = dvVision[i]["Book Name"].ToString();
                        x.NCount = 1;
                        x.LOrdRef = 0;
                        x.NIndex = Convert.ToInt32(dvVision[i]["Book Code"]);
						dsMMS.XRL.Add(x);
					}
					tvBO5.DataSource = dsMMS;
					tvBO5.Delegate = new AuthorDelegate(dsMMS);
					tvBO5.SetNeedsDisplayInRect(tvBO5.Frame);
				}
			}
			else
			{
				int nIndex;
				dvVision.Sort = "[Book Name]";
				foreach (string i in ModDeclare.asMMSrchBook)
				{
					nIndex = dvVision.Find(i);
					if (nIndex > -1)
					{
                        XRefList x = new XRefList();
                        x.SName = i;
						x.NCount = 1;
                        x.LOrdRef = 0;
                        x.NIndex = Convert.ToInt32(dvVision[nIndex]["Book Code"]);
						dsMMS.XRL.Add(x);
					}
				}
				tvBO5.DataSource = dsMMS;
				tvBO5.Delegate = new AuthorDelegate(dsMMS);
				tvBO5.SetNeedsDisplayInRect(tvBO5.Frame);
			}
			foreach (string i in ModDeclare.asMMSrchExcl)
			{
				var nIndex = dvVision.Find(i);
				if (nIndex > -1)
				{
                    XRefList x = new XRefList();
					x.SName = i;
                    x.NCount = 1;
                    x.LOrdRef = 0;
                    x.NIndex = Convert.ToInt32(dvVision[nIndex]["Book Code"]);
					dsMMSEx.XRL.Add(x);
				}
			}
			tvBO6.DataSource = dsMMSEx;
			tvBO6.Delegate = new AuthorDelegate(dsMMSEx);
			tvBO6.SetNeedsDisplayInRect(tvBO6.Frame);

			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("select [Author Number], [Author Name] from [Authors & Books] order by [Author Name]", ModDeclare.SQLiteConnection1);
			dtVision = new System.Data.DataTable();
			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dtVision);
			dvVision = new System.Data.DataView(dtVision);
			AuthorDataSource ads = new AuthorDataSource();
			tvAuth1.DataSource = null;
			tvAuth1.Delegate = null;
			if (dvVision.Count > 0)
			{
				for (int i = 0; i < dvVision.Count; i++)
				{
                    XRefList x = new XRefList();
					x.SName = dvVision[i]["Author Name"].ToString();
                    x.NCount = 1;
                    x.LOrdRef = 0;
                    x.NIndex = Convert.ToInt32(dvVision[i]["Author Number"]);
					ads.XRL.Add(x);
				}
				tvAuth1.DataSource = ads;
				tvAuth1.Delegate = new AuthorDelegate(ads);
				tvAuth1.SetNeedsDisplayInRect(tvAuth1.Frame);
			}
		}

		internal void SelectTab(string sVal)
		{
			foreach (NSTabViewItem tabViewItem in tb.Items)
			{
				if (tabViewItem.Label == sVal)
				{
					tb.Select(tabViewItem);
					break;
				}
			}
		}
	}

}
