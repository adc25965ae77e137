/*
 * Builds a preferences sheet in code and applies the user's choices to the main window.
 * AwakeFromNib loads saved fonts and colours through ModLoadSave, then builds four full-size
 * panels (repertory, materia medica, remedy and an empty one) on the content view and fills the
 * font combo boxes from ModDeclare.StdFontList. While the sheet is open, steppers and size fields
 * mirror each other by tag. Several checkboxes write straight into shared ModDeclare flags, while
 * fonts, colours, indent and columns wait in controls or fields until OK. BOK_Activated picks what
 * to apply from ModDeclare.nTabCtlIndex (and ModDeclare.srchIndex for tab 5), then ends the sheet
 * and saves the INI file; after Reset, OK only reapplies the fonts held in fields.
 */
using System;
using System.Drawing;
using System.IO;
using CoreGraphics;
using Nevron.Nov.Graphics;
using Nevron.Nov.Layout;
using Nevron.Nov.Mac;
using Nevron.Nov.UI;
using Foundation;
using AppKit;

namespace GalroVex {
	/// <summary>
	/// Panel shown as a sheet; it is closed through NSApplication.EndSheet followed by Close from
	/// OK, Cancel and two key combinations.
	/// </summary>
	[Register ("LoginSheet")]
	public class LoginSheet : NSPanel {
		/// <summary>
		/// tf is the title strip across the top of the sheet; fttva is the "Tree" label above the
		/// tree font controls.
		/// </summary>
		internal NSTextField tf, fttva;
		/// <summary>
		/// Each panel gets the content view's frame, so they overlap exactly and are stacked in the
		/// order they are added.
		/// </summary>
		internal NSView vwRep,vwMM,vwRx, vwDict;
		/// <summary>
		/// btnG1 to btnG5 edit ModDeclare.fntCol[0..4], btnGRx the remedy colour and btnBck the
		/// repertory background colour.
		/// </summary>
		internal NSColorWell btnG1, btnG2, btnG3, btnG4, btnG5, btnGRx, btnBck;
		/// <summary>
		/// Nevron colour box for the materia medica heading colour; it is shown through the
		/// novColor host view.
		/// </summary>
		NColorBox btnMMBack;
		internal NSComboBox fp1, fp2, fp3, fptv, fprx1, fprx2, fprx3, fprx4, cbMMFont;
		/// <summary>
		/// Every stepper runs from 8 to 48, and its Tag tells Fs1_Activated which size field to
		/// update: fstv 0, fs1 to fs3 1 to 3, fsrx1 to fsrx4 4 to 7.
		/// </summary>
		internal NSStepper fs1, fs2, fs3, fstv, fsrx1, fsrx2, fsrx3, fsrx4;
		/// <summary>
		/// Size fields that echo the steppers; only ft1, ft2 and ft3 also push typed values back
		/// into their stepper.
		/// </summary>
		internal NSTextField ft1, ft2, ft3, fttv, ftrx1, ftrx2, ftrx3, ftrx4;
		internal NSTextView tRx;
		/// <summary>
		/// Pending indent level from 1 to 5; it is copied into ModDeclare.nIndentFactor only when
		/// OK applies the repertory group.
		/// </summary>
		internal int nIndentFactor;
		/// <summary>
		/// Pending column count, 1 or 2, set by ColumnClick from the radio button's Tag.
		/// </summary>
		internal int nRepColumns;
		internal NSButton chb1, chb2, chb3, chb4, chb5, chb6, chb7, chbMM1, chb8;
		/// <summary>
		/// Working copies of the saved fonts; LoadFontSettings fills them by ref, and OK reads the
		/// controls back into them before saving.
		/// </summary>
		ModDeclare.MyFont fntExplorer, fntGeneral, fntSymptom, fntRemedy, fntMM, fntRx, fntRxScr, fntRxFull,
			fntRxCommon, fntRxHeader;
		/// <summary>
		/// Created as a thumbnail font-name combo box; OK takes its FontName as the materia medica
		/// font.
		/// </summary>
		internal NFontNameComboBox fpSelect;
		internal NNovWidgetHost novHost;
		internal NNovWidgetHost novColor;
		/// <summary>
		/// Columns box; it is hidden whenever ModDeclare.bShowHier is set.
		/// </summary>
		internal NSBox bx2;

		/// <summary>
		/// Interface Builder outlets; in this class they are only touched by
		/// ReleaseDesignerOutlets, which disposes them.
		/// </summary>
		[Outlet]
		AppKit.NSComboBox cbChapter { get; set; }

		[Outlet]
		AppKit.NSButton chkIgnoreNoRem { get; set; }

		[Outlet]
		AppKit.NSTextField loginPassword { get; set; }

		[Outlet]
		AppKit.NSTextField loginUser { get; set; }

		[Outlet]
		AppKit.NSButtonCell rbFirst { get; set; }

		[Outlet]
		AppKit.NSButtonCell rbPosn { get; set; }

		[Outlet]
		AppKit.NSTextField Text1 { get; set; }

		[Outlet]
		AppKit.NSTextField Text2 { get; set; }

		[Outlet]
		AppKit.NSTextField Text3 { get; set; }

		[Outlet]
		AppKit.NSTextField Text4 { get; set; }

		[Outlet]
		LoginSheet window { get; set; }


		/// <summary>
		/// Used when the runtime wraps an existing native panel; like the coder constructor it only
		/// calls Initialize.
		/// </summary>
		public LoginSheet (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		/// <summary>
		/// Called when the panel is loaded from a nib; controls are not built here but in
		/// AwakeFromNib.
		/// </summary>
		[Export ("initWithCoder:")]
		public LoginSheet (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		/// <summary>
		/// Shared by both constructors and empty, so all setup depends on AwakeFromNib having run.
		/// </summary>
		void Initialize ()
		{
		
		}
		
		/// <summary>
		/// Key code 53, and key code 13 with Command held, both end the sheet exactly as Cancel
		/// does, so nothing is applied. Other keys get no handling here and are not passed to the
		/// base class.
		/// </summary>
		public override void KeyDown (NSEvent theEvent)
		{
			if (theEvent.KeyCode == 53) {
				NSApplication.SharedApplication.EndSheet (this);
				Close ();
				return;
			}
			if((theEvent.KeyCode==13) && theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask)) {
				NSApplication.SharedApplication.EndSheet(this);
				Close();
			}	
		}
		/// <summary>
		/// Builds every control by hand. AppKit puts the origin at the bottom left, so
		/// "Frame.Height - n" places a control n points below the top of the sheet. Saved values
		/// must be loaded before the controls that show them are made.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		
			// The second argument is the default size drawn from ModDeclare.nFontSize, index 0, 1
			// or 2 depending on the font.
			ModLoadSave.LoadFontSettings("Explorer Font", ModDeclare.nFontSize[1], ref fntExplorer);
			ModLoadSave.LoadFontSettings ("Primary Font", ModDeclare.nFontSize [0], ref fntGeneral);
			ModLoadSave.LoadFontSettings ("Symptom Font", ModDeclare.nFontSize [1], ref fntSymptom);
			ModLoadSave.LoadFontSettings ("Remedy Font", ModDeclare.nFontSize [2], ref fntRemedy);
			ModLoadSave.LoadFontSettings ("Remedy Screen Font", ModDeclare.nFontSize [2], ref fntRxScr);
			ModLoadSave.LoadFontSettings ("Remedy Full Font", ModDeclare.nFontSize [2], ref fntRxFull);
			ModLoadSave.LoadFontSettings ("Remedy Common Font", ModDeclare.nFontSize [2], ref fntRxCommon);
			ModLoadSave.LoadFontSettings ("Remedy Header Font", ModDeclare.nFontSize [1], ref fntRxHeader);
			ModLoadSave.LoadFontSettings ("MM Header", ModDeclare.nFontSize [1], ref fntMM);
			ModLoadSave.LoadFontSettings ("Remedy panel", ModDeclare.nFontSize [1], ref fntRx);
			string sa = "";
			NSColor c;
			NSButton b, b1;
			NSButton rbIndent1, rbIndent2, rbIndent3, rbIndent4, rbIndent5;
			
			// Loads six colours into ModDeclare.fntCol[0..5]. The first switch picks the settings
			// key and the second the default; for example i = 3 reads "Grade 4" with a green
			// default, and i = 5 reads "Rep Grade 0" with the white default branch.
			for (int i = 0; i <= 5; i++) {
				switch (i) {
				case 0:
					sa = "Grade 1";
					break;
				case 1:
					sa = "Grade 2";
					break;
				case 2:
					sa = "Grade 3";
					break;
				case 3:
					sa = "Grade 4";
					break;
				case 4:
					sa = "Grade 5";
					break;
				case 5:
					sa = "Rep Grade 0";
					break;
				}
				switch (i) {
				case 0:
					c = NSColor.Black;
					break;
				case 1:
					c = NSColor.Blue;
					break;
				case 2:
					c = NSColor.Red;
					break;
				case 3:
					c = NSColor.FromRgba (0.15f, 0.63f, 0.04f, 1.0f);
					break;
				case 4:
					c = NSColor.Orange;
					break;
				default:
					if (i == 14) {
						c = NSColor.DarkGray;
					} else {
						c = NSColor.White;
					}
					break;
				}
				ModDeclare.fntCol [i] = ModLoadSave.LoadColour (sa, c);
			}
			// Loaded into the shared field first so that btnBck below starts with the saved
			// colour.
			ModDeclare.cRepBackCol = ModLoadSave.LoadColour ("Background colour", NSColor.White);
			// Title strip 24 points high across the full width at the very top of the sheet.
			tf = new NSTextField(new CGRect(0f,Frame.Height - 24f, Frame.Width, 24f)){Editable = false,
				StringValue = ModLocal.GetLocalString("Preferences")};
			this.ContentView.AddSubview (tf);
			// Label with a fully transparent background, sitting above the remedy colour well.
			tRx = new NSTextView(new CGRect(10f, Frame.Height - 174f, 100f, 24f)){Value = ModLocal.GetLocalString("Remedy pane"),
				Editable = false, BackgroundColor = NSColor.FromRgba(1.0f, 1.0f, 1.0f, 0.0f)};
			this.ContentView.AddSubview (tRx);
			btnGRx = new NSColorWell(new CGRect(10f, Frame.Height - 200f, 100f, 24f)){Color =
				ModLoadSave.LoadColour ("Rx colour", NSColor.White)};
			this.ContentView.AddSubview (btnGRx);

			// Book order and Reset sit on the content view rather than on a panel, so they show no
			// matter which panel is on top.
			b = new NSButton(new CGRect(10f, 50f, 110f, 24f)){Title = ModLocal.GetLocalString("Book order"), BezelStyle = NSBezelStyle.Rounded};
			b.Activated += BBkOrder_Activated;
			this.ContentView.AddSubview (b);

			b = new NSButton(new CGRect(10f, 20f, 110f, 24f)){Title = ModLocal.GetLocalString("Reset"), BezelStyle = NSBezelStyle.Rounded};
			b.Activated += BReset_Activated;
			this.ContentView.AddSubview (b);

			// Repertory panel: grade colour wells, three font rows, indent and column choices, and
			// display checkboxes.
			vwRep = new NSView (this.ContentView.Frame);
			NSTextField tf1 = new NSTextField(new CGRect(130f, Frame.Height - 54f, 100f, 24f)){ StringValue = ModLocal.GetLocalString("Grade 1"),
				Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf1);
			NSTextField tf2 = new NSTextField(new CGRect(130f, Frame.Height - 78f, 100f, 24f)){ StringValue =ModLocal.GetLocalString("Grade 2"),
				Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf2);
			NSTextField tf3 = new NSTextField(new CGRect(130f, Frame.Height - 102f, 100f, 24f)){ StringValue = ModLocal.GetLocalString("Grade 3"),
				Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf3);
			NSTextField tf4 = new NSTextField(new CGRect(130f, Frame.Height - 126f, 100f, 24f)){ StringValue = ModLocal.GetLocalString("Grade 4"),
				Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf4);
			NSTextField tf5 = new NSTextField(new CGRect(130f, Frame.Height - 150f, 100f, 24f)){StringValue = ModLocal.GetLocalString("Grade 5"),
				Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf5);
			NSTextField tf6 = new NSTextField(new CGRect(130f, Frame.Height - 174f, 100f, 24f)){ StringValue = ModLocal.GetLocalString("Background"),
				Editable = false, BackgroundColor = NSColor.FromRgba (1.0f, 1.0f, 1.0f, 0.0f),Bordered = false};					
			this.vwRep.AddSubview (tf6);
			// Each well starts with the colour just loaded into ModDeclare.fntCol, in grade order
			// 0 to 4.
			btnG1 = new NSColorWell(new CGRect(210f, Frame.Height - 52f, 100f, 24f)){Color = ModDeclare.fntCol [0]};
			this.vwRep.AddSubview (btnG1);
			btnG2 = new NSColorWell(new CGRect(210f, Frame.Height - 76f, 100f, 24f)){Color = ModDeclare.fntCol [1]};
			this.vwRep.AddSubview (btnG2);
			btnG3 = new NSColorWell(new CGRect(210f, Frame.Height - 100f, 100f, 24f)){Color = ModDeclare.fntCol [2]};
			this.vwRep.AddSubview (btnG3);
			btnG4 = new NSColorWell(new CGRect(210f, Frame.Height - 124f, 100f, 24f)){Color =ModDeclare.fntCol [3]};
			this.vwRep.AddSubview (btnG4);
			btnG5 = new NSColorWell(new CGRect(210f, Frame.Height - 148f, 100f, 24f)){Color = ModDeclare.fntCol [4]};
			this.vwRep.AddSubview (btnG5);
			btnBck = new NSColorWell(new CGRect(210f, Frame.Height - 172f, 100f, 24f)){ Color = ModDeclare.cRepBackCol};
			this.vwRep.AddSubview (btnBck);
			fttva = new NSTextField(new CGRect(10f, Frame.Height - 52f, 90f, 20f)){
				BackgroundColor = NSColor.Clear,Bordered = false, StringValue = ModLocal.GetLocalString("Tree"),Editable = false};
			this.ContentView.AddSubview (fttva);

			// Tree font size: the stepper is set from fntExplorer.Size first and the field copies
			// it. The field has no Changed handler, and OK reads the stepper, not the field.
			fttv = new NSTextField(new CGRect(10f, Frame.Height - 128f, 50f, 24f)){ StringValue = ""};
			this.ContentView.AddSubview (fttv);
			fstv = new NSStepper(new CGRect(60f, Frame.Height - 128f, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 0};
			fstv.Activated += Fs1_Activated;
			fstv.DoubleValue = fntExplorer.Size;
			fttv.DoubleValue = fstv.DoubleValue;
			this.ContentView.AddSubview (fstv);
			// Tree font name box; items are added and the saved name selected later, once
			// StdFontList is walked.
			fptv = new NSComboBox (new CGRect (10f, Frame.Height - 106f, 120f, 30f));
			this.ContentView.AddSubview (fptv);

			NSTextField tf11 = new NSTextField(new CGRect(340f, Frame.Height - 49f, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Primary"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf11);
			NSTextField tf12 = new NSTextField(new CGRect(340f, Frame.Height - 73f, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Secondary"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf12);
			NSTextField tf13 = new NSTextField(new CGRect(340f, Frame.Height - 97f, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Remedy"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRep.AddSubview (tf13);

			// Size fields for the Primary, Secondary and Remedy rows; they are filled from their
			// steppers just below.
			ft1 = new NSTextField(new CGRect(630f, Frame.Height - 52f, 50f, 24f)){ StringValue = ""};
			this.vwRep.AddSubview (ft1);
			ft2 = new NSTextField(new CGRect(630f, Frame.Height - 76f, 50f, 24f)){ StringValue = ""};
			this.vwRep.AddSubview (ft2);
			ft3 = new NSTextField(new CGRect(630f, Frame.Height - 100f, 50f, 24f)){ StringValue = ""};
			this.vwRep.AddSubview (ft3);

			fs1 = new NSStepper(new CGRect(670f, Frame.Height - 52f, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 1};
			fs1.Activated += Fs1_Activated;
			fs1.DoubleValue = fntGeneral.Size;
			ft1.DoubleValue = fs1.DoubleValue;
			// Typing in ft1 sets fs1 through ft1_Activated, so the stepper holds the value that OK
			// later reads.
			ft1.Changed += ft1_Activated;
			this.vwRep.AddSubview (fs1);
			fs2 = new NSStepper(new CGRect(670f, Frame.Height - 76f, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 2};
			fs2.Activated += Fs1_Activated;
			fs2.DoubleValue = fntSymptom.Size;
			ft2.DoubleValue = fs2.DoubleValue;
			ft2.Changed += ft2_Activated;
			this.vwRep.AddSubview (fs2);
			fs3 = new NSStepper(new CGRect(670f, Frame.Height - 100f, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 3};
			fs3.Activated += Fs1_Activated;
			fs3.DoubleValue = fntRemedy.Size;
			ft3.DoubleValue = fs3.DoubleValue;
			ft3.Changed += ft3_Activated;
			this.vwRep.AddSubview (fs3);

			// Font name boxes for the three repertory rows, filled from StdFontList further down.
			fp1 = new NSComboBox (new CGRect (430f, Frame.Height - 56f, 200f, 30f)){VisibleItems = 10};
			this.vwRep.AddSubview (fp1);
			fp2 = new NSComboBox (new CGRect (430f, Frame.Height - 80f, 200f, 30f)){VisibleItems = 10};
			this.vwRep.AddSubview (fp2);
			fp3 = new NSComboBox (new CGRect (430f, Frame.Height - 104f, 200f, 30f)){VisibleItems = 10};
			this.vwRep.AddSubview (fp3);

			// Indent radio buttons carry Tags 1 to 5, and IndentClick stores the Tag of the one
			// clicked in nIndentFactor.
			NSBox bx = new NSBox (new CGRect (360f, Frame.Height - 244, 100f, 142f)){ Title = ModLocal.GetLocalString("Indentation level")};
			rbIndent1 = new NSButton (new CGRect (0f, bx.Frame.Height - 48f, 50f, 24f));
			rbIndent1.Title = "1";
			rbIndent1.SetButtonType(NSButtonType.Radio);
			rbIndent1.Tag = 1;
			rbIndent1.Activated += IndentClick;
			bx.AddSubview (rbIndent1);
			
			rbIndent2 = new NSButton (new CGRect (0f, bx.Frame.Height - 72f, 50f, 24f));
			rbIndent2.Title = "2";
			rbIndent2.SetButtonType(NSButtonType.Radio);
			rbIndent2.Tag = 2;
			rbIndent2.Activated += IndentClick;
			bx.AddSubview (rbIndent2);

			rbIndent3 = new NSButton (new CGRect (0f, bx.Frame.Height - 96f, 50f, 24f));
			rbIndent3.Title = "3";
			rbIndent3.SetButtonType(NSButtonType.Radio);
			rbIndent3.Tag = 3;
			rbIndent3.Activated += IndentClick;
			bx.AddSubview (rbIndent3);

			rbIndent4 = new NSButton (new CGRect (0f, bx.Frame.Height - 120f, 50f, 24f));
			rbIndent4.Title = "4";
			rbIndent4.SetButtonType(NSButtonType.Radio);
			rbIndent4.Tag = 4;
			rbIndent4.Activated += IndentClick;
			bx.AddSubview (rbIndent4);

			rbIndent5 = new NSButton (new CGRect (0f, bx.Frame.Height - 144f, 50f, 24f));
			rbIndent5.Title = "5";
			rbIndent5.SetButtonType(NSButtonType.Radio);
			rbIndent5.Tag = 5;
			rbIndent5.Activated += IndentClick;
			bx.AddSubview (rbIndent5);
			// Any stored level other than 2 to 5 checks button "1"; a stored 0 or 7, for example,
			// shows as 1.
			nIndentFactor = ModDeclare.nIndentFactor;
			switch (ModDeclare.nIndentFactor) {
			case 2:
				rbIndent2.IntValue = 1;
				break;
			case 3:
				rbIndent3.IntValue = 1;
				break;
			case 4:
				rbIndent4.IntValue = 1;
				break;
			case 5:
				rbIndent5.IntValue = 1;
				break;
			default:
				rbIndent1.IntValue = 1;
				break;
			}
			this.vwRep.AddSubview (bx);
			// Column choice is hidden when ModDeclare.bShowHier is set, matching its "Full
			// display" title.
			bx2 = new NSBox (new CGRect (460f, Frame.Height - 176, 240f, 74f)){Title = ModLocal.GetLocalString("Columns (for Full display)"), 
				Hidden = ModDeclare.bShowHier};
			b1 = new NSButton (new CGRect (0f, bx2.Frame.Height - 48f, 50f, 24f));
			b1.Title = "1";
			b1.SetButtonType(NSButtonType.Radio);
			b1.Tag = 1;
			b1.Activated += ColumnClick;
			bx2.AddSubview (b1);
			b = new NSButton (new CGRect (0f, bx2.Frame.Height - 72f, 50f, 24f));
			b.Title = "2";
			b.SetButtonType(NSButtonType.Radio);
			b.Tag = 2;
			b.Activated += ColumnClick;
			bx2.AddSubview (b);
			// A stored 2 checks the second button; every other value, 0 included, checks the
			// first.
			nRepColumns = ModDeclare.nRepColumns;
			if (ModDeclare.nRepColumns == 2) {
				b.IntValue = 1;
			} else {
				b1.IntValue = 1;
			}
			this.vwRep.AddSubview (bx2);
			// Each display checkbox starts from a ModDeclare flag, and its handler inverts that
			// flag on every click, so the change happens on the click itself rather than on OK.
			chb1 = new NSButton(new CGRect(130f, Frame.Height - 198f, 200f, 24f)){Title=ModLocal.GetLocalString("Show authors")};
			chb1.SetButtonType(NSButtonType.Switch);
			chb1.Activated += Chb1_Activated;
			chb1.IntValue = ModDeclare.bShowAuthors?1:0;
			this.vwRep.AddSubview (chb1);
			chb2 = new NSButton(new CGRect(130f, Frame.Height - 222f, 200f, 24f)){Title=ModLocal.GetLocalString("Show count of remedies")};
			chb2.SetButtonType(NSButtonType.Switch);
			chb2.Activated += Chb2_Activated;
			chb2.IntValue = ModDeclare.bShowRemCount?1:0;
			this.vwRep.AddSubview (chb2);
			chb3 = new NSButton(new CGRect(130f, Frame.Height - 246f, 200f, 24f)){Title=ModLocal.GetLocalString("Show no remedies")};
			chb3.SetButtonType(NSButtonType.Switch);
			chb3.Activated += Chb3_Activated;
			chb3.IntValue = ModDeclare.bShowNoRem?1:0;
			this.vwRep.AddSubview (chb3);
			chb4 = new NSButton(new CGRect(130f, Frame.Height - 270f, 200f, 24f)){Title=ModLocal.GetLocalString("Show translation")};
			chb4.SetButtonType(NSButtonType.Switch);
			chb4.Activated += Chb4_Activated;
			chb4.IntValue = ModDeclare.bTranslate?1:0;
			this.vwRep.AddSubview (chb4);
			// Built hidden but still wired to Chb8_Activated, which toggles
			// ModDeclare.bShowGrades.
			chb8 = new NSButton(new CGRect(130f, Frame.Height - 294f, 200f, 24f)){Title=ModLocal.GetLocalString("Show remedy grades"),
				Hidden=true};
			chb8.SetButtonType(NSButtonType.Switch);
			chb8.Activated += Chb8_Activated;
			chb8.IntValue = ModDeclare.bShowGrades?1:0;
 			this.vwRep.AddSubview (chb8);

			chb5 = new NSButton(new CGRect(460f, Frame.Height - 198f, 250f, 24f)){Title=ModLocal.GetLocalString("Show crossreferences on mouseover")};
			chb5.SetButtonType(NSButtonType.Switch);
			chb5.Activated += Chb5_Activated;
			chb5.IntValue = ModDeclare.bShowXRefonMouseOver?1:0;
			this.vwRep.AddSubview (chb5);
			chb6 = new NSButton(new CGRect(460f, Frame.Height - 222f, 250f, 24f)){Title=ModLocal.GetLocalString("Suppress forward references display")};
			chb6.SetButtonType(NSButtonType.Switch);
			chb6.Activated += Chb6_Activated;
			chb6.IntValue = ModDeclare.bSuppressForward?1:0;
			this.vwRep.AddSubview (chb6);
			chb7 = new NSButton(new CGRect(460f, Frame.Height - 246f, 250f, 24f)){Title=ModLocal.GetLocalString("Suppress rubrics with no remedies")};
			chb7.SetButtonType(NSButtonType.Switch);
			chb7.Activated += Chb7_Activated;
			// Same start-up pattern as the other checkboxes, written as an if/else.
			if (ModDeclare.bSuppressRubNoRem == true) {
				chb7.IntValue = 1;
			} else {
				chb7.IntValue = 0;
			}
			this.vwRep.AddSubview (chb7);
			this.ContentView.AddSubview (vwRep);

			// Materia medica panel: heading colour, original-format switch, font name and font
			// size.
			vwMM = new NSView (this.ContentView.Frame);
			NSTextField tf21 = new NSTextField(new CGRect(140f, Frame.Height - 54f, 100f, 24f)){
				StringValue = ModLocal.GetLocalString("Background"), Editable = false, BackgroundColor = NSColor.Clear,
				Bordered = false};
			this.vwMM.AddSubview (tf21);
			// The Nevron widget is sized and placed in its own units, while the host view below
			// gets the real AppKit frame.
			btnMMBack = new NColorBox () {Size = new NSize (100, 24), Location = new NPoint (
				0, Frame.Height - 52), HorizontalPlacement = ENHorizontalPlacement.Left,
				SelectedColor = ModLoadSave.LoadColour("MM heading colour",NColor.Ivory)};
			novColor = new NNovWidgetHost (btnMMBack);
			novColor.Frame = new CGRect (240f, Frame.Height - 52f, 100f, 24f);
			novColor.AutoresizingMask = NSViewResizingMask.WidthSizable| NSViewResizingMask.HeightSizable;
			this.vwMM.AddSubview (novColor);
			// Checked means the original format, which is the inverse of ModDeclare.bReformatRTF;
			// the initial state is set further down.
			chbMM1 = new NSButton(new CGRect(140f, Frame.Height - 80f, 240f, 24f)){Title=ModLocal.GetLocalString("Display books in original format")};
			chbMM1.SetButtonType(NSButtonType.Switch);
			chbMM1.Activated += ChbMM1_Activated;
			this.vwMM.AddSubview (chbMM1);
			// The stored font name is only assigned when it is non-empty.
			fpSelect = new NFontNameThumbnailComboBox ();
			if (ModDeclare.MMFont.Name.Length != 0) {
				fpSelect.FontName = ModDeclare.MMFont.Name;
			}
			novHost = new NNovWidgetHost (fpSelect);
			novHost.Frame = new CGRect (140f, Frame.Height - 114f, 240f, 30f);
			novHost.AutoresizingMask = NSViewResizingMask.WidthSizable| NSViewResizingMask.HeightSizable;
			// Selects the item whose text equals the stored font name, falling back to the first
			// item. Any exception is swallowed and leaves whatever selection the box already had.
			try { 
				for (int x = 0; x < fpSelect.Items.Count; x++) {
					if (fpSelect.Items [x].Text == ModDeclare.MMFont.Name) {
						fpSelect.SelectedIndex = x;
						break;
					}
				}
				if (fpSelect.SelectedIndex==-1) {
					fpSelect.SelectedIndex = 0;
				}
			} catch {}
			this.vwMM.AddSubview (novHost);
			// Size list holds 6 to 36, 31 entries. A stored size of 12 finds "12" at index 6; a
			// size such as 11.5 finds no item and nothing is selected.
			cbMMFont = new NSComboBox () {Frame = new CGRect (140f, Frame.Height - 146f, 240f, 30f), 
				AutoresizingMask = NSViewResizingMask.WidthSizable| NSViewResizingMask.HeightSizable, VisibleItems = 10};
			for (int x = 6; x < 37; x++) {
				cbMMFont.Add ((NSString)x.ToString ());
			}
			try {
				nint i = cbMMFont.IndexOf ((NSString)ModDeclare.MMFont.Size.ToString ());
				if (i > -1) {
					cbMMFont.SelectItem (i);
					cbMMFont.ScrollItemAtIndexToTop (i);
				}
			} catch {}
			// The handler is attached only after the initial selection has been made.
			cbMMFont.SelectionChanged+=CbMMFont_SelectionChanged;
			this.vwMM.AddSubview (cbMMFont);
			this.ContentView.AddSubview (vwMM);
			// Reformatting on leaves the box unchecked; off checks it.
			if (ModDeclare.bReformatRTF==true) {
				chbMM1.IntValue = 0;
			} else {
				chbMM1.IntValue = 1;
			}

			// Remedy panel with four rows (Abbrev, Full, Common, Miasms), each with a font box, a
			// size field and a stepper tagged 4 to 7.
			vwRx = new NSView (this.ContentView.Frame);

			NSTextField tf30 = new NSTextField(new CGRect(130f, Frame.Height - 73f, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Abbrev"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRx.AddSubview (tf30);
			NSTextField tf31 = new NSTextField(new CGRect(130f, Frame.Height - 97, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Full"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRx.AddSubview (tf31);
			NSTextField tf32 = new NSTextField(new CGRect(130f, Frame.Height - 121f, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Common"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRx.AddSubview (tf32);
			NSTextField tf33 = new NSTextField(new CGRect(130f, Frame.Height - 145f, 90f, 20f)){
				StringValue = ModLocal.GetLocalString("Miasms"),Editable = false,BackgroundColor = NSColor.Clear,Bordered = false};
			this.vwRx.AddSubview (tf33);
			// These fields have no Changed handler, so only the steppers change these sizes.
			ftrx1 = new NSTextField(new CGRect(430f, Frame.Height - 73f, 50f, 24f)){ StringValue = ""};
			this.vwRx.AddSubview (ftrx1);
			ftrx2 = new NSTextField(new CGRect(430f, Frame.Height - 97f, 50f, 24f)){ StringValue = ""};
			this.vwRx.AddSubview (ftrx2);
			ftrx3 = new NSTextField(new CGRect(430f, Frame.Height - 121f, 50f, 24f)){ StringValue = ""};
			this.vwRx.AddSubview (ftrx3);
			ftrx4 = new NSTextField(new CGRect(430f, Frame.Height - 145f, 50f, 24f)){ StringValue = ""};
			this.vwRx.AddSubview (ftrx4);

			// Each stepper starts from its saved font size, and its field copies that value.
			fsrx1 = new NSStepper(new CGRect(470f, Frame.Height - 76, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 4};
			fsrx1.Activated += Fs1_Activated;
			fsrx1.DoubleValue = fntRxScr.Size;
			ftrx1.DoubleValue = fsrx1.DoubleValue;
			this.vwRx.AddSubview (fsrx1);
			fsrx2 = new NSStepper(new CGRect(470f, Frame.Height - 100, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 5};
			fsrx2.Activated += Fs1_Activated;
			fsrx2.DoubleValue = fntRxFull.Size;
			ftrx2.DoubleValue = fsrx2.DoubleValue;
			this.vwRx.AddSubview (fsrx2);
			fsrx3 = new NSStepper(new CGRect(470f, Frame.Height - 124, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 6};
			fsrx3.Activated += Fs1_Activated;
			fsrx3.DoubleValue = fntRxCommon.Size;
			ftrx3.DoubleValue = fsrx3.DoubleValue;
			this.vwRx.AddSubview (fsrx3);
			fsrx4 = new NSStepper(new CGRect(470f, Frame.Height - 148, 50f, 24f)){MinValue = 8, MaxValue = 48, Tag = 7};
			fsrx4.Activated += Fs1_Activated;
			fsrx4.DoubleValue = fntRxHeader.Size;
			ftrx4.DoubleValue = fsrx4.DoubleValue;
			this.vwRx.AddSubview (fsrx4);

			// Remedy font boxes, filled together with fp2 and the others in the second pass below.
			fprx1 = new NSComboBox (new CGRect (230f, Frame.Height - 76f, 200f, 30f)){VisibleItems = 10};
			this.vwRx.AddSubview (fprx1);
			fprx2 = new NSComboBox (new CGRect (230f, Frame.Height - 100f, 200f, 30f)){VisibleItems = 10};
			this.vwRx.AddSubview (fprx2);
			fprx3 = new NSComboBox (new CGRect (230f, Frame.Height - 124f, 200f, 30f)){VisibleItems = 10};
			this.vwRx.AddSubview (fprx3);
			fprx4 = new NSComboBox (new CGRect (230f, Frame.Height - 148f, 200f, 30f)){VisibleItems = 10};
			this.vwRx.AddSubview (fprx4);
			this.ContentView.AddSubview (vwRx);

			// Created and added with no content.
			vwDict = new NSView (this.ContentView.Frame);
			this.ContentView.AddSubview (vwDict);

			// The first pass fills fp1 and the second fills all the other boxes. Each j index
			// records the position of the last entry whose text equals that font's name, so a
			// later duplicate wins. When no name matches, the index stays 0, but the select step
			// below is then skipped because IndexOf fails.
			int nA = 0;
			nint jStd = 0, jSym = 0, jRem = 0, jExp = 0, jRxScr = 0, jRxFull = 0,jRxCommon=0,jRxHeader=0,jRx=0;
			foreach (NSAttributedString nas in ModDeclare.StdFontList) {
				fp1.Add (nas);
				if (nas.Value==fntGeneral.Name) {
					jStd = nA;
				}
				nA++;
			}
			nA = 0;
			foreach (NSAttributedString nas in ModDeclare.StdFontList) {
				fp2.Add (nas);
				fp3.Add (nas);
				fptv.Add (nas);
				fprx1.Add (nas);
				fprx2.Add (nas);
				fprx3.Add (nas);
				fprx4.Add (nas);
				if (nas.Value==fntSymptom.Name) {
					jSym = nA;
				}
				if (nas.Value==fntRemedy.Name) {
					jRem = nA;	
				}
				if (nas.Value==fntExplorer.Name) {
					jExp = nA;
				}
				if (nas.Value==fntRxScr.Name) {
					jRxScr = nA;
				}
				if (nas.Value==fntRxFull.Name) {
					jRxFull = nA;
				}
				if (nas.Value==fntRxCommon.Name) {
					jRxCommon = nA;
				}
				if (nas.Value==fntRxHeader.Name) {
					jRxHeader = nA;
				}
				if (nas.Value==fntRx.Name) {
					jRx = nA;
				}
				nA++;	
			}
			// Selection only happens when IndexOf finds the saved name; it then sets the text,
			// selects the item at the recorded index and scrolls it to the top.
			if (fp1.IndexOf((NSString)fntGeneral.Name) > -1) {
				fp1.Select ((NSString)fntGeneral.Name);
				fp1.StringValue = fntGeneral.Name;
				fp1.SelectItem (jStd);
				fp1.ScrollItemAtIndexToTop (jStd);
			}
			// Attached after fp1's own start-up selection, so later choices in fp1 are copied to
			// fp2 and fp3.
			fp1.SelectionChanged += Fp1_SelectionChanged;
			if (fp2.IndexOf((NSString)fntSymptom.Name) > -1) {
				fp2.Select ((NSString)fntSymptom.Name);
				fp2.StringValue = fntSymptom.Name;
				fp2.SelectItem (jSym);
				fp2.ScrollItemAtIndexToTop (jSym);
			}
			if (fp3.IndexOf((NSString)fntRemedy.Name) > -1) {
				fp3.Select ((NSString)fntRemedy.Name);
				fp3.StringValue = fntRemedy.Name;
				fp3.SelectItem (jRem);
				fp3.ScrollItemAtIndexToTop (jRem);
			}
			if (fptv.IndexOf((NSString)fntExplorer.Name) > -1) {
				fptv.Select ((NSString)fntExplorer.Name);
				fptv.StringValue = fntExplorer.Name;
				fptv.SelectItem (jExp);
				fptv.ScrollItemAtIndexToTop (jExp);
			}
			if (fprx1.IndexOf((NSString)fntRxScr.Name) > -1) {
				fprx1.Select ((NSString)fntRxScr.Name);
				fprx1.StringValue= fntRxScr.Name;
				fprx1.SelectItem (jRxScr);
				fprx1.ScrollItemAtIndexToTop (jRxScr);
			}
			if (fprx2.IndexOf((NSString)fntRxFull.Name) > -1) {
				fprx2.Select ((NSString)fntRxFull.Name);
				fprx2.StringValue = fntRxFull.Name;
				fprx2.SelectItem (jRxFull);
				fprx2.ScrollItemAtIndexToTop (jRxFull);
			}
			if (fprx3.IndexOf((NSString)fntRxCommon.Name) > -1) {
				fprx3.Select ((NSString)fntRxCommon.Name);
				fprx3.StringValue= fntRxCommon.Name;
				fprx3.SelectItem (jRxCommon);
				fprx3.ScrollItemAtIndexToTop (jRxCommon);
			}
			if (fprx4.IndexOf((NSString)fntRxHeader.Name) > -1) {
				fprx4.Select ((NSString)fntRxHeader.Name);
				fprx4.StringValue= fntRxHeader.Name;
				fprx4.SelectItem (jRxHeader);
				fprx4.ScrollItemAtIndexToTop (jRxHeader);
			}
			// OK and Cancel sit at the bottom right of the content view.
			b = new NSButton(new CGRect(524f, 13f, 94f, 24f)){BezelStyle = NSBezelStyle.Rounded, Title = ModLocal.GetLocalString("OK") };
			b.Activated += BOK_Activated;
			this.ContentView.AddSubview (b);
			b1 = new NSButton(new CGRect(624f, 13f, 94f, 24f)){BezelStyle = NSBezelStyle.Rounded, Title = ModLocal.GetLocalString("Cancel") };
			b1.Activated += BCancel_Activated;
			this.ContentView.AddSubview (b1);
			ModMain.SetLocalText (this);
			// The font chooser is enabled only in reformat mode, the same rule ChbMM1_Activated
			// keeps when the box is toggled.
			fpSelect.Enabled = ModDeclare.bReformatRTF;
		}

		/// <summary>
		/// Parses the chosen size text (for example "14" gives 14) and at once writes both the
		/// fpSelect font name and that size into ModDeclare.MMFont. When the chooser returns an
		/// empty name, a message is shown and the previous name is put back.
		/// </summary>
		void CbMMFont_SelectionChanged(object sender, EventArgs e)
		{
			System.nfloat x = System.nfloat.Parse(((object)cbMMFont.SelectedValue).ToString());
			ModDeclare.MatMedFont mm;
			mm = new ModDeclare.MatMedFont ();
			mm.Name = ModDeclare.MMFont.Name;
			mm.Size = ModDeclare.MMFont.Size;
			ModDeclare.MMFont.Name = fpSelect.FontName;
			ModDeclare.MMFont.Size = x;
			if (ModDeclare.MMFont.Name.Length==0) {
				ModMain.ShowMessage (ModLocal.GetLocalString("Cannot change to this font")+": "+fpSelect.FontName);
				ModDeclare.MMFont.Name = mm.Name;
				ModDeclare.MMFont.Size = x;
			}
		}

		/// <summary>
		/// Flips the flag on every click, whatever the box now shows.
		/// </summary>
		void Chb8_Activated(object sender, EventArgs e)
		{
			ModDeclare.bShowGrades = !(ModDeclare.bShowGrades);
		}

		/// <summary>
		/// Deletes every .ini file in ModDeclare.sDocPath whose path does not contain "Vision.ini"
		/// (so ".../Vision.ini" stays and ".../Rep.ini" goes). It then sets ModDeclare.bReset,
		/// which makes OK skip reading the controls, and reloads the settings.
		/// </summary>
		void BReset_Activated(object sender, EventArgs e)
		{
			foreach (string s in Directory.GetFiles(ModDeclare.sDocPath,"*.ini")) {
				if (!s.Contains("Vision.ini")) {
					File.Delete (s);
				}
			}
			ModDeclare.bReset = true;
			ModMain.ShowMessage(ModLocal.GetLocalString("Your preferences have been reset to the default values"));
			ModMain.LoadSettings();
		}

		/// <summary>
		/// Closes without copying any control value; ModDeclare.bReset is left as it is.
		/// </summary>
		void BCancel_Activated (object sender, EventArgs e)
		{
			NSApplication.SharedApplication.EndSheet (this);
			Close ();
		}

		/// <summary>
		/// Applies one group of settings chosen by the tab index and then always ends the sheet,
		/// clears bReset and saves the INI file. Tab indexes other than 1, 2, 3 and 5 apply
		/// nothing.
		/// </summary>
		void BOK_Activated (object sender, EventArgs e)
		{
			MainWindow mW = ModDeclare.mainWindowController.Window;
			int i;

			if (ModDeclare.bReset == false) {
				i = ModDeclare.nTabCtlIndex;
				switch (i) {
				case 1:
					// Only grades 0 to 4 are copied from the wells; fntCol[5] keeps the value it
					// was loaded with.
					ModDeclare.fntCol [0] = btnG1.Color;
					ModDeclare.fntCol [1] = btnG2.Color;
					ModDeclare.fntCol [2] = btnG3.Color;
					ModDeclare.fntCol [3] = btnG4.Color;
					ModDeclare.fntCol [4] = btnG5.Color;
					ModLoadSave.SaveColour (btnGRx.Color, "Rx colour");
					ModDeclare.nIndentFactor = nIndentFactor;
					ModDeclare.nRepColumns = nRepColumns;
					ModDeclare.cRepBackCol = btnBck.Color;
					ModLoadSave.SaveColour (btnBck.Color, "Background colour");
					// Names come from each combo box's text, so a name typed by hand is saved as
					// typed.
					fntGeneral.Name = fp1.StringValue;
					fntSymptom.Name = fp2.StringValue;
					fntRemedy.Name = fp3.StringValue;
					fntExplorer.Name = fptv.StringValue;
					fntGeneral.Size = (float)fs1.DoubleValue;
					fntSymptom.Size = (float)fs2.DoubleValue;
					fntRemedy.Size = (float)fs3.DoubleValue;
					fntExplorer.Size = (float)fstv.DoubleValue;
					ModLoadSave.SaveFontSettings ("Primary Font", fntGeneral);
					ModLoadSave.SaveFontSettings ("Symptom Font", fntSymptom);
					ModLoadSave.SaveFontSettings ("Remedy Font", fntRemedy);
					ModLoadSave.SaveFontSettings ("Explorer Font", fntExplorer);
					// Reloads the INI file after the four fonts are saved.
					ModMain.LoadIniFile (ModDeclare.sIniFile);

					mW.vwBookView.Font= NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
					mW.TabView1.SelectLast (mW.TabView1);
					mW.TabView1.SelectFirst (mW.TabView1);
					// Rebuilds entries 0 to 5 of all three remedy font arrays from the same remedy
					// font.
					for (int ix = 0; ix <= 5; ix++) {
						mW.fRxFont [ix] = ModMain.SetColorFont (fntRemedy);
						mW.fRxFont1 [ix] = ModMain.SetColorFont (fntRemedy);
						mW.fRxFont2 [ix] = ModMain.SetColorFont (fntRemedy);
						}
					// The remedy view reloads its fonts before it and the other views are marked
					// for redraw.
					mW.rdv.LoadFonts ();
					mW.rdv.SetNeedsDisplayInRect(mW.rdv.Frame);
					mW.rhv.SetNeedsDisplayInRect(mW.rhv.Frame);
					mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
					break;
				case 2:
					// The heading colour is saved and painted into both materia medica views
					// before any font work, so a font failure below does not undo it.
					ModLoadSave.SaveColour ("MM heading colour", btnMMBack.SelectedColor);
					ModMain2.FillBackColour (mW.mmdv1, btnMMBack.SelectedColor);
					ModMain2.FillBackColour (mW.mmdv2, btnMMBack.SelectedColor);
					try{
						// Unchecked means reformat, matching how the box was set up.
						ModDeclare.bReformatRTF = chbMM1.IntValue==0;
						ModDeclare.MatMedFont mmx = new ModDeclare.MatMedFont ();					
						mmx.Name = ModDeclare.MMFont.Name;
						mmx.Size = ModDeclare.MMFont.Size;
						System.nfloat fx=0;
						// Takes the size from the combo box when an item is selected; otherwise
						// the current size is kept.
						if (cbMMFont.SelectedIndex > -1) {
							fx=System.nfloat.Parse(((object)cbMMFont.SelectedValue).ToString());
						} else {
							fx = ModDeclare.MMFont.Size;
						}
						ModDeclare.MMFont.Name = fpSelect.FontName;
						ModDeclare.MMFont.Size = fx;
						// An empty chooser name puts back both the previous name and size.
						if (ModDeclare.MMFont.Name.Length == 0) {
							ModMain.ShowMessage(ModLocal.GetLocalString("Cannot change to this font")+": "+fpSelect.FontName);
							ModDeclare.MMFont.Name = mmx.Name;
							ModDeclare.MMFont.Size = mmx.Size;
						}
						// Only in reformat mode: selects all of mmdv2's content, applies the font
						// name and size to it, stores both in the INI settings when the name is
						// non-empty, deselects, then scrolls south by 100000.
						if (ModDeclare.bReformatRTF==true) {
							mW.mmdv2.Content.Selection.SelectAll ();
							if (ModDeclare.MMFont.Name.Length!=0) {
								mW.mmdv2.Content.Selection.SetFontNameToSelectedInlines (ModDeclare.MMFont.Name);
								mW.mmdv2.Content.Selection.SetFontSizeToSelectedInlines ((double)ModDeclare.MMFont.Size);
								ModMain.SetStringValue ("Settings", "MM Font", ModDeclare.MMFont.Name, ModDeclare.sIniFile);
								ModMain.SetFloatValue ("Settings", "MM Font Size", (float)ModDeclare.MMFont.Size,ModDeclare.sIniFile);
							}
							mW.mmdv2.Content.Selection.DeselectAll ();
							mW.mmdv2.Document.Content.ScrollInDirection (Nevron.Nov.Graphics.ENCompassDirection.South, 100000d);
						}
					} catch (Exception ex) {
						string sErr = ex.Message;
					}
					// Every branch of case 2 also stores the tree font and the original-format
					// setting.
					fntExplorer.Name = fptv.StringValue;
					fntExplorer.Size = (float)fstv.DoubleValue;
					ModLoadSave.SaveFontSettings ("Explorer Font", fntExplorer);
					ModMain.SetBoolValue ("Settings", "Display books in original format", ModDeclare.bReformatRTF.ToString(), ModDeclare.sIniFile);

					mW.vwBookView.Font=NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
					// Exactly one of the two format buttons is visible, and the font button is
					// enabled only in reformat mode.
					mW.BtnUserFormat.Hidden=ModDeclare.bReformatRTF;
					mW.BtnOriginal.Hidden=!(ModDeclare.bReformatRTF);
					mW.BtnMMFont.Enabled=ModDeclare.bReformatRTF;
					break;
				case 3:
					// fntRx copies the Abbrev row (fprx1 and fsrx1), so the remedy panel font
					// always follows that row.
					try {
						fntRxScr.Name = fprx1.StringValue;
						fntRxScr.Size = (float)fsrx1.DoubleValue;
						fntRxFull.Name = fprx2.StringValue;
						fntRxFull.Size = (float)fsrx2.DoubleValue;
						fntRxCommon.Name = fprx3.StringValue;
						fntRxCommon.Size = (float)fsrx3.DoubleValue;
						fntRxHeader.Name = fprx4.StringValue;
						fntRxHeader.Size = (float)fsrx4.DoubleValue;
						fntRx.Name = fprx1.StringValue;
						fntRx.Size = (float)fsrx1.DoubleValue;
					} catch (Exception ex) {
						string s = ex.Message;
					}
					fntExplorer.Name = fptv.StringValue;
					fntExplorer.Size = (float)fstv.DoubleValue;
					ModLoadSave.SaveFontSettings ("Remedy Screen Font", fntRxScr);
					ModLoadSave.SaveFontSettings ("Remedy Full Font", fntRxFull);
					ModLoadSave.SaveFontSettings ("Remedy Common Font", fntRxCommon);
					ModLoadSave.SaveFontSettings ("Remedy Header Font", fntRxHeader);
					ModLoadSave.SaveFontSettings ("Explorer Font", fntExplorer);
					ModLoadSave.SaveFontSettings ("Remedy panel", fntRx);
					mW.vwBookView.Font= NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
					mW.rxdv.SetNeedsDisplayInRect(mW.rxdv.Frame);
					// Zoom is the panel font size over 18: a size of 18 gives 1.0, 9 gives 0.5 and
					// 27 gives 1.5.
					mW.rxdv.tvKey.Document.Content.ZoomFactor = fntRx.Size/18;
					mW.rxdv.tvRel.Document.Content.ZoomFactor = fntRx.Size/18;
					break;
				// Tab 5 applies one group picked by ModDeclare.srchIndex, close to cases 1 to 3
				// but with differences in order and scope.
				case 5:
					switch (ModDeclare.srchIndex) {
					case 1:
						ModDeclare.fntCol [0] = btnG1.Color;
						ModDeclare.fntCol [1] = btnG2.Color;
						ModDeclare.fntCol [2] = btnG3.Color;
						ModDeclare.fntCol [3] = btnG4.Color;
						ModDeclare.fntCol [4] = btnG5.Color;
						ModLoadSave.SaveColour (btnGRx.Color, "Rx colour");
						ModDeclare.nIndentFactor = nIndentFactor;
						ModDeclare.nRepColumns = nRepColumns;
						ModDeclare.cRepBackCol = btnBck.Color;
						fntGeneral.Name = fp1.StringValue;
						fntSymptom.Name = fp2.StringValue;
						fntRemedy.Name = fp3.StringValue;
						fntExplorer.Name = fptv.StringValue;
						fntGeneral.Size = (float)fs1.DoubleValue;
						fntSymptom.Size = (float)fs2.DoubleValue;
						fntRemedy.Size = (float)fs3.DoubleValue;
						fntExplorer.Size = (float)fstv.DoubleValue;
						ModLoadSave.SaveFontSettings ("Primary Font", fntGeneral);
						ModLoadSave.SaveFontSettings ("Symptom Font", fntSymptom);
						ModLoadSave.SaveFontSettings ("Remedy Font", fntRemedy);
						ModLoadSave.SaveFontSettings ("Explorer Font", fntExplorer);
						// Unlike case 1 there is no INI reload, the tab view is cycled first to
						// last, and the book view data is reloaded.
						mW.vwBookView.Font=NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
						mW.TabView1.SelectFirst(mW.TabView1);
						mW.TabView1.SelectLast(mW.TabView1);
						mW.vwBookView.ReloadData();
						for (int ix = 0; ix <= 5; ix++) {
							mW.fRxFont [ix] = ModMain.SetColorFont (fntRemedy);
							mW.fRxFont1 [ix] = ModMain.SetColorFont (fntRemedy);
							mW.fRxFont2 [ix] = ModMain.SetColorFont (fntRemedy);
						}
						mW.rdv.LoadFonts ();
						mW.vwBookView.SetNeedsDisplayInRect(mW.vwBookView.Frame);
						mW.rdv.SetNeedsDisplayInRect(mW.rdv.Frame);
						mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
						break;
					case 2:
						// This branch reads only the font name from fpSelect; the size stays
						// whatever MMFont already holds.
						ModLoadSave.SaveColour ("MM Heading colour", btnMMBack.SelectedColor);
						try {
							ModDeclare.bReformatRTF = chbMM1.IntValue==0;
							ModDeclare.MatMedFont mm = new ModDeclare.MatMedFont ();
							mm.Name = ModDeclare.MMFont.Name;
							mm.Size = ModDeclare.MMFont.Size;
							ModDeclare.MMFont.Name = fpSelect.FontName;
							// The message names the previous font, which is then restored along
							// with its size.
							if (ModDeclare.MMFont.Name.Length == 0) {
								ModMain.ShowMessage(ModLocal.GetLocalString("Cannot change to this font")+": "+mm.Name);
								ModDeclare.MMFont.Name = mm.Name;
								ModDeclare.MMFont.Size = mm.Size;
							}
							if (ModDeclare.bReformatRTF==true) {
								mW.mmdv2.Content.Selection.SelectAll ();
								mW.mmdv2.Content.Selection.SetFontNameToSelectedInlines (ModDeclare.MMFont.Name);
								mW.mmdv2.Content.Selection.SetFontSizeToSelectedInlines ((double)ModDeclare.MMFont.Size);
								mW.mmdv2.Content.Selection.DeselectAll ();
							}
						} catch (Exception ex) {
							string sE = ex.Message;
						}
						mW.vwBookView.SetNeedsDisplayInRect(mW.vwBookView.Frame);
						break;
					// The tree font is saved as loaded; fptv and fstv are not read in this branch.
					case 3:
						try {
							fntRxScr.Name = fprx1.StringValue;
							fntRxScr.Size = (float)fsrx1.DoubleValue;
							fntRxFull.Name = fprx2.StringValue;
							fntRxFull.Size = (float)fsrx2.DoubleValue;
							fntRxCommon.Name = fprx3.StringValue;
							fntRxCommon.Size = (float)fsrx3.DoubleValue;
							fntRxHeader.Name = fprx4.StringValue;
							fntRxHeader.Size = (float)fsrx4.DoubleValue;
							fntRx.Name = fprx1.StringValue;
							fntRx.Size = (float)fsrx1.DoubleValue;
						} catch (Exception ex) {
							string sE = ex.Message;
						}
						ModLoadSave.SaveFontSettings ("Remedy Screen Font", fntRxScr);
						ModLoadSave.SaveFontSettings ("Remedy Full Font", fntRxFull);
						ModLoadSave.SaveFontSettings ("Remedy Common Font", fntRxCommon);
						ModLoadSave.SaveFontSettings ("Remedy Header Font", fntRxHeader);
						ModLoadSave.SaveFontSettings ("Explorer Font", fntExplorer);
						mW.rxdv.tvKey.Document.Content.ZoomFactor = fntRx.Size/18;
						mW.rxdv.tvRel.Document.Content.ZoomFactor = fntRx.Size/18;
						break;
					}
					break;
				default:
					break;
				}
			} else {
				// Reset path: the saved files were cleared, so OK only reapplies the fonts held in
				// this sheet's fields to the main window views.
				i = ModDeclare.nTabCtlIndex;
				System.nfloat z;
				switch (i) {
				case 1:
					mW.vwBookView.Font= NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
					mW.vwBookView.ReloadData ();
					for (int ix = 0; ix <= 5; ix++) {
						mW.fRxFont [ix] = ModMain.SetColorFont (fntRemedy);
						mW.fRxFont1 [ix] = ModMain.SetColorFont (fntRemedy);
						mW.fRxFont2 [ix] = ModMain.SetColorFont (fntRemedy);
					}
					mW.vwBookView.SetNeedsDisplayInRect(mW.vwBookView.Frame);
					mW.rdv.SetNeedsDisplayInRect(mW.rdv.Frame);
					mW.rhv.SetNeedsDisplayInRect(mW.rhv.Frame);
					mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
					break;
				case 2:
					mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
					// Both materia medica views get fntMM's name at the size in
					// ModDeclare.nFontSize[0].
					z = ModDeclare.nFontSize[0];
					mW.mmdv1.Font=new NFont(fntMM.Name,z);
					mW.mmdv2.Font=new NFont(fntMM.Name,z);
					mW.vwBookView.Font=NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
					break;
				case 3:
					mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
					mW.vwBookView.Font= NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
					mW.rxdv.tvKey.Font = new NFont (fntRx.Name, fntRx.Size);
					mW.rxdv.tvRel.Font = new NFont (fntRx.Name, fntRx.Size);
					mW.rxdv.SetNeedsDisplayInRect (mW.rxdv.Frame);
					break;
				case 5:
					switch (ModDeclare.srchIndex) {
					case 1:
						mW.vwBookView.Font = NSFont.FromFontName (fntExplorer.Name, fntExplorer.Size);
						mW.vwBookView.ReloadData ();
						for (int ix = 0; ix <= 5; ix++) {
							mW.fRxFont [ix] = ModMain.SetColorFont (fntRemedy);
							mW.fRxFont1 [ix] = ModMain.SetColorFont (fntRemedy);
							mW.fRxFont2 [ix] = ModMain.SetColorFont (fntRemedy);
						}
						mW.vwBookView.SetNeedsDisplayInRect (mW.vwBookView.Frame);
						mW.rdv.SetNeedsDisplayInRect (mW.rdv.Frame);
						mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
						break;
					case 2:
						mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
						z = ModDeclare.nFontSize[0];
						mW.mmdv1.Font=new NFont(fntMM.Name,z);
						mW.mmdv2.Font=new NFont(fntMM.Name,z);
						mW.vwBookView.SetNeedsDisplayInRect(mW.vwBookView.Frame);
						break;
					case 3:
						mW.RIView.SetNeedsDisplayInRect (mW.RIView.Frame);
						mW.rxdv.tvKey.Font = new NFont (fntRx.Name, fntRx.Size);
						mW.rxdv.tvRel.Font = new NFont (fntRx.Name, fntRx.Size);
						mW.rxdv.SetNeedsDisplayInRect (mW.rxdv.Frame);
						break;
					default:
						break;
					}
					break;
				default:
					break;
				}
			}

			// Runs for every path: closes the sheet, clears the reset flag so the next OK reads
			// the controls again, and saves the INI file.
			NSApplication.SharedApplication.EndSheet (this);
			Close ();
			ModDeclare.bReset = false;
			ModLoadSave.RunSaveINIFile ();
		}

		/// <summary>
		/// Opens the book order window that matches the current tab; tab 3 and any other index do
		/// nothing.
		/// </summary>
		void BBkOrder_Activated (object sender, EventArgs e)
		{
			switch(ModDeclare.nTabCtlIndex) {
			case 1:
				ModMain2.ShowRepOrder (sender, e);
				break;
			case 2:
				ModMain2.ShowMMOrder (sender, e);
				break;
			case 3:
				break;
			case 5:
				ModMain2.ShowMMSrchOrder (sender, e);
				break;
			}
		}
		/// <summary>
		/// Copies the clicked stepper's value into its size field by Tag; for example fs2 (Tag 2)
		/// set to 14 shows 14 in ft2. A Tag outside 0 to 7 changes nothing.
		/// </summary>
		void Fs1_Activated (object sender, EventArgs e)
		{
			NSStepper nsx = (NSStepper)sender;
			if (nsx.Tag == 0) {
				fttv.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 1) {
				ft1.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 2) {
				ft2.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 3) {
				ft3.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 4) {
				ftrx1.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 5) {
				ftrx2.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 6) {
				ftrx3.IntValue = nsx.IntValue;
			}
			if (nsx.Tag == 7) {
				ftrx4.IntValue = nsx.IntValue;
			}
		}
		/// <summary>
		/// Runs as ft1's text changes and pushes its integer value into fs1, which OK reads.
		/// </summary>
		void ft1_Activated(object sender, EventArgs e) {
			fs1.IntValue = ft1.IntValue;
		}
		void ft2_Activated(object sender, EventArgs e) {
			fs2.IntValue = ft2.IntValue;
		}
		void ft3_Activated(object sender, EventArgs e) {
			fs3.IntValue = ft3.IntValue;
		}

		/// <summary>
		/// Takes the level from the radio button's Tag (1 to 5).
		/// </summary>
		void IndentClick(object sender, EventArgs e) {
			NSButton n = (NSButton)sender;
			nIndentFactor = (int)(n.Tag);
		}
		/// <summary>
		/// Each click inverts ModDeclare.bShowAuthors at once.
		/// </summary>
		void Chb1_Activated(object sender, EventArgs e) {
			ModDeclare.bShowAuthors = !ModDeclare.bShowAuthors;
		}
		/// <summary>
		/// Each click inverts ModDeclare.bShowRemCount at once.
		/// </summary>
		void Chb2_Activated(object sender, EventArgs e) {
			ModDeclare.bShowRemCount = !ModDeclare.bShowRemCount;
		}
		/// <summary>
		/// Each click inverts ModDeclare.bShowNoRem at once.
		/// </summary>
		void Chb3_Activated(object sender, EventArgs e) {
			ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
		}
		/// <summary>
		/// Each click inverts ModDeclare.bTranslate at once.
		/// </summary>
		void Chb4_Activated(object sender, EventArgs e) {
			ModDeclare.bTranslate = !ModDeclare.bTranslate;
		}
		/// <summary>
		/// Each click inverts ModDeclare.bShowXRefonMouseOver at once.
		/// </summary>
		void Chb5_Activated(object sender, EventArgs e) {
			ModDeclare.bShowXRefonMouseOver = !ModDeclare.bShowXRefonMouseOver;
		}
		/// <summary>
		/// Each click inverts ModDeclare.bSuppressForward at once.
		/// </summary>
		void Chb6_Activated(object sender, EventArgs e) {
			ModDeclare.bSuppressForward = !ModDeclare.bSuppressForward;
		}
		/// <summary>
		/// Each click inverts ModDeclare.bSuppressRubNoRem at once.
		/// </summary>
		void Chb7_Activated(object sender, EventArgs e) {
			ModDeclare.bSuppressRubNoRem = !ModDeclare.bSuppressRubNoRem;
		}
		/// <summary>
		/// Checked means the original format, so the font chooser is disabled; unchecked (reformat)
		/// enables it. ModDeclare.bReformatRTF itself only changes on OK.
		/// </summary>
		void ChbMM1_Activated(object sender, EventArgs e) {
			if (chbMM1.IntValue==1) {
				fpSelect.Enabled = false;
			} else {
				fpSelect.Enabled = true;
			}
		}
		/// <summary>
		/// Takes the column count from the radio button's Tag (1 or 2).
		/// </summary>
		void ColumnClick(object sender, EventArgs e) {
			NSButton n = (NSButton)sender;
			nRepColumns = (int)(n.Tag);
		}
		/// <summary>
		/// Creates a font manager, shows its font panel, and reads the sending combo box's text
		/// into a local only.
		/// </summary>
		void Fontclick (object sender, EventArgs e)
		{
			NSFontManager fm = new NSFontManager ();
			fm.FontPanel (true);
			string s = ((NSComboBox)sender).StringValue;
		}
		/// <summary>
		/// Copies fp1's choice to fp2 and fp3. A name containing "-bold" in any case has "-bold",
		/// "-BOLD" and "-Bold" removed, and the base name is looked up in StdFontList; for example
		/// "Arial-Bold" becomes "Arial", and if that is at index 3, both boxes select 3. When no
		/// match is found, the full name is searched instead. If neither search matches, nothing
		/// changes.
		/// </summary>
		void Fp1_SelectionChanged (object sender, EventArgs e)
		{
			nint x = fp1.SelectedIndex;
			bool bFound = false;
			if (((NSAttributedString)(object)fp1.SelectedValue).Value.ToLower().Contains("-bold")) {
				string s = ((NSAttributedString)(object)fp1.SelectedValue).Value.Replace ("-bold", "").Replace ("-BOLD", "").Replace ("-Bold", "");
				int nA = -1;
				for (nA = 0; nA < ModDeclare.StdFontList.Count; nA++) {
					if (ModDeclare.StdFontList [nA].Value == s) {
						x = nA;
						bFound = true;
						break;
					}
				}
			}
			if (bFound == false) {
				string s = ((NSAttributedString)(object)fp1.SelectedValue).Value;
				int nA = -1;
				for (nA = 0; nA < ModDeclare.StdFontList.Count; nA++) {
					if (ModDeclare.StdFontList [nA].Value == s) {
						x = nA;
						bFound = true;
						break;
					}
				}
			}
			if (x > -1 & bFound == true) {
				fp2.SelectItem (x);
				fp2.ScrollItemAtIndexToTop (x);
				fp3.SelectItem (x);
				fp3.ScrollItemAtIndexToTop (x);
			}
		}
		/// <summary>
		/// Sets IntValue 1 on every sibling NSButton whose Tag equals the sender's and 0 on the
		/// rest, so buttons sharing a tag turn on together.
		/// </summary>
		void MMSizeClick (object sender, EventArgs e)
		{
			NSButton nb1 = (NSButton)sender;
			foreach (NSObject nso in nb1.Superview.Subviews) {
				// Compares the exact runtime type name, so subclasses of NSButton are left alone.
				if (((Type)nso.GetType()).ToString()=="AppKit.NSButton") {
					NSButton nb = (NSButton)nso;
					if (nb.Tag == nb1.Tag) {
						nb.IntValue = 1;
					} else {
						nb.IntValue = 0;
					}
				}
			}
		}

		/// <summary>
		/// Disposes each outlet that is set and then nulls it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (cbChapter != null) {
				cbChapter.Dispose ();
				cbChapter = null;
			}
			if (chkIgnoreNoRem != null) {
				chkIgnoreNoRem.Dispose ();
				chkIgnoreNoRem = null;
			}
			if (loginPassword != null) {
				loginPassword.Dispose ();
				loginPassword = null;
			}
			if (loginUser != null) {
				loginUser.Dispose ();
				loginUser = null;
			}
			if (rbFirst != null) {
				rbFirst.Dispose ();
				rbFirst = null;
			}
			if (rbPosn != null) {
				rbPosn.Dispose ();
				rbPosn = null;
			}
			if (Text1 != null) {
				Text1.Dispose ();
				Text1 = null;
			}
			if (Text2 != null) {
				Text2.Dispose ();
				Text2 = null;
			}
			if (Text3 != null) {
				Text3.Dispose ();
				Text3 = null;
			}
			if (Text4 != null) {
				Text4.Dispose ();
				Text4 = null;
			}
			if (window != null) {
				window.Dispose ();
				window = null;
			}
		}
	}
}
