/*
 * Builds a consultation form for one patient's visit: AwakeFromNib creates every control in code
 * on a panel that a slider can shift, wires their events, and then loads the lookup lists and the
 * current visit. The window controller holds the shared state: PatientID, CurrentID, IsNewEntry
 * and sRepFile. RecordChanged is set by the change handlers and cleared by display and save.
 * Display reads one Consultation row from cases.db into the controls, and SaveVisit writes them
 * back as an INSERT or UPDATE built as SQL text. Navigation, print, copy and repertorise either
 * prompt to save or call SaveVisit before acting. The lookups must be filled before Display runs,
 * because Display selects remedies through the outline views' shared data source.
 */
using System;
using Foundation;
using AppKit;
using System.Data;
using Mono.Data.Sqlite;
using System.IO;
using Nevron.Nov.Text;
using Nevron.Nov;
using Nevron.Nov.Mac;
using CoreGraphics;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.Text.UI;
using Nevron.Nov.Widgets;
using Nevron.Nov.UI;
using Nevron.Nov.Dom;

namespace GalroVex
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name, so a nib that names this
	/// class can create instances of it.
	/// </summary>
	[Register ("frmCVConsultation")]

	public class frmCVConsultation : AppKit.NSWindow
	{
		/// <summary>
		/// Remedy sets 2 and 3, each an outline-view list plus potency and frequency combos. The
		/// first set is cmbRxPrescribed, cmbPotency and cmbFrequency. All three lists show one
		/// shared remedy data source, and each has a text field (txtRx1–3) that selects a row by
		/// prefix as the user types.
		/// </summary>
		internal NSOutlineView cmbRx3;
		internal NSComboBox cmbPot3;
		internal NSComboBox cmbFre3;
		internal NSOutlineView cmbRx2;
		internal NSComboBox cmbPot2;
		internal NSComboBox cmbFre2;
		internal NSButton btnRepertorise;
		internal NSComboBox cmbCurrency;
		internal NSButton btnBrowse;
		/// <summary>
		/// Hidden field holding the visit image path; SaveVisit stores it in the [Image] column and
		/// Display fills it only when that file exists.
		/// </summary>
		internal NSTextField txtImageFileName;
		internal NSButton btnPrevious;
		internal NSButton btnSaveVisit;
		internal NSButton btnNextVisit;
		internal NSComboBox cmbSetting;
		internal NSComboBox cmbFrequency;
		internal NSComboBox cmbWellbeing;
		internal NSComboBox cmbPotency;
		internal NSTextField txtHeight;
		internal NSTextField textName;
		internal NSOutlineView cmbRxPrescribed;
		internal NSTextField txtWeight;
		internal NSTextField txtOtherRx;
		internal NSTextField txtFeeCharged;
		internal NSTextField txtBloodPressure;
		internal NSTextField Label18;
		internal NSTextField Label16;
		internal NSTextField Label4;
		internal NSTextField Label15;
		internal NSTextField Label14;
		internal NSTextField Label13;
		internal NSTextField Label12;
		internal NSTextField Label3;
		internal NSTextField Label2;
		internal NSTextField Label1;
		internal NSTextField Label11;
		internal NSTextField Label10;
		internal NSTextField Label9;
		internal NSTextField Label8;
		internal NSTextField Label7;
		internal NSTextField Label6;
		internal NSTextField Label5;
		/// <summary>
		/// Hidden fields holding the patient and visit IDs as text; Display fills them from the
		/// controller, and printing puts txtPID in the header.
		/// </summary>
		internal NSTextField txtPID;
		internal NSTextField txtCID;
		/// <summary>
		/// Shows the visit image from the [Image] column; PictureBox1 shows the RepCImage column.
		/// Both are created hidden and are sized by DisplayImage.
		/// </summary>
		internal ClickImage Image1;
		internal NSTextField txtRx1;
		internal NSTextField txtRx2;
		internal NSTextField txtRx3;
		internal NSDatePicker DateTimePicker2;
		internal NRichTextView txtNotes;
		internal NSTextField txtCaseFile;
		internal NSTextField Label17;
		internal NSTextField Label19;
		internal NSComboBox cmbConfidence;
		internal ClickImage PictureBox1;
		internal NSTextField Label21;
		internal NSTextField Label22;
		internal NSDatePicker UcDateCtl1;
		internal NSButton btnPrintVisit;
		internal NSButton cmdNewConsult;
		internal NSButton cmdCopy;
		/// <summary>
		/// Set by every change handler and cleared after a display or a successful save; together
		/// with the notes document's Modified flag it decides whether navigation asks to save
		/// first.
		/// </summary>
		internal bool RecordChanged;
		/// <summary>
		/// Becomes true when the load finds a table named Remedy in cases.db or CheckTable creates
		/// its table; once true, CheckTable returns at once.
		/// </summary>
		bool bHasRemedyTable;
		/// <summary>
		/// IDs at the two ends of the patient's visit list, set by GetFirstandLastRecord; Display
		/// compares the shown ID against them to enable Previous and Next.
		/// </summary>
		int FirstID;
		int LastID;
		/// <summary>
		/// Reset at the start of each SaveVisit and set only in its catch block, so callers must
		/// read it straight after calling SaveVisit and before any later save.
		/// </summary>
		bool bSaveFailed;
		internal string sNewrem = "";
		/// <summary>
		/// Single connection to cases.db under the documents path, shared by every query in this
		/// class; Version=3 selects the SQLite 3 file format.
		/// </summary>
		internal SqliteConnection db = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
		/// <summary>
		/// True only while one of the remedy text handlers is running.
		/// </summary>
		internal bool bTyping = false;
		/// <summary>
		/// Container for every control, so that moving its origin shifts the whole form at once.
		/// </summary>
		NSView Panel;
		string sIni = ModDeclare.sDocPath + "Vision.ini";

		/// <summary>
		/// Used by the runtime when it wraps an existing native window; nothing is set up here
		/// because all layout happens in AwakeFromNib.
		/// </summary>
		internal frmCVConsultation (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Used when the window is unarchived from the nib; as with the handle constructor, setup
		/// waits for AwakeFromNib.
		/// </summary>
		[Export ("initWithCoder:")]
		internal frmCVConsultation (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Runs once after the nib loads. Controls are created here rather than in the nib, so
		/// every control field is null until this method has run. Handlers are attached only after
		/// all controls exist, and FrmConsultation_Load runs last so it fills finished controls.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Delegate = new CVCDelegate ();
			// The panel is 20 points narrower than the window, which leaves a strip on the right
			// for the slider.
			Panel = new NSView (new CGRect (new CGPoint (0, 0), new CGSize (Frame.Size.Width - 20, Frame.Height)));

			ContentView.AddSubview (Panel);
			// A vertical slider in the right strip, ranging 0 to 100; it is hidden when the main
			// screen is taller than 660 points, so the panel can only be shifted on shorter
			// screens.
			var scr = new NSSlider (new CGRect (new CGPoint (Frame.Size.Width - 20, Frame.Height - 600), new CGSize (20, 500))) {
				MinValue = 0,
				MaxValue = 100,
				Hidden = NSScreen.MainScreen.Frame.Height>660
			};

			scr.Activated += Scr_Activated;
			ContentView.AddSubview (scr);

			// AppKit puts the origin at the bottom left, so each control is placed at hPanel minus
			// an offset measured down from 50 points below the top. For a window 700 high, hPanel
			// is 650 and txtRx3 sits at y 282.
			nfloat hPanel = (Frame.Height - 50);

			// Typing here runs TxtRx3_Change, which selects the first row of cmbRx3 whose name
			// starts with the typed text.
			txtRx3 = new NSTextField (new CGRect (540, hPanel - 368, 100, 22)) {
				Bordered = false,
				BackgroundColor = NSColor.White,
				Editable = true
			};
			txtRx3.Changed += TxtRx3_Change;

			// The list spans from hPanel-524 up to hPanel-344, so the text field, which is added
			// after it, is drawn over its top part.
			NSScrollView scrRx3 = new NSScrollView (new CGRect (540, hPanel-524, 100, 180)) {
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				Hidden = false
			};
			scrRx3.HasVerticalScroller = true;

			// A one-column outline view used as a flat list. The column width is 20 less than the
			// scroll view's, which leaves room for the vertical scroller.
			cmbRx3 = new NSOutlineView () {
				Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),
				Tag = 2
			};
			NSTableColumn tbc2 = new NSTableColumn ("1") {
				Title = ModLocal.GetLocalString ("Remedy") + " 3",
				Width = scrRx3.Frame.Width - 20
			};
			cmbRx3.AddColumn (tbc2);
			// The header is hidden, so the column title is never shown even though it is set.
			cmbRx3.HeaderView.Hidden = true;

			// Making the outline view the document view is what lets the scroll view scroll it.
			scrRx3.DocumentView = cmbRx3;
			Panel.AddSubview (scrRx3);
			Panel.AddSubview (txtRx3);
			// Completes=true lets the combo auto-complete typed text from its list items; the
			// Changed handler wired later checks the typed text against that list.
			cmbPot3 = new NSComboBox (new CGRect (650, hPanel - 464, 120, 30)) {Alignment = NSTextAlignment.Center, Completes=true,Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbPot3);

			cmbFre3 = new NSComboBox (new CGRect (650, hPanel - 524, 120, 30)) {Alignment = NSTextAlignment.Center, Completes=true, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbFre3);

			txtRx2 = new NSTextField (new CGRect (300, hPanel - 368, 100, 22)) {
				BackgroundColor = NSColor.White,
				Bordered = false,
				Editable = true
			};
			txtRx2.Changed += TxtRx2_Change;

			NSScrollView scrRx2 = new NSScrollView (new CGRect (300, hPanel-524, 100, 180)) {
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				Hidden = false
			};
			scrRx2.HasVerticalScroller = true;

			cmbRx2 = new NSOutlineView () {
				Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),
				Tag = 1
			};
			tbc2 = new NSTableColumn ("1") {
				Title = ModLocal.GetLocalString ("Remedy") + " 2",
				Width = scrRx2.Frame.Width - 20
			};
			cmbRx2.AddColumn (tbc2);
			cmbRx2.HeaderView.Hidden = true;

			scrRx2.DocumentView = cmbRx2;
			Panel.AddSubview (scrRx2);
			Panel.AddSubview (txtRx2);
			cmbPot2 = new NSComboBox (new CGRect (410, hPanel - 464, 120, 30)) {Alignment = NSTextAlignment.Center,Completes=true, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbPot2);

			cmbFre2 = new NSComboBox (new CGRect (410, hPanel - 524, 120, 30)) {Alignment = NSTextAlignment.Center,Completes=true, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbFre2);

			// The setting combo is validated on EditingEnded rather than on every change, and its
			// handler only marks the record changed.
			cmbSetting = new NSComboBox (new CGRect (860, hPanel - 12, 200, 30)) { Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbSetting);

			cmbFrequency = new NSComboBox (new CGRect (170, hPanel - 524, 120, 30)) {Alignment = NSTextAlignment.Center,Completes=true, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbFrequency);

			// Wellbeing and confidence are not editable, so their values can only come from the
			// list or from Display.
			cmbWellbeing = new NSComboBox (new CGRect (860, hPanel - 420, 170, 30)) { Editable = false, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbWellbeing);

			cmbPotency = new NSComboBox (new CGRect (170, hPanel - 464, 120, 30)) {Alignment = NSTextAlignment.Center,Completes=true, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbPotency);

			txtRx1 = new NSTextField (new CGRect (60, hPanel - 368, 100, 22)) {
				BackgroundColor = NSColor.White,
				Bordered = false,
				Editable = true
			};
			txtRx1.Changed += TxtRx1_Change;

			NSScrollView scrRx1 = new NSScrollView (new CGRect (60, hPanel - 524, 100, 180)) {
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				Hidden = false
			};
			scrRx1.HasVerticalScroller = true;

			cmbRxPrescribed = new NSOutlineView () {
				Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),
				Tag = 0
			};
			tbc2 = new NSTableColumn ("1") {
				Title = ModLocal.GetLocalString ("Remedy") + " 1",
				Width = scrRx1.Frame.Width - 20
			};
			cmbRxPrescribed.AddColumn (tbc2);
			cmbRxPrescribed.HeaderView.Hidden = true;

			scrRx1.DocumentView = cmbRxPrescribed;
			Panel.AddSubview (scrRx1);
			Panel.AddSubview (txtRx1);
			// Image1 and PictureBox1 are created hidden; DisplayImage sets their images and sizes.
			Image1 = new ClickImage () { Frame = new CGRect (770, hPanel - 460, 120, 92),Hidden=true };
			Panel.AddSubview (Image1);
			cmbConfidence = new NSComboBox (new CGRect (860, hPanel - 442, 170, 30)) { Editable = false, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (cmbConfidence);
			PictureBox1 = new ClickImage () {Frame=new CGRect(770,hPanel-566,120,96),Hidden=true };
			Panel.AddSubview (PictureBox1);
			// Hidden browse button; clicking it opens the image selector and fills
			// txtImageFileName.
			btnBrowse = new NSButton (new CGRect (1000, hPanel - 374, 21, 16)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),Hidden=true , Title = "..."};

			Panel.AddSubview (btnBrowse);
			txtPID = new NSTextField (new CGRect (0, hPanel - 20, 20, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), StringValue = "", Hidden=true };
			Panel.AddSubview (txtPID);
			txtCID = new NSTextField (new CGRect (20, hPanel - 20, 20, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Hidden=true, StringValue = "" };
			Panel.AddSubview (txtCID);
			// Three fixed currency codes, defaulting to "gbp"; SaveVisit appends the chosen code
			// to the fee, and Display splits it off again.
			cmbCurrency = new NSComboBox (new CGRect (940, hPanel-542, 50, 30)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor = BackgroundColor, StringValue="gbp" };
			cmbCurrency.Add(new NSString("eu"));
			cmbCurrency.Add(new NSString("gbp"));
			cmbCurrency.Add(new NSString("usd"));
			cmbCurrency.VisibleItems = 3;
			Panel.AddSubview (cmbCurrency);
			txtImageFileName = new NSTextField (new CGRect (770, hPanel - 374, 200, 24)){Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Hidden=true };
			Panel.AddSubview (txtImageFileName);
			txtHeight = new NSTextField (new CGRect (860, hPanel - 464, 73, 26)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (txtHeight);
			textName = new NSTextField (new CGRect (90, hPanel - 12, 225, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (textName);
			txtOtherRx = new NSTextField (new CGRect (860, hPanel - 394, 170, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (txtOtherRx);
			txtWeight = new NSTextField (new CGRect (860, hPanel - 490, 73, 26)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (txtWeight);
			txtFeeCharged = new NSTextField (new CGRect (860, hPanel - 542, 73, 26)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (txtFeeCharged);
			txtBloodPressure = new NSTextField (new CGRect (860, hPanel - 516, 73, 26)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (txtBloodPressure);
			// Captions take the window's background colour and have no border, so they read as
			// plain labels.
			Label18 = new NSTextField (new CGRect (940, hPanel - 518, 90, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, StringValue="mm Hg", Bordered=false };
			Label18.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label18);
			Label16 = new NSTextField (new CGRect (940, hPanel - 494, 50, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, StringValue=ModLocal.GetLocalString("pounds"), Bordered=false };
			Label16.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label16);
			Label4 = new NSTextField (new CGRect (940, hPanel - 470, 50, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, StringValue=ModLocal.GetLocalString("inches"), Bordered=false };
			Label4.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label4);
			Label15 = new NSTextField (new CGRect (24, hPanel - 42, 140, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Case Notes") };
			Label15.BackgroundColor = NSColor.Clear;
			Panel.AddSubview (Label15);
			Label14 = new NSTextField (new CGRect (800, hPanel - 16, 64, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Setting") };
			Label14.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label14);
			Label13 = new NSTextField (new CGRect (170, hPanel - 496, 66, 22)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor=NSColor.Clear, StringValue=ModLocal.GetLocalString("Frequency") };
			Label13.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label13);
			// Frequency captions for sets 2 and 3 are kept only as locals, since nothing refers to
			// them after layout.
			NSTextField label13 = new NSTextField (new CGRect (410, hPanel - 496, 66, 22)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor=NSColor.Clear, StringValue=ModLocal.GetLocalString("Frequency") };
			label13.BackgroundColor = BackgroundColor;
			Panel.AddSubview (label13);
			NSTextField label14 = new NSTextField (new CGRect (650, hPanel - 496, 66, 22)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor=NSColor.Clear, StringValue=ModLocal.GetLocalString("Frequency") };
			label14.BackgroundColor = BackgroundColor;
			Panel.AddSubview (label14);
			Label12 = new NSTextField (new CGRect (780, hPanel - 420, 70, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Well Being") };
			Label12.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label12);
			Label3 = new NSTextField (new CGRect (780, hPanel - 470, 50, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Height") };
			Label3.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label3);
			Label2 = new NSTextField (new CGRect (170, hPanel - 436, 60, 22)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor=NSColor.Clear, StringValue=ModLocal.GetLocalString("Potency") };
			Label2.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label2);
			NSTextField label22 = new NSTextField (new CGRect (410, hPanel - 436, 60, 22)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor=NSColor.Clear, StringValue=ModLocal.GetLocalString("Potency") };
			label22.BackgroundColor = BackgroundColor;
			Panel.AddSubview (label22);
			NSTextField label23 = new NSTextField (new CGRect (650, hPanel - 436, 60, 22)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, BackgroundColor=NSColor.Clear, StringValue=ModLocal.GetLocalString("Potency") };
			label23.BackgroundColor = BackgroundColor;
			Panel.AddSubview (label23);
			Label1 = new NSTextField (new CGRect (32, hPanel - 16, 50, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Patient") };
			Label1.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label1);
			Label11 = new NSTextField (new CGRect (780, hPanel - 494, 50, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Weight") };
			Label11.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label11);
			Label10 = new NSTextField (new CGRect (780, hPanel - 542, 80, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Fee Charged") };
			Label10.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label10);
			Label9 = new NSTextField (new CGRect (320, hPanel - 16, 40, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Date") };
			Label9.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label9);
			Label8 = new NSTextField (new CGRect (780, hPanel - 396, 60, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Other Rx") };
			Label8.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label8);
			Label7 = new NSTextField (new CGRect (20, hPanel - 374, 40, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Rx") };
			Label7.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label7);
			Label6 = new NSTextField (new CGRect (780, hPanel - 518, 30, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("B/P") };
			Label6.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label6);
			Label5 = new NSTextField (new CGRect (600, hPanel - 16, 40, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Time") };
			Label5.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label5);
			// DateTimePicker2 shows hours and minutes only, and UcDateCtl1 shows the date only;
			// both start at now, and Display replaces them for an existing visit.
			DateTimePicker2 = new NSDatePicker (new CGRect (660, hPanel - 12,104,40)){ DatePickerMode = NSDatePickerMode.Single, DatePickerStyle = NSDatePickerStyle.TextFieldAndStepper, DatePickerElements = NSDatePickerElementFlags.HourMinute, DateValue=NSDate.Now };
			Panel.AddSubview (DateTimePicker2);
			// Rich-text notes editor. The horizontal ruler is shown and the vertical one hidden,
			// and its KeyDown handler supplies Command-key shortcuts.
			txtNotes = new NRichTextView ();
			txtNotes.HRuler.Visibility = ENVisibility.Visible;
			txtNotes.VRuler.Visibility = ENVisibility.Hidden;
			txtNotes.ReadOnly = false;
			// CIPLayout is used here and by Display; the load switches to Direct layout for a new
			// entry.
			txtNotes.Content.Layout = ENTextLayout.CIPLayout;
			txtNotes.Content.FontSize = 14;
			txtNotes.Content.ZoomFactor = 1;
			txtNotes.KeyDown += TxtNotes_KeyDown;

			// Trims the stock command bar: all menu drop-downs go, the first two toolbars are
			// removed, and the loop then keeps only the first that remains. With five toolbars,
			// two removals leave three, and the loop deletes index 1 twice, leaving only the
			// original third toolbar.
			NRichTextCommandBarBuilder commandBarBuilder = new NRichTextCommandBarBuilder ();
			commandBarBuilder.MenuDropDownBuilders.Clear ();
			commandBarBuilder.ToolBarBuilders.RemoveAt (0);
			commandBarBuilder.ToolBarBuilders.RemoveAt (0);

			while (commandBarBuilder.ToolBarBuilders.Count > 1)
				commandBarBuilder.ToolBarBuilders.RemoveAt (1);

			// CreateUI returns one widget combining the remaining toolbar and the editor;
			// NNovWidgetHost hosts it as a Cocoa view.
			NWidget page = commandBarBuilder.CreateUI (txtNotes);

			NNovWidgetHost host3 = new NNovWidgetHost (page);
            // The host spans from hPanel-330 up to hPanel-40, just below the Case Notes caption at
            // hPanel-42, and resizes with the window.
            host3.Frame = new CGRect(24, hPanel - 330, 1020, 290);
			host3.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			Panel.AddSubview (host3);
			// Cleared before any change handler is attached, so building the controls never counts
			// as an edit.
			RecordChanged = false;
			txtCaseFile = new NSTextField (new CGRect (120, hPanel - 566, 520, 26)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12) };
			Panel.AddSubview (txtCaseFile);
			Label17 = new NSTextField (new CGRect (20, hPanel - 566, 90, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Case file") };
			Label17.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label17);
			Label19 = new NSTextField (new CGRect (780, hPanel - 440, 70, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Confidence") };
			Label19.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label19);
			Label21 = new NSTextField (new CGRect (660, hPanel - 566, 100, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Rep Chart"), Hidden=true };
			Label21.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label21);
			Label22 = new NSTextField (new CGRect (680, hPanel - 374, 80, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Editable=false, Bordered=false, StringValue=ModLocal.GetLocalString("Image for Visit"), Hidden=true };
			Label22.BackgroundColor = BackgroundColor;
			Panel.AddSubview (Label22);
			UcDateCtl1 = new NSDatePicker (new CGRect (400, hPanel - 12, 176, 21)) { DatePickerMode = NSDatePickerMode.Single, DatePickerStyle = NSDatePickerStyle.TextFieldAndStepper, DatePickerElements = NSDatePickerElementFlags.YearMonthDateDay, DateValue = NSDate.Now };
			Panel.AddSubview (UcDateCtl1);

			// The bottom box holds seven 150-point buttons at x 0 to 900, in the order Previous,
			// New Visit, Save, Repertorise, Copy, Print, Next.
			NSBox box_bottom = new NSBox (new CGRect (4, 0, 1072, 80)) {
				Title = ""
			};
			btnPrevious = new NSButton (new CGRect (0, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("<- Previous Visit")};
			box_bottom.AddSubview (btnPrevious);
			btnSaveVisit = new NSButton (new CGRect (300, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("Save Visit")};
			box_bottom.AddSubview (btnSaveVisit);
			btnNextVisit = new NSButton (new CGRect (900, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("Next Visit ->") };
			box_bottom.AddSubview (btnNextVisit);
			btnPrintVisit = new NSButton (new CGRect (750, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("Print")};
			box_bottom.AddSubview (btnPrintVisit);
			btnRepertorise = new NSButton (new CGRect (450, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("Repertorise")};
			box_bottom.AddSubview (btnRepertorise);
			cmdNewConsult = new NSButton (new CGRect (150, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("New Visit")};
			box_bottom.AddSubview (cmdNewConsult);
			cmdCopy = new NSButton (new CGRect (600, 0, 150, 48)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), Title = ModLocal.GetLocalString ("Copy")};
			box_bottom.AddSubview (cmdCopy);
			Panel.AddSubview (box_bottom);
			Title = ModLocal.GetLocalString("Consultation");
			// The handlers are attached here, after every control exists; attaching earlier would
			// hit null fields.
			btnBrowse.Activated += new EventHandler (BtnBrowse_Click);
			btnNextVisit.Activated += new EventHandler (BtnNextVisit_Click);
			btnPrevious.Activated += new EventHandler (BtnPrevious_Click);
			btnRepertorise.Activated += new EventHandler (BtnRepertorise_Click);
			btnSaveVisit.Activated += new EventHandler (BtnSaveVisit_Click);
			cmdCopy.Activated += new EventHandler (BtnCopy_Activated);
			Image1.Activated += new EventHandler (Image1_Click);
			btnPrintVisit.Activated += new EventHandler(BtnPrintVisit_Click);
			cmdNewConsult.Activated += new EventHandler(CmdNewConsult_Click);
			// Potency and frequency combos are checked on each text change; each check may reload
			// all three combos of its kind and always marks the record changed.
			cmbPotency.Changed += CmbPotency1_Validating;
			cmbPot2.Changed += CmbPotency2_Validating;
			cmbPot3.Changed += CmbPotency3_Validating;
			cmbFrequency.Changed += CmbFrequency_Validating;
			cmbFre2.Changed += CmbFre2_Validating;
			cmbFre3.Changed += CmbFre3_Validating;
			cmbSetting.EditingEnded += CmbSetting_Validating;
			// Activating a remedy list row, changing a combo selection or editing a text field
			// only sets RecordChanged.
			cmbRxPrescribed.Activated += ControlChanged;
			cmbRx2.Activated += ControlChanged;
			cmbRx3.Activated += ControlChanged;
			cmbPotency.SelectionChanged += ControlChanged;
			cmbPot2.SelectionChanged += ControlChanged;
			cmbPot3.SelectionChanged += ControlChanged;
			cmbFrequency.SelectionChanged += ControlChanged;
			cmbFre2.SelectionChanged += ControlChanged;
			cmbFre3.SelectionChanged += ControlChanged;
			cmbSetting.SelectionChanged += ControlChanged;
			txtHeight.Changed += ControlChanged;
			txtWeight.Changed += ControlChanged;
			txtFeeCharged.Changed += ControlChanged;
			txtOtherRx.Changed += ControlChanged;
			txtBloodPressure.Changed += ControlChanged;
			txtCaseFile.Changed += ControlChanged;
			txtImageFileName.Changed += ControlChanged;
			// The load runs after all wiring, so any change it causes would fire handlers; it
			// clears RecordChanged itself where it matters.
			FrmConsultation_Load();
			ModMain.SetLocalText(this);
		}

		/// <summary>
		/// Moves the panel's origin up by the slider's integer value, from 0 to 100 points,
		/// shifting all controls together.
		/// </summary>
		void Scr_Activated(object sender, EventArgs e)
		{
			var scr = (NSSlider)sender;
			Panel.SetFrameOrigin(new CGPoint(0,scr.IntValue));
		}


		/// <summary>
		/// Disables a main-menu item while the window is open. Closing the window enables it
		/// again. It then fills the lookups and either blanks the form for a new visit or shows the
		/// controller's current visit.
		/// </summary>
		internal void FrmConsultation_Load()
		{
			ModMain.SetLocalText(this);
            // Disables the first item of the submenu under the third item of the first main-menu
            // entry; the closing handler enables it again.
            ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(0).Enabled = false;

            // WindowController must be a frmCVConsultationController; the cast throws otherwise.
            frmCVConsultationController fC = (frmCVConsultationController)WindowController;
			// Lists the tables in cases.db. The view is sorted by name because DataView.Find
			// searches the sort column and returns -1 when no row matches.
			DataView dv = ModGlobal.FillDataView("select * from sqlite_master where type='table';", db);
			if (dv.Count>0)
			{
				dv.Sort="name";
				if (dv.Find("Remedy")>-1)
				{
					db.Close();
					bHasRemedyTable=true;
				}
			}
			// Frequency and Potency are each loaded three times, giving each set's combo its own
			// data source. Remedies come from a different database file, through FillRxCombo.
			FillCombo(cmbFrequency, "Frequency", "Select * from Frequency",false);
			FillCombo(cmbPotency, "Potency", "Select * from Potency",false);
			FillRxCombo("Abbreviation", "Select * from Remedies ORDER BY upper(Abbreviation)",false);
			FillCombo(cmbFre2, "Frequency", "Select * from Frequency",false);
			FillCombo(cmbPot2, "Potency", "Select * from Potency",false);
			FillCombo(cmbFre3, "Frequency", "Select * from Frequency",false);
			FillCombo(cmbPot3, "Potency", "Select * from Potency",false);
			FillCombo(cmbSetting, "Settings", "Select * from Settings",false);
			FillCombo(cmbWellbeing, "outcome", "Select * from outcomes",false);
			FillCombo(cmbConfidence, "Confidence", "Select * from Confidence",false);
            // FirstID and LastID are needed only when an existing visit is shown, because Display
            // uses them to enable navigation.
            if (!fC.IsNewEntry)
            {
                GetFirstandLastRecord();
            }
			// Both pickers start at the current time; for an existing visit, Display then replaces
			// them with the stored date and time.
			UcDateCtl1.DateValue=(NSDate)DateTime.Now;
			DateTimePicker2.DateValue=(NSDate)DateTime.Now;

			// A new entry gets a blank form. SelectedRow is -1 when nothing is selected, so rows
			// are deselected only when one is selected. Previous and Next are disabled because an
			// unsaved visit has no place in the list yet.
			if (fC.IsNewEntry)
			{
				cmbFrequency.StringValue = "";
				cmbPotency.StringValue = "";
                if (cmbRxPrescribed.SelectedRow > -1)
                {
                    cmbRxPrescribed.DeselectRow(cmbRxPrescribed.SelectedRow);
                }
				cmbFre2.StringValue = "";
				cmbPot2.StringValue = "";
                if (cmbRx2.SelectedRow > -1)
                {
                    cmbRx2.DeselectRow(cmbRx2.SelectedRow);
                }
                cmbFre3.StringValue = "";
				cmbPot3.StringValue = "";
                if (cmbRx3.SelectedRow > -1)
                {
                    cmbRx3.DeselectRow(cmbRx3.SelectedRow);
                }
                cmbSetting.StringValue = "";
				cmbWellbeing.StringValue = "";
				txtRx1.StringValue="";
				txtRx2.StringValue="";
				txtRx3.StringValue="";
				// Only the layout changes here; the notes content itself is not cleared in this
				// branch.
				txtNotes.Content.Layout = ENTextLayout.Direct;
				txtOtherRx.StringValue = "";
				txtFeeCharged.StringValue = "";
				txtHeight.StringValue = "";
				txtWeight.StringValue = "";
				txtBloodPressure.StringValue = "";
				txtCaseFile.StringValue = "";
				cmbSetting.StringValue = "";
				Image1.Image=null;
				txtImageFileName.StringValue = "";
				PictureBox1.Image=null;
				cmbConfidence.StringValue = "";
				RecordChanged=false;
				btnPrevious.Enabled = false; 
				btnNextVisit.Enabled = false;
			}
			else
			{
				// FillRxCombo has already run, so the remedy lists have the data source that
				// Display casts and searches.
				Display(fC.CurrentID);
			}
			// A repertorisation file passed in through the controller replaces the case file
			// shown, and is then cleared so it applies to this load only.
			if (!string.IsNullOrEmpty(((frmCVConsultationController)WindowController).sRepFile))
			{
				txtCaseFile.StringValue = ((frmCVConsultationController)WindowController).sRepFile;
			}
			((frmCVConsultationController)WindowController).sRepFile="";
		}

		/// <summary>
		/// With Command held, W closes the window, C copies the notes selection, A selects all
		/// notes and V pastes into them. The key is matched by its enum name as text, and each
		/// check runs independently.
		/// </summary>
		void TxtNotes_KeyDown(NKeyEventArgs arg)
		{
			if (NKeyboard.CommandPressed)
			{
                if (arg.Key.ToString() == "W")
                {
                    Close();
                }
			}
			if (NKeyboard.CommandPressed)
			{
				if (arg.Key.ToString()=="C")
				{
					txtNotes.Document.Content.Selection.Copy();
				}
			}
			if (NKeyboard.CommandPressed)
			{
				if (arg.Key.ToString() == "A") 
				{
					txtNotes.Document.Content.Selection.SelectAll();
				}
			}
			if (NKeyboard.CommandPressed)
			{
				if (arg.Key.ToString()== "V")
				{
					txtNotes.Document.Content.Selection.Paste();
				}
			}
		}

		/// <summary>
		/// Acts on key release: key code 53 alone, or key code 13 with Control held, closes the
		/// window. All other keys are ignored, and the base method is not called.
		/// </summary>
		public override void KeyUp (NSEvent theEvent)
		{
            if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask) && theEvent.KeyCode==13))
            {
                Close();
            }
		}

		/// <summary>
		/// Fills all three remedy lists from Remedies in dravirio.db, with a "None" entry at row 0
		/// (ChapCode -1). The three views share one data source, so row indexes line up between
		/// them.
		/// </summary>
		internal void FillRxCombo(string field, string SQL, bool SelectFirst)
		{
			try
			{
				// Remedy names come from dravirio.db in the library path, not from cases.db.
				SqliteConnection dbisis = new SqliteConnection();
				dbisis.ConnectionString="Data Source=" + ModDeclare.sLibPath + "dravirio.db";
				SqliteConnection dbl = dbisis;
				dbl.Open();
				DataView dv = ModGlobal.FillDataView(SQL,dbl);
				CVRemedyDataSource dataSource = new CVRemedyDataSource();
				// Row 0 is the localized "None" with ChapCode -1. SaveVisit tests SelectedRow > 0,
				// so this row counts as no selection and the typed text is used instead.
				BookChap bc0 = new BookChap() {Name=ModLocal.GetLocalString("None"), ChapCode = -1 };
				dataSource.BookChaps.Add(bc0);
				if (dv.Count>0)
				{
					for (int i=0; i<dv.Count;i++)
					{
						// Each row's Abbreviation becomes the Name and its Remedy_Number the
						// ChapCode. A non-numeric number throws and is caught below, leaving the
						// lists with their previous source.
						BookChap bc = new BookChap() {Name=dv[i]["Abbreviation"].ToString(), ChapCode = Convert.ToInt32(dv[i]["Remedy_Number"])};
						dataSource.BookChaps.Add(bc);
					}
				}
				// One data source is shared by all three views, so a row index means the same
				// remedy in each list.
				cmbRxPrescribed.DataSource = dataSource;
				cmbRx2.DataSource = dataSource;
				cmbRx3.DataSource = dataSource;
				// Each view gets its own delegate instance, all built over the same shared data
				// source.
				cmbRxPrescribed.Delegate = new CVRemedyDelegate(dataSource);
				cmbRx2.Delegate = new CVRemedyDelegate(dataSource);
				cmbRx3.Delegate = new CVRemedyDelegate(dataSource);
			}
			catch (Exception ex)
			{
				// Any failure, including an unopenable database, is only shown as a message.
				ModMain.ShowMessage(ex.Message + " (in FillCombo function)");
			}
		}

		/// <summary>
		/// Takes the IDs of the first and last rows of the patient's visit list. When the list is
		/// empty, FirstID and LastID keep their previous values.
		/// </summary>
		internal void GetFirstandLastRecord()
		{
			try
			{
                frmCVConsultationController fC = (frmCVConsultationController)WindowController;
				DataView dv = ModGlobal.GetConsultationsAsc(fC.PatientID);
				if (dv.Count>0)
				{
					FirstID = Convert.ToInt16(dv[0]["ID"]);
					LastID = Convert.ToInt16(dv[dv.Count-1]["ID"]);
				}
			}
			catch (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " (in Get First and Last function)");
			}
		}

		/// <summary>
		/// Fills every control from the Consultation row whose unique id equals ID. Each nullable
		/// column has a branch that clears its control on DBNull. A missing row makes dv[0] throw,
		/// and the catch reports it, leaving the controls partly filled.
		/// </summary>
		internal void Display(int ID)
		{
			try
            {
                frmCVConsultationController fC = (frmCVConsultationController)WindowController;
				RecordChanged=false;
				if (!fC.IsNewEntry)
				{
					// On the first visit ID equals FirstID, so Previous is disabled; on the last,
					// Next is. In the new-entry state this step is skipped.
					btnPrevious.Enabled = (ID!=FirstID);
					btnNextVisit.Enabled = (ID!=LastID);
				}
				DataView dv = ModGlobal.FillDataView("Select * from Consultation where [unique id]=" + ID.ToString(), db);
				txtPID.StringValue = fC.PatientID.ToString();
				txtCID.StringValue = fC.CurrentID.ToString();
				// The notes column holds either a file path or plain text. An existing path is
				// loaded directly. Otherwise a file with the same name under Patients is tried,
				// and failing that the value is shown as text.
				if (!Convert.IsDBNull(dv[0]["case notes"]))
				{
					if (File.Exists(dv[0]["case notes"].ToString()))
					{
						txtNotes.LoadFromFile(dv[0]["case notes"].ToString(),false);
					}
					else if (File.Exists(ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + Path.GetFileName(dv[0]["case notes"].ToString())))
					{
                        // The file was found under Patients instead, so it is loaded and the row
                        // is rewritten to point there, and later loads take the direct path.
                        string sNotesPath = ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + Path.GetFileName(dv[0]["case notes"].ToString());
                        txtNotes.LoadFromFile(sNotesPath, false);
                        System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                        sb1.Append("UPDATE Consultation SET ");
						// A path containing an apostrophe is written in double quotes with doubled
						// double quotes, and any other path in single quotes. For example, a path
						// with "it's" becomes a double-quoted literal and "notes" a single-quoted
						// one.
						if (sNotesPath.IndexOf("'") > -1)
						{
							sb1.Append("[case notes]=\"" + EscDouble(sNotesPath) + "\" ");
						}
						else
						{
							sb1.Append("[case notes]='" + sNotesPath + "' ");
						}
						sb1.Append(" where [unique id]=" + fC.CurrentID.ToString());
						ModGlobal.ExecuteNonQuery(sb1.ToString(), db);
					}
					else
					{
						// A value that names no file is shown as a single paragraph, replacing all
						// current sections.
						NSection o = new NSection ();
						NParagraph par = new NParagraph(dv[0]["case notes"].ToString());
						o.Blocks.Add (par);
						txtNotes.Document.Content.Sections.Clear();
						txtNotes.Document.Content.Sections.Add (o);
					}
				}
				else
				{
					txtNotes.LoadFromFile();
				}
				txtNotes.Content.Layout = ENTextLayout.CIPLayout;
				// Clearing Modified after loading means that merely displaying a visit never
				// triggers the save prompt, which tests this flag.
				txtNotes.Document.Modified=false;
				RecordChanged = false;
				if (!Convert.IsDBNull(dv[0]["other rx"]))
				{
					txtOtherRx.StringValue = dv[0]["other rx"].ToString();
				}
				else
				{
					txtOtherRx.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["Fee"]))
				{
					// A stored fee like "12.50 gbp" has its last space at index 5, which gives
					// "12.50" for the fee box and "gbp" for the currency.
					int i = dv[0]["Fee"].ToString().LastIndexOf(" ");
					if (i<0)
					{
						
						txtFeeCharged.StringValue = dv[0]["Fee"].ToString();
						cmbCurrency.StringValue = dv[0]["Fee"].ToString();
					}
					else
					{
						txtFeeCharged.StringValue = dv[0]["Fee"].ToString().Substring(0,i);
						cmbCurrency.StringValue = dv[0]["Fee"].ToString().Substring(dv[0]["Fee"].ToString().LastIndexOf(" ")).Trim();
					}
				}
				else
				{
					txtFeeCharged.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["Height"]))
				{
					txtHeight.StringValue = dv[0]["Height"].ToString();
				}
				else
				{
					txtHeight.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["Weight"]))
				{
					txtWeight.StringValue = dv[0]["Weight"].ToString();
				}
				else
				{
					txtWeight.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["blood pressure"]))
				{
					txtBloodPressure.StringValue = dv[0]["blood pressure"].ToString();
				}
				else
				{
					txtBloodPressure.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["setting"]))
				{
					// Stored settings pass through GetLocalString for display; SaveVisit maps them
					// back with GetUKString, so the stored form stays language-independent.
					cmbSetting.StringValue = ModLocal.GetLocalString(dv[0]["setting"].ToString());
				}
				else
				{
					cmbSetting.StringValue = "";
				}
				txtRx1.StringValue="";
				txtRx2.StringValue="";
				txtRx3.StringValue="";
                if (cmbRxPrescribed.SelectedRow > -1)
                {
                    cmbRxPrescribed.DeselectRow(cmbRxPrescribed.SelectedRow);
                }
				// The stored remedy name is matched exactly against the list. When no row matches,
				// the name still goes into txtRx1, so a remedy that was typed freely is kept.
				if (!string.IsNullOrEmpty(dv[0]["Rx Prescribed"].ToString()))
				{
					CVRemedyDataSource ds = (CVRemedyDataSource)cmbRxPrescribed.DataSource;
					foreach (BookChap bc in ds.BookChaps)
					{
						if (bc.Name==dv[0]["Rx Prescribed"].ToString())
						{
							cmbRxPrescribed.SelectRow(cmbRxPrescribed.RowForItem(bc),true);
							// Scrolling to the last row and then back to the match moves the
							// matched row to the top of the visible area instead of the bottom.
							cmbRxPrescribed.ScrollRowToVisible(cmbRxPrescribed.RowForItem(ds.BookChaps[ds.BookChaps.Count - 1]));
							cmbRxPrescribed.ScrollRowToVisible(cmbRxPrescribed.RowForItem(bc));
							txtRx1.StringValue = bc.Name;
							break;
						}
					}
					if (cmbRxPrescribed.SelectedRow==-1)
					{
						txtRx1.StringValue = dv[0]["Rx Prescribed"].ToString();
					}
				}
				if (!Convert.IsDBNull(dv[0]["Potency"]))
				{
					cmbPotency.StringValue = ModLocal.GetLocalString(dv[0]["Potency"].ToString());
				}
				else
				{
					cmbPotency.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["Frequency"]))
				{
					cmbFrequency.StringValue = ModLocal.GetLocalString(dv[0]["Frequency"].ToString());
				}
				else
				{
					cmbFrequency.StringValue = "";
				}
				if (!Convert.IsDBNull(dv[0]["Wellbeing"]))
				{
					cmbWellbeing.StringValue = ModLocal.GetLocalString(dv[0]["Wellbeing"].ToString());
				}
				else
				{
					cmbWellbeing.StringValue = "";
				}
                if (cmbRx2.SelectedRow > -1)
                {
                    cmbRx2.DeselectRow(cmbRx2.SelectedRow);
                }
                if (!string.IsNullOrEmpty(dv[0]["Rx prescribed 2"].ToString()))
				{
					CVRemedyDataSource ds = (CVRemedyDataSource)cmbRx2.DataSource;
					foreach (BookChap bc in ds.BookChaps)
					{
						if (bc.Name==dv[0]["Rx Prescribed 2"].ToString())
						{
							cmbRx2.SelectRow(cmbRx2.RowForItem(bc),true);
							cmbRx2.ScrollRowToVisible(cmbRx2.RowForItem(ds.BookChaps[ds.BookChaps.Count - 1]));
							cmbRx2.ScrollRowToVisible(cmbRx2.RowForItem(bc));
							txtRx2.StringValue = bc.Name;
							break;
						}
					}
					if (cmbRx2.SelectedRow==-1)
					{
						txtRx2.StringValue = dv[0]["Rx Prescribed 2"].ToString();
					}
				}
				// As with the first remedy's fields, a DBNull in the second and third potency and
				// frequency clears the combo.
				if (!Convert.IsDBNull(dv[0]["Potency 2"]))
				{
					if (dv[0]["Potency 2"].ToString().Length>0)
					{
						cmbPot2.StringValue = ModLocal.GetLocalString(dv[0]["Potency 2"].ToString());
					}
					else
					{
						cmbPot2.StringValue="";
					}
				}
				else
				{
					cmbPot2.StringValue="";
				}
				if (!Convert.IsDBNull(dv[0]["Frequency 2"]))
				{
					if (dv[0]["Frequency 2"].ToString().Length>0)
					{
						cmbFre2.StringValue = ModLocal.GetLocalString(dv[0]["Frequency 2"].ToString());
					}
					else
					{
						cmbFre2.StringValue="";
					}
				}
				else
				{
					cmbFre2.StringValue="";
				}
                if (cmbRx3.SelectedRow > -1)
                {
                    cmbRx3.DeselectRow(cmbRx3.SelectedRow);
                }
                if (!string.IsNullOrEmpty(dv[0]["Rx Prescribed 3"].ToString()))
				{
					CVRemedyDataSource ds = (CVRemedyDataSource)cmbRx3.DataSource;
					foreach (BookChap bc in ds.BookChaps)
					{
						if (bc.Name==dv[0]["Rx Prescribed 3"].ToString())
						{
							cmbRx3.SelectRow(cmbRx3.RowForItem(bc),true);
							cmbRx3.ScrollRowToVisible(cmbRx3.RowForItem(ds.BookChaps[ds.BookChaps.Count - 1]));
							cmbRx3.ScrollRowToVisible(cmbRx3.RowForItem(bc));
							txtRx3.StringValue = bc.Name;
							break;
						}
					}
					if (cmbRx3.SelectedRow==-1)
					{
						txtRx3.StringValue = dv[0]["Rx Prescribed 3"].ToString();
					}
				}
				if (!Convert.IsDBNull(dv[0]["Potency 3"]))
				{
					if (dv[0]["Potency 3"].ToString().Length>0)
					{
						cmbPot3.StringValue = ModLocal.GetLocalString(dv[0]["Potency 3"].ToString());
					}
					else
					{
						cmbPot3.StringValue="";
					}
				}
				else
				{
					cmbPot3.StringValue="";
				}
				if (!Convert.IsDBNull(dv[0]["Frequency 3"]))
				{
					if (dv[0]["Frequency 3"].ToString().Length>0)
					{
						cmbFre3.StringValue = ModLocal.GetLocalString(dv[0]["Frequency 3"].ToString());
					}
					else
					{
						cmbFre3.StringValue="";
					}
				}
				else
				{
					cmbFre3.StringValue="";
				}
				if (!Convert.IsDBNull(dv[0]["Confidence"]))
				{
					cmbConfidence.StringValue = ModLocal.GetLocalString(dv[0]["Confidence"].ToString());
				}
				else
				{
					cmbConfidence.StringValue = "";
				}
                // The rep chart image is shown only when its file still exists; otherwise the view
                // is blank.
                if (!Convert.IsDBNull(dv[0]["RepCImage"]))
                {
                    if (File.Exists(dv[0]["RepCImage"].ToString()))
                    {
                        string s = dv[0]["RepCImage"].ToString();
                        DisplayImage(PictureBox1, s);
                        PictureBox1.sFilename = s;
                    }
                    else
                    {
                        PictureBox1.Image = null;
                    }
                }
                else
                {
                    PictureBox1.Image = null;
                }
				// Like the notes path, a missing case file is looked for by file name under Cases,
				// and when found the row is updated to the new location.
				if (!Convert.IsDBNull(dv[0]["Repertorisation File Name"]))
				{
					if (File.Exists(dv[0]["Repertorisation File Name"].ToString()))
					{
						txtCaseFile.StringValue = dv[0]["Repertorisation File Name"].ToString();
					}
					else
					{
        				if (File.Exists(ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar + Path.GetFileName(dv[0]["Repertorisation File Name"].ToString()))) 
                		{
                			string s = ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar + Path.GetFileName(dv[0]["Repertorisation File Name"].ToString());
							txtCaseFile.StringValue = s;
							System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
							sb1.Append("UPDATE Consultation SET ");
							if (s.IndexOf("'") > -1)
							{
								sb1.Append("[Repertorisation File Name]=\"" + EscDouble(s) + "\" ");
							}
							else
							{
								sb1.Append("[Repertorisation File Name]='" + s + "' ");
							}
							sb1.Append(" where [unique id]=" + fC.CurrentID.ToString());
							ModGlobal.ExecuteNonQuery(sb1.ToString(), db);
						}
						else
						{
							txtCaseFile.StringValue = "";
						}
					}
				}
				else
				{
					txtCaseFile.StringValue = "";
				}
				// The visit image path is kept and shown only if the file exists; otherwise both
				// the image and its path are cleared.
				if (!Convert.IsDBNull(dv[0]["Image"]))
				{
					if (File.Exists(dv[0]["Image"].ToString()))
					{
						txtImageFileName.StringValue = dv[0]["Image"].ToString();
						DisplayImage(Image1, dv[0]["Image"].ToString());
						Image1.sFilename = dv[0]["Image"].ToString();
						}
						else
						{
							Image1.Image = null;
							txtImageFileName.StringValue="";
						}
				}
				else
				{
					Image1.Image = null;
					txtImageFileName.StringValue="";
				}
				// A stored date such as "yyyy-MM-dd" splits into three parts and is used in full.
				// Any other shape uses only its first part as the year, with 1 January as the day.
				string[] s1 = dv[0]["date"].ToString().Split('-');
				DateTime dt;
				if (s1.GetLength(0) == 3)
				{
					dt = new DateTime(Convert.ToInt32(s1[0]), Convert.ToInt32(s1[1]), Convert.ToInt32(s1[2]), 0,0,0, DateTimeKind.Local);
				}
				else
				{
					dt = new DateTime(Convert.ToInt32(s1[0]), 1, 1, 0,0,0, DateTimeKind.Local);
				}
				UcDateCtl1.DateValue=(NSDate)dt;
				s1 = dv[0]["Time"].ToString().Split(':');
				if (s1.GetLength(0) == 3)
				{
					// Only the time of day matters here. 1 Jan 2000 is used as the date part, which
					// keeps the zone conversion in range, and a value without seconds gets minute 1
					// and second 1.
					dt = new DateTime(2000, 1, 1,Convert.ToInt32(s1[0]), Convert.ToInt32(s1[1]), Convert.ToInt32(s1[2]), DateTimeKind.Local);
				}
				else
				{
					dt = new DateTime(2000, 1, 1,Convert.ToInt32(s1[0]), 1, 1, DateTimeKind.Local);
				}
				DateTimePicker2.DateValue = (NSDate)dt;
			}
			catch (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " (in Display function)");
			}
		}

		/// <summary>
		/// Loads the query into a DataView, binds it to the combo through a MessageTypeDataSource
		/// over the named field, and sets the visible item count to the row count. A failure shows
		/// a message and leaves the combo's old source in place.
		/// </summary>
		internal void FillCombo(NSComboBox combo, string field1, string SQL, bool SelectFirst)
		{
			try
			{
				DataView dv = ModGlobal.FillDataView(SQL,db);
				combo.UsesDataSource = true;
				MessageTypeDataSource dataSource = new MessageTypeDataSource(dv, field1);
				combo.DataSource = dataSource;
				combo.VisibleItems = dv.Count;
			}
			catch (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " (in FillCombo function)");
			}
		}

		/// <summary>
		/// Runs the image selector modally. Only when it reports an added image are the path, the
		/// picture and RecordChanged updated. The selector is disposed either way.
		/// </summary>
		void BtnBrowse_Click (object eventSender, EventArgs eventArgs)
		{
            frmCVImageSelectorController fS = new frmCVImageSelectorController();
			NSApplication.SharedApplication.RunModalForWindow(fS.Window);
			if (fS.IsAdded)
			{
				txtImageFileName.StringValue = fS.ImageFileName;
				DisplayImage(Image1, txtImageFileName.StringValue);
				Image1.sFilename = txtImageFileName.StringValue;
				RecordChanged = true;
			}
			fS.Dispose();
		}

		/// <summary>
		/// Sizes the view to the image's aspect ratio. A temporary view is sized to the image to
		/// read its natural size, and the target view's frame gives the bounds. The target's image
		/// is cleared first, so an exception before the final assignment leaves it blank.
		/// </summary>
		public void DisplayImage(NSImageView img, string filename)
		{
			var imgTemp = new NSImageView ();
			try
			{
				img.Image = null;

				imgTemp.Image = new NSImage(filename);
				imgTemp.SizeToFit ();
				nfloat livHeight = imgTemp.Frame.Height;
				nfloat livWidth = imgTemp.Frame.Width;
				nfloat llHeight = 0;
				nfloat llWidth = 0;
				nfloat Loffset = 0;
				// Forces the height to at least 1 when the image reports no height, so the ratio
				// below has a nonzero divisor in that case.
				if (livHeight < 1)
				{
					livHeight=1;
					if (livWidth < 1)
					{
						livWidth = 1;
					}
				}
				// Ldiv is height over width; for a 200-high, 100-wide image it is 2.
				nfloat Ldiv = livHeight / livWidth;
				// Portrait: the height fills the frame height and the width shrinks by the ratio.
				// In a 120 by 92 frame, that 200×100 image gets height 92 and width 46.
				if (livHeight > livWidth)
				{

					Loffset = 0.0f;
					llHeight = img.Frame.Height;
					llWidth = img.Frame.Height / Ldiv;
					Loffset = (img.Frame.Width - llWidth) / 2;
				}
				else
				{

					// Landscape: the width fills the frame width and the height is width times the
					// ratio. A 100-high, 200-wide image gives ratio 0.5, so a 120-wide frame gets
					// height 60.
					if (livHeight < livWidth)
					{
						Loffset = 0.0f;
						llWidth = img.Frame.Width;
						llHeight = (img.Frame.Width * Ldiv);
						Loffset = (img.Frame.Height - llHeight) / 2;
					}
					else
					{
						// Square images come out at the frame height on both sides, whatever their
						// own size.
						if (livHeight > img.Frame.Height)
						{
							Loffset = 0.0f;
							Loffset = 0.0f;
							llHeight = img.Frame.Height;
							llWidth = img.Frame.Height;
						}
						else
						{
							if (livHeight < img.Frame.Height)
							{
								Loffset = 0.0f;
								Loffset = 0.0f;
								llHeight = img.Frame.Height;
								llWidth = img.Frame.Height;
							}
							else
							{

								Loffset = 0.0f;
								Loffset = 0.0f;
								llHeight = img.Frame.Height;
								llWidth = img.Frame.Width;
							}
						}
					}
				}
				imgTemp.Image = null;
				imgTemp.Dispose();
				img.Image = new NSImage(filename);
				// The computed size is rounded to whole points and applied to the view's frame;
				// its origin stays where it was.
				img.SetFrameSize(new CGSize((float)Convert.ToInt32(llWidth), (float)Convert.ToInt32(llHeight)));
			}
			catch  (Exception ex)
			{
				// Any failure is swallowed, so a bad image file just leaves the view empty.
				var str = ex.Message;
			}
		}

		/// <summary>
		/// Copies either the selected notes text or a full plain-text summary of the visit to the
		/// general pasteboard, and then confirms with a message. Errors are swallowed, so nothing
		/// is copied and no message is shown.
		/// </summary>
		internal void BtnCopy_Activated(object sender, EventArgs e)
		{
			try
			{
				string s="";
				int i;
				NSTextView txt = new NSTextView();

				// With fewer than 5 characters selected, the whole visit is summarized; a longer
				// selection is copied as it is.
				if (txtNotes.Document.Content.Selection.SelectedRange.GetLength()<5)
				{
					txt.TextStorage.Append(new NSAttributedString(ModLocal.GetLocalString ("Name").ToUpper() + " " + textName.StringValue + "\r\n"));
					txt.TextStorage.Append(new NSAttributedString(ModLocal.GetLocalString ("Consultation").ToUpper() + "\r\n"));
					// The date and time are written as "dd.MMM.yyyy HH:mm", both converted to
					// local time first.
					s = ((DateTime)UcDateCtl1.DateValue).ToLocalTime().ToString ("dd.MMM.yyyy");
					s = s + " " + ((DateTime)DateTimePicker2.DateValue).ToLocalTime().ToString ("HH:mm");
					txt.TextStorage.Append(new NSAttributedString(ModLocal.GetLocalString ("Date") + "\t" + s + "\r\n"));
					txt.TextStorage.Append(new NSAttributedString(ModLocal.GetLocalString ("Remedies") + "\r\n"));
                  
                    // Each selected remedy gives one line, "name: potency: frequency", with
                    // potency and frequency passed through GetLocalString.
                    if (cmbRxPrescribed.SelectedRow!=-1)
					{
						BookChap bc0 = (BookChap)cmbRxPrescribed.ItemAtRow(cmbRxPrescribed.SelectedRow);
						s = bc0.Name + ": " + ModLocal.GetLocalString(cmbPotency.StringValue) + ": " + ModLocal.GetLocalString(cmbFrequency.StringValue);
						if(s.Length>2)
						{
							txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
						}
					}
					if (cmbRx2.SelectedRow!=-1)
					{
						BookChap bc0 = (BookChap)cmbRxPrescribed.ItemAtRow(cmbRx2.SelectedRow);
						s = bc0.Name + ": " + ModLocal.GetLocalString(cmbPot2.StringValue) + ": " + ModLocal.GetLocalString(cmbFre2.StringValue);
						if(s.Length>2)
						{
							txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
						}
					}
					if (cmbRx3.SelectedRow!=-1)
					{
						BookChap bc0 = (BookChap)cmbRx3.ItemAtRow(cmbRx3.SelectedRow);
						s = bc0.Name + ": " + ModLocal.GetLocalString(cmbPot3.StringValue) + ": " + ModLocal.GetLocalString(cmbFre3.StringValue);
						if(s.Length>2)
						{
							txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
						}
					}
					txt.TextStorage.Append(new NSAttributedString(ModLocal.GetLocalString ("Case Notes") + "\r\n"));
					try
					{
                        NSection sec;
                        // Walks every block of every notes section and appends each paragraph's
                        // text on its own line.
                        for (i = 0; i <= txtNotes.Document.Content.Sections.Count - 1; i++)
                        {
                            sec = txtNotes.Document.Content.Sections[i];
                            for (int j = 0; j < sec.Blocks.Count; j++)
                            {
                                switch (sec.Blocks[j].GetType().ToString())
                                {
                                    case "Image":
                                        continue;
                                    case "Nevron.Nov.Text.NParagraph":
                                        txt.TextStorage.Append(new NSAttributedString(((NParagraph)sec.Blocks[j]).Text + "\r\n"));
                                        continue;
                                    default:
                                        txt.TextStorage.Append(new NSAttributedString(((NParagraph)(sec.Blocks[j])).Text + "\r\n"));
                                        break;
                                }
                            }
                        }
					}
					catch
					{
					}
					// The remaining fields follow in a fixed order, each as "label: value", with
					// the values passed through GetLocalString.
					s = ModLocal.GetLocalString ("Other") + ": " + ModLocal.GetLocalString(txtOtherRx.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("B/P") + ": " + ModLocal.GetLocalString(txtBloodPressure.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("Setting" ) + ": " + ModLocal.GetLocalString(cmbSetting.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("Wellbeing") + ": " + ModLocal.GetLocalString(cmbWellbeing.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("Confidence") + ": " + ModLocal.GetLocalString(cmbConfidence.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("Height") + ": " + ModLocal.GetLocalString(txtHeight.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("Weight") + ": " + ModLocal.GetLocalString(txtWeight.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
					s = ModLocal.GetLocalString ("Fee charged") + ": " + ModLocal.GetLocalString(txtFeeCharged.StringValue);
					txt.TextStorage.Append(new NSAttributedString(s + "\r\n"));
				}
				else
				{
					txt.TextStorage.Append(new NSAttributedString(txtNotes.Document.Content.Selection.GetSelectedText()));
				}
				// The pasteboard is cleared first and then holds only the plain string; formatting
				// in the text view is not kept.
				NSPasteboard copyBoard = NSPasteboard.GeneralPasteboard;
				copyBoard.ClearContents();
				copyBoard.WriteObjects(new NSString[] {(NSString)txt.TextStorage.Value });
				ModMain.ShowMessage(ModLocal.GetLocalString("Consultation copied"));
			}
			catch  (Exception ex)
			{
				var s = ex.Message;
			}
		}

		/// <summary>
		/// Moves to the patient's next visit. When there are unsaved changes, the user is asked
		/// first: the first button saves and stops if the save fails, and the second cancels the
		/// move. Any other answer continues without saving.
		/// </summary>
		void BtnNextVisit_Click (object eventSender, EventArgs eventArgs)
		{
			try
			{
				nint result = 0;
                frmCVConsultationController fC = (frmCVConsultationController)WindowController;
				if (RecordChanged || txtNotes.Document.Modified)
				{
					result = fC.fM.AskMessageYN(ModLocal.GetLocalString("Current Record Changed. Do you want to save it?"),string.Empty);
					if ((int)result==(int)NSAlertButtonReturn.First)
					{
						SaveVisit();
						if (bSaveFailed)
						{
							return;
						}
					}
					else if ((int)result == (int)NSAlertButtonReturn.Second)
					{
						return;
					}
				}
				// The list is read again and CurrentID is found in it, so visits added since the
				// load are included.
				DataView dv = ModGlobal.GetConsultationsAsc(fC.PatientID);
                int i = 0;
                for (i = 0; i < dv.Count; i++)
                {
                    if (Convert.ToInt32(dv[i]["ID"]) == fC.CurrentID)
                    {
                        break;
                    }
                }
				// When CurrentID is not in the list, the loop ends with i equal to the count, and
				// this check reports that there is no next visit.
				if (i<dv.Count-1)
					{
					
						fC.IsNewEntry = false;
						fC.CurrentID = Convert.ToInt32(dv[i+1]["ID"]);
						// CurrentID is updated before Display, because Display writes fC.CurrentID
						// into txtCID and uses it for any path fix-ups.
						Display(Convert.ToInt32(dv[i+1]["ID"]));
						btnPrevious.Enabled = true;
						RecordChanged=false;
					}
					else
					{
						RecordChanged=false;
						ModMain.ShowMessage(ModLocal.GetLocalString("No Next Visit found."));
					}
			}
			catch  (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " (in Next Visit Click function)");
			}
		}

		/// <summary>
		/// The mirror of the Next handler. When CurrentID is not in the list, i equals the count,
		/// which is above 0, so this moves to the last row of the list.
		/// </summary>
		void BtnPrevious_Click (object eventSender, EventArgs eventArgs)
		{
			try
			{
				nint result = 0;
                frmCVConsultationController fC = (frmCVConsultationController)WindowController;
				if (RecordChanged || txtNotes.Document.Modified)
				{
					result = fC.fM.AskMessageYN(ModLocal.GetLocalString("Current Record Changed. Do you want to save it?"),string.Empty);
					if ((int)result==(int)NSAlertButtonReturn.First)
					{
						SaveVisit();
						if (bSaveFailed)
						{
							return;
						}
					}
					else if ((int)result == (int)NSAlertButtonReturn.Second)
					{
						return;
					}
				}
				DataView dv = ModGlobal.GetConsultationsAsc(fC.PatientID);
                int i = 0;
                for (i = 0; i < dv.Count; i++)
                {
                    if (Convert.ToInt32(dv[i]["ID"]) == fC.CurrentID)
                    {
                        break;
                    }
                }
				if (i>0)
					{
					
						fC.IsNewEntry = false;
						fC.CurrentID = Convert.ToInt32(dv[i-1]["ID"]);
						Display(Convert.ToInt32(dv[i-1]["ID"]));
						btnNextVisit.Enabled = true;
						RecordChanged=false;
					}
					else
					{
						RecordChanged=false;
						ModMain.ShowMessage(ModLocal.GetLocalString("No Previous Visit found."));
					}
			}
			catch  (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " (in Previous Visit Click function)");
			}
		}


		/// <summary>
		/// Saves the visit and records the patient, visit and case file in [Current Patient]. It
		/// then passes the file path to the main window and closes this window along with the
		/// window held in fC.fM. Nothing after the save runs if the save fails.
		/// </summary>
		void BtnRepertorise_Click (object eventSender, EventArgs eventArgs)
		{
            try
            {
                string sDBFile = "";
                frmCVConsultationController fC = (frmCVConsultationController)WindowController;
                SaveVisit();
                if (bSaveFailed)
                {
                    return;
                }
                fC.IsNewEntry = false;
                RecordChanged = false;
                // The file name is read from the database, not from the form, so the value
                // SaveVisit has just written is used.
                DataView dv = ModGlobal.FillDataView("select [Repertorisation File Name] from Consultation where [Unique Id]=" + fC.CurrentID.ToString(), db);
                if (!Convert.IsDBNull(dv[0]["Repertorisation File Name"]))
                {
                    sDBFile = dv[0]["Repertorisation File Name"].ToString();
                }
                // The table is emptied first, so it holds only the visit being repertorised.
                ModGlobal.ExecuteNonQuery("Delete from [Current patient]", db);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                DateTime dt = ((DateTime)UcDateCtl1.DateValue).ToLocalTime();
                if (sDBFile != null)
                {

                    if (sDBFile.Length == 0)
                    {
                        // With no stored file, a default name is built in Cases: patient 7, visit
                        // 41 and a name with spaces give "7.41.First.Last.dd.MM.yyyy.cdt", since
                        // spaces become dots.
                        sDBFile = ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar + fC.PatientID + "." + fC.CurrentID + "." + textName.StringValue.Replace(" ", ".") + "." + dt.ToString("dd.MM.yyyy") + ".cdt";
                    }

                }
                else
                {
                    sDBFile = ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar + fC.PatientID + "." + fC.CurrentID + "." + textName.StringValue.Replace(" ", ".") + "." + dt.ToString("dd.MM.yyyy") + ".cdt";
                }
                try
                {
                    // The file path is written in double quotes with any double quotes doubled by
                    // EscDouble.
                    sb.Append("INSERT INTO [Current Patient] ([Patient Unique ID], [Visit Unique ID], [Rep File Name]");
                    sb.Append(") VALUES (");
                    sb.Append(fC.PatientID + ", " + fC.CurrentID + ", \"" + EscDouble(sDBFile) + "\")");
                }
                catch
                {
                    ModMain.ShowMessage(ModLocal.GetLocalString("The case name and location may be too long to save.  Try a shorter name or another, shorter location."));
                }
                ModGlobal.ExecuteNonQuery(sb.ToString(), db);
                PictureBox1.Image = null;
                try
                {
                    string sNewrem = null;
					sNewrem = sDBFile;
                    // The path is handed to the main window before both windows close.
                    ModDeclare.mainWindowController.Window.Setparams(sNewrem);
                    fC.fM.bClose = true;
                    fC.fM.bShowingRepChart = true;
                    fC.fM.Close();
                    Close();
                }
                catch (Exception ex)
                {
                    var s = ex.Message;
                }
                fC.fM.bClose = true;
                db.Close();
                // Asks the main window's cv view to redraw its whole frame after this window is
                // gone.
                ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
            }
			catch  (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " (in Repertorise click function)");
			}
		}

		/// <summary>
		/// Closes only after a successful save; on failure the form stays open with its edits and
		/// the error message.
		/// </summary>
		void BtnSaveVisit_Click (object eventSender, EventArgs eventArgs)
		{
			SaveVisit();
			if (bSaveFailed)
			{
				return;
			}
			frmCVConsultationController fC = (frmCVConsultationController)WindowController;
			fC.IsNewEntry = false;
			RecordChanged = false;
            Close();
		}

		void Date_Renamed_Change(object sender, EventArgs e)
		{
			RecordChanged=true;
		}

		/// <summary>
		/// Prefix search as the user types. The first entry whose lower-cased name starts with the
		/// lower-cased text is selected. Empty text has length 0 and matches row 0, "None". Text
		/// matching nothing leaves no selection and scrolls to the top.
		/// </summary>
		void TxtRx1_Change (object sender, EventArgs e)
		{
			bTyping=true;
			CVRemedyDataSource ds = (CVRemedyDataSource)cmbRxPrescribed.DataSource;
            cmbRxPrescribed.DeselectRow(cmbRxPrescribed.SelectedRow);
            int iLen = txtRx1.StringValue.Length;
			foreach (BookChap bc in ds.BookChaps)
			{
                // The length check comes first so that Substring never runs past a shorter name.
                if (bc.Name.Length >= iLen && bc.Name.ToLower().Substring(0, iLen) == txtRx1.StringValue.ToLower())
				{
                    cmbRxPrescribed.SelectRow(cmbRxPrescribed.RowForItem(bc),true);
					break;
				}
			}
			if (cmbRxPrescribed.SelectedRow==-1)
			{
				cmbRxPrescribed.ScrollRowToVisible(0);
			}
			else
			{
				// Scrolling to the end and then back to the match places the matched row at the
				// top of the visible area.
				cmbRxPrescribed.ScrollRowToVisible(ds.BookChaps.Count - 1);
				cmbRxPrescribed.ScrollRowToVisible(cmbRxPrescribed.SelectedRow);
			}
			RecordChanged=true;
			bTyping=false;
		}

		void TxtRx2_Change (object sender, EventArgs e)
		{
			bTyping=true;
			CVRemedyDataSource ds = (CVRemedyDataSource)cmbRx2.DataSource;
			cmbRx2.DeselectRow(cmbRx2.SelectedRow);
			int iLen = txtRx2.StringValue.Length;
			foreach (BookChap bc in ds.BookChaps)
			{
				if (bc.Name.Length>=iLen && bc.Name.ToLower().Substring(0,iLen)==txtRx2.StringValue.ToLower())
				{
                    cmbRx2.SelectRow(cmbRx2.RowForItem(bc),true);
					break;
				}
			}
			if (cmbRx2.SelectedRow==-1)
			{
				cmbRx2.ScrollRowToVisible(0);
			}
			else
			{
				cmbRx2.ScrollRowToVisible(ds.BookChaps.Count - 1);
				cmbRx2.ScrollRowToVisible(cmbRx2.SelectedRow);
			}
			bTyping=false;
			RecordChanged=true;
		}

		void TxtRx3_Change (object sender, EventArgs e)
		{
			bTyping=true;
			CVRemedyDataSource ds = (CVRemedyDataSource)cmbRx3.DataSource;
			cmbRx3.DeselectRow(cmbRx3.SelectedRow);
			int iLen = txtRx3.StringValue.Length;
			foreach (BookChap bc in ds.BookChaps)
			{
				if (bc.Name.Length>=iLen && bc.Name.ToLower().Substring(0,iLen)==txtRx3.StringValue.ToLower())
				{
					cmbRx3.SelectRow(cmbRx3.RowForItem(bc),true);
					break;
				}
			}
			if (cmbRx3.SelectedRow==-1)
			{
				cmbRx3.ScrollRowToVisible(0);
			}
			else
			{
				cmbRx3.ScrollRowToVisible(ds.BookChaps.Count - 1);
				cmbRx3.ScrollRowToVisible(cmbRx3.SelectedRow);
			}
			RecordChanged=true;
			bTyping=false;
		}

		void Image1_Click (object sender, EventArgs e)
		{
		}

		void Time_Change(object sender, EventArgs e)
		{
			RecordChanged = true;
		}

		/// <summary>
		/// Shared by most controls: any edit marks the record so that navigation asks to save it.
		/// </summary>
		void ControlChanged(object sender, EventArgs e)
		{
			RecordChanged = true;
		}

		/// <summary>
		/// As in the navigation prompts, the first button ("Yes") saves.
		/// </summary>
		void FrmConsultation_Closing (object sender, System.ComponentModel.CancelEventArgs e)
		{
			frmCVConsultationController fC = (frmCVConsultationController)WindowController;
			nint result = 0;
			if (RecordChanged || txtNotes.Document.Modified)
			{
				result = fC.fM.AskMessageYN(ModLocal.GetLocalString("Do you want to save your changes?"),ModLocal.GetLocalString("Closing"));
				if ((int)result==(int)NSAlertButtonReturn.First)
				{
					SaveVisit();
				}
			}
			ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(0).Enabled = true;
		}

		/// <summary>
		/// Saves, then prints the visit header followed by the stored notes. The notes file is
		/// loaded as RTFD into a temporary text view sized to the window, and the header text is
		/// inserted before it.
		/// </summary>
		void BtnPrintVisit_Click (object sender, EventArgs e)
		{
			SaveVisit();
			using (var textView = new NSTextView (Frame))
			{
				// The notes path is read back from the row that the save just wrote, so a new
				// visit's path is found as well.
				DataView dv = ModGlobal.FillDataView("Select * from Consultation where [unique id]=" + ((frmCVConsultationController)WindowController).CurrentID.ToString(), db);
				if ((dv.Count>0) && !Convert.IsDBNull(dv[0]["case notes"]))
				{
					textView.FromRtfdFile(dv[0]["case notes"].ToString());
				}
				else
				{
					textView.FromRtfdFile("");
				}
				// A zero-length range at 0 inserts the header at the very start, before the notes.
				NSRange r1 = new NSRange(0, 0);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append(textName.StringValue + Environment.NewLine);
				sb.Append("#" + txtPID.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Visit") + ": ");

				DateTime dt = ((DateTime)UcDateCtl1.DateValue).ToLocalTime();
				sb.Append(dt.ToShortDateString () + ", ");
				dt = ((DateTime)DateTimePicker2.DateValue).ToLocalTime();
				sb.Append(dt.ToShortTimeString() + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Setting") + ": ");
				sb.Append(cmbSetting.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Height") + ": ");
				sb.Append(txtHeight.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Weight") + ": ");
				sb.Append(txtWeight.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("B/P") + ": ");
				sb.Append(txtBloodPressure.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Wellbeing") + ": ");
				sb.Append(cmbWellbeing.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Confidence") + ": ");
				sb.Append(cmbConfidence.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Prescription") + ":" + Environment.NewLine);
				if (cmbRxPrescribed.SelectedRow>-1)
				{
					BookChap bc0 = (BookChap)cmbRxPrescribed.ItemAtRow(cmbRxPrescribed.SelectedRow);
					sb.Append(bc0.Name + Environment.NewLine);
				}
				// Potency and frequency for the first remedy always print, even when empty; those
				// for sets 2 and 3 print only when filled.
				sb.Append(cmbPotency.StringValue + Environment.NewLine);
				sb.Append(cmbFrequency.StringValue + Environment.NewLine);
				if (cmbRx2.SelectedRow>-1)
				{
					BookChap bc0 = (BookChap)cmbRx2.ItemAtRow(cmbRx2.SelectedRow);
					sb.Append(bc0.Name + Environment.NewLine);
				}
				if (cmbPot2.StringValue.Length>0)
				{
					sb.Append(cmbPot2.StringValue + Environment.NewLine);
				}
				if (cmbFre2.StringValue.Length>0)
				{
					sb.Append(cmbFre2.StringValue + Environment.NewLine);
				}
				if (cmbRx3.SelectedRow>-1)
				{
					BookChap bc0 = (BookChap)cmbRx3.ItemAtRow(cmbRx3.SelectedRow);
					sb.Append(bc0.Name + Environment.NewLine);
				}
				if (cmbPot3.StringValue.Length>0)
				{
					sb.Append(cmbPot3.StringValue + Environment.NewLine);
				}
				if (cmbFre3.StringValue.Length>0)
				{
					sb.Append(cmbFre3.StringValue + Environment.NewLine);
				}
				sb.Append(ModLocal.GetLocalString("Other") + ": ");
				sb.Append(txtOtherRx.StringValue + Environment.NewLine);
				sb.Append(ModLocal.GetLocalString("Case notes:") + Environment.NewLine);
				textView.InsertText(new NSString(sb.ToString()),r1);
				textView.SetNeedsDisplay(textView.Frame, true);
				textView.Print(new NSPrinter());
			}
		}

		/// <summary>
		/// Clears the form for a new visit of the same patient and marks the controller as a new
		/// entry. If a case file is set, the user may choose to copy it to a new file for this
		/// visit. RecordChanged is cleared at the end, so a blank form is not prompted for.
		/// </summary>
		void CmdNewConsult_Click (object sender, EventArgs e)
		{
            frmCVConsultationController fC = (frmCVConsultationController)WindowController;
			fC.IsNewEntry=true;
			btnRepertorise.Enabled = true;
			UcDateCtl1.DateValue=(NSDate)DateTime.Today;
			DateTimePicker2.DateValue=(NSDate)DateTime.Now;
			cmbFrequency.StringValue = "";
			cmbPotency.StringValue = "";
			if (cmbRxPrescribed.SelectedRow>-1)
			{
				cmbRxPrescribed.DeselectRow(cmbRxPrescribed.SelectedRow);
			}
			else
			{
				cmbRxPrescribed.SelectRow(-1, true);
			}
			cmbFre2.StringValue = "";
			cmbPot2.StringValue = "";
			if (cmbRx2.SelectedRow>-1)
			{
				cmbRx2.DeselectRow(cmbRx2.SelectedRow);
			}
			else
			{
				cmbRx2.SelectRow(-1,true);
			}
			cmbFre3.StringValue = "";
			cmbPot3.StringValue = "";
			if (cmbRx3.SelectedRow>-1)
			{
				cmbRx3.DeselectRow(cmbRx3.SelectedRow);
			}
			else
			{
				cmbRx3.SelectRow(-1,true);
			}
			txtRx1.StringValue="";
			txtRx2.StringValue="";
			txtRx3.StringValue="";
			cmbSetting.StringValue = "";
			cmbWellbeing.StringValue = "";
			// The notes editor is reset to a single empty section.
			txtNotes.LoadFromFile();
			txtNotes.Content.Sections.Clear(); 
			txtNotes.Content.Sections.Add(new NSection());
			txtOtherRx.StringValue = "";
			txtFeeCharged.StringValue = "";
			if (txtCaseFile.StringValue.Length > 0)
			{
				// Answering with the first button copies the case file; any other answer clears
				// the case file field.
				if (fC.fM.AskMessageYN(ModLocal.GetLocalString("Do you want your previous consultation rubrics copied to this consultation?"), ModLocal.GetLocalString("New consultation")) == (int)NSAlertButtonReturn.First)
				{
					if (File.Exists(txtCaseFile.StringValue))
					{
						// The new visit is expected to get the highest existing unique id plus
						// one. SaveVisit later reads back the id that the insert actually
						// produced.
						DataView dv=ModGlobal.FillDataView("select [unique id] from consultation order by [unique id] desc", db);
						if (dv.Count>0)
						{
							fC.CurrentID = Convert.ToInt32(dv[0][0]) + 1;
						}
						string s = null;
						s = System.IO.Path.GetDirectoryName(txtCaseFile.StringValue);
						if (!s.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) 
						{
							s = s + System.IO.Path.DirectorySeparatorChar;
						}
						// The copy goes in the same folder, named patient.visit.name followed
						// directly by today's date as dd.MM.yyyy; for patient 7 and visit 41, that
						// is "7.41.<name><dd.MM.yyyy>".
						s = s + fC.PatientID.ToString () + "." + fC.CurrentID.ToString () + "." + textName.StringValue +
							DateTime.Today.ToString("dd.MM.yyyy");
						string s1 = "";
						int i = 0;
						// If that .cdt exists, the suffixes 1, 2 and so on are tried in turn until
						// a free name is found, such as "...1.cdt".
						while (File.Exists(s + s1 + ".cdt"))
						{
							i++;
							s1 = i.ToString();
						}
						s = s + s1 + ".cdt";
						File.Copy(txtCaseFile.StringValue, s, true);
						txtCaseFile.StringValue = s;
					}
				}
				else
				{
					txtCaseFile.StringValue = "";
				}
			}
			else
			{
				txtCaseFile.StringValue = "";
			}
			cmbSetting.StringValue = "";
			Image1.Image = null;
			txtImageFileName.StringValue = "";
			PictureBox1.Image = null;
			cmbConfidence.StringValue = "";
			RecordChanged = false;
		}

		void CmbRx1_Validating (object sender, EventArgs e)
		{
			CmbRemedy_Validating (cmbRxPrescribed, e);
		}

		void CmbRx2_Validating(object sender, EventArgs e)
		{
			CmbRemedy_Validating(cmbRx2, e);
		}

		void CmbRx3_Validating(object sender, EventArgs e)
		{
			CmbRemedy_Validating(cmbRx3, e);
		}

		/// <summary>
		/// A sender that is not an NSComboBox is replaced by a new empty combo. Its empty text then
		/// skips the reload, and the record is only marked changed.
		/// </summary>
		void CmbRemedy_Validating(object sender, EventArgs e)
		{
			NSComboBox cbx;
			try
			{
				cbx = (NSComboBox)sender;
			}
			catch
			{
				cbx = new NSComboBox();
			}
			var asNew = false;

			// asNew is true when the typed text is already one of the combo's items; only text
			// that is not in the list reloads the lists.
			asNew = cbx.IndexOf(new NSString(cbx.StringValue)) > -1;
			if ((cbx.StringValue.Length != 0) && !asNew)
			{
				ModMain.GetBoolValue("Do not ask new cv remedies", "false");
				FillRxCombo("Abbreviation", "Select * from Remedies ORDER BY upper(Abbreviation)", false);
			}
			RecordChanged = true;
		}

		/// <summary>
		/// Text not in the potency list reloads all three potency combos from the Potency table, so
		/// the three sets stay alike. Every change marks the record.
		/// </summary>
		void CmbPotency1_Validating(object sender, EventArgs e)
		{
			var cbx = cmbPotency;
			var asNew = false;

			asNew = cbx.IndexOf(new NSString(cbx.StringValue)) > -1;
			if ((cbx.StringValue.Length != 0) && !asNew)
			{
				ModMain.GetBoolValue("Do not ask new cv potency", "false");
				FillCombo(cmbPotency, "Potency", "Select * from Potency", false);
				FillCombo(cmbPot2, "Potency", "Select * from Potency", false);
				FillCombo(cmbPot3, "Potency", "Select * from Potency", false);
			}
			RecordChanged=true;
		}

		void CmbPotency2_Validating(object sender, EventArgs e)
		{
			var cbx = cmbPot2;
			var asNew = false;

			asNew = cbx.IndexOf(new NSString(cbx.StringValue)) > -1;
			if ((cbx.StringValue.Length != 0) && !asNew)
			{
				ModMain.GetBoolValue("Do not ask new cv potency", "false");
				FillCombo(cmbPotency, "Potency", "Select * from Potency", false);
				FillCombo(cmbPot2, "Potency", "Select * from Potency", false);
				FillCombo(cmbPot3, "Potency", "Select * from Potency", false);
			}
			RecordChanged = true;
		}

		void CmbPotency3_Validating(object sender, EventArgs e)
		{
			var cbx = cmbPot3;
			var asNew = false;

			asNew = cbx.IndexOf(new NSString(cbx.StringValue)) > -1;
			if ((cbx.StringValue.Length != 0) && !asNew)
			{
				ModMain.GetBoolValue("Do not ask new cv potency", "false");
				FillCombo(cmbPotency, "Potency", "Select * from Potency", false);
				FillCombo(cmbPot2, "Potency", "Select * from Potency", false);
				FillCombo(cmbPot3, "Potency", "Select * from Potency", false);
			}
			RecordChanged = true;
		}

		void CmbFrequency_Validating(object sender, EventArgs e)
		{
			CmbFrequency_Validating1(cmbFrequency, e);
		}

		void CmbFre2_Validating(object sender, EventArgs e)
		{
			CmbFrequency_Validating1(cmbFre2, e);
		}

		void CmbFre3_Validating(object sender, EventArgs e)
		{
			CmbFrequency_Validating1(cmbFre3, e);
		}

		/// <summary>
		/// Shared by the three frequency combos. Text not in the list reloads all three from the
		/// Frequency table, and every change marks the record.
		/// </summary>
		void CmbFrequency_Validating1(object sender, EventArgs e)
		{
			var cbx = (NSComboBox)sender;
			var asNew = false;

			asNew = cbx.IndexOf(new NSString(cbx.StringValue)) > -1;
			if ((cbx.StringValue.Length != 0) && !asNew)
			{
				ModMain.GetBoolValue("Do not ask new cv frequency", "false");
				FillCombo(cmbFrequency, "Frequency", "Select * from Frequency", false);
				FillCombo(cmbFre2, "Frequency", "Select * from Frequency", false);
				FillCombo(cmbFre3, "Frequency", "Select * from Frequency", false);
			}
			RecordChanged = true;
		}

		void CmbSetting_Validating(object sender, EventArgs e)
		{
			RecordChanged=true;
		}

		/// <summary>
		/// Creates a table named sTable in cases.db with one varchar(20) column of the same name.
		/// It is skipped once a Remedy table is known to exist or this method has succeeded before.
		/// Any error, such as an existing table, is swallowed and leaves the flag unset.
		/// </summary>
		internal void CheckTable(string sTable)
		{
			if (bHasRemedyTable)
			{
				return;
			}
			try
			{
				if (db.State!=ConnectionState.Open)
				{
					db.Open();
				}
				// Closing brackets are doubled to keep the bracket-quoted name valid; "a]b"
				// becomes "[a]]b]".
				string sName = sTable.Replace("]", "]]");
				ModDeclare.SQLiteCommand1 = new SqliteCommand("CREATE TABLE [" + sName + "] ([" + sName + "] varchar(20) NULL)",db);
				ModDeclare.SQLiteCommand1.ExecuteNonQuery();
                db.Close();
				bHasRemedyTable=true;
			}
			catch  (Exception ex)
			{
				var s = ex.Message;
			}
		}

		/// <summary>
		/// Doubles each double quote for use inside a double-quoted SQL literal; null is passed
		/// through unchanged.
		/// </summary>
		static string EscDouble(string value)
		{
			return value == null ? value : value.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Doubles each apostrophe for use inside a single-quoted SQL literal, so "it's" becomes
		/// "it''s"; null is passed through.
		/// </summary>
		static string EscSingle(string value)
		{
			return value == null ? value : value.Replace("'", "''");
		}

		/// <summary>
		/// Writes the form back to the Consultation table. A new entry is INSERTed and then given a
		/// notes path. An existing one is UPDATEd with every column rewritten, so cleared fields
		/// are stored as empty strings or Null. Any exception is reported in a message and
		/// swallowed, and bSaveFailed is set so callers can tell the save did not complete.
		/// </summary>
		internal void SaveVisit()
		{
			bSaveFailed = false;
			try
			{
				BookChap bc;
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				frmCVConsultationController fC = (frmCVConsultationController)WindowController;
				// In the INSERT, each optional column name and its value are appended under the
				// same condition and in the same order. Any change to one list must be matched in
				// the other, or the values shift columns.
				if (fC.IsNewEntry)
				{
					sb.Append("INSERT INTO Consultation (");
					sb.Append("[Date], [Time]");
					if (txtOtherRx.StringValue.Length>0)
					{
						sb.Append(", [other rx]");
					}
					if (txtFeeCharged.StringValue.Length>0)
					{
						sb.Append(", Fee");
					}
					if (txtImageFileName.StringValue.Length>0)
					{
						sb.Append(", [Image]");
					}
					if (txtHeight.StringValue.Length>0)
					{
						sb.Append(", Height");
					}
					if (txtWeight.StringValue.Length>0)
					{
						sb.Append(", Weight");
					}
					if (txtBloodPressure.StringValue.Length>0)
					{
						sb.Append(", [blood pressure]");
					}
					if (cmbSetting.StringValue.Length>0)
					{
						sb.Append(", setting");
					}
					// The three remedy columns are always listed, because their value branches
					// always append something, falling back to an empty string.
					sb.Append(", [Rx Prescribed]");
					if (cmbPotency.StringValue.Length>0)
					{
						sb.Append(", Potency");
					}
					if (cmbFrequency.StringValue.Length>0)
					{
						sb.Append(", Frequency");
					}
					if (cmbWellbeing.StringValue.Length>0)
					{
						sb.Append(", Wellbeing");
					}
					sb.Append(", [Rx prescribed 2]");
					if (cmbPot2.StringValue.Length>0)
					{
						sb.Append(", [Potency 2]");
					}
					if (cmbFre2.StringValue.Length>0)
					{
						sb.Append(", [Frequency 2]");
					}
					sb.Append(", [Rx Prescribed 3]");
					if (cmbPot3.StringValue.Length>0)
					{
						sb.Append(", [Potency 3]");
					}
					if (cmbFre3.StringValue.Length>0)
					{
						sb.Append(", [Frequency 3]");
					}
					if (cmbConfidence.StringValue.Length>0)
					{
						sb.Append(", [Confidence]");
					}
					if (txtCaseFile.StringValue.Length>0)
					{
						sb.Append(", [Repertorisation File Name]");
					}
					sb.Append(") VALUES (");
					DateTime dt = ((DateTime)UcDateCtl1.DateValue).ToLocalTime();
					// The date is stored as yyyy-MM-dd and the time as HH:mm:ss, both in local
					// time, which is the shape Display splits on '-' and ':'.
					sb.Append("'" + dt.ToString("yyyy-MM-dd") + "', '" + ((DateTime)DateTimePicker2.DateValue).ToLocalTime().ToString("HH:mm:ss") + "' ");
					if (txtOtherRx.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtOtherRx.StringValue) + "\"");
					}
					if (txtFeeCharged.StringValue.Length>0)
					{
						// The fee is parsed as a decimal and joined to the currency, so "45" with
						// "gbp" stores "45 gbp". Text that is not a number throws, which makes the
						// save fail.
						sb.Append(", \"" + Convert.ToDecimal(txtFeeCharged.StringValue) + " " + EscDouble(cmbCurrency.StringValue) + "\"");
					}
					if (txtImageFileName.StringValue.Length>0)
					{
						sb.Append(", '" + EscSingle(txtImageFileName.StringValue) + "'");
					}
					if (txtHeight.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtHeight.StringValue) + "\"");
					}
					if (txtWeight.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtWeight.StringValue) + "\"");
					}
					if (txtBloodPressure.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtBloodPressure.StringValue) + "\"");
					}
					if (cmbSetting.StringValue.Length>0)
					{
						// Combo values pass through GetUKString, so the first-column form of a
						// localized entry is stored instead of the text shown.
						sb.Append(", \"" + EscDouble(GetUKString(cmbSetting.StringValue)) + "\"");
					}
					// SelectedRow must be above 0 because row 0 is "None". Without a real
					// selection, the typed text is stored, or an empty string.
					if (cmbRxPrescribed.SelectedRow>0)
					{
                        bc = (BookChap)cmbRxPrescribed.ItemAtRow(cmbRxPrescribed.SelectedRow);
						sb.Append(", \"" + EscDouble(bc.Name) + "\"");
					}
					else if (txtRx1.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtRx1.StringValue) + "\"");
					}
					else
					{
						sb.Append(", ''");
					}
					if (cmbPotency.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbPotency.StringValue)) + "\"");
					}
					if (cmbFrequency.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbFrequency.StringValue)) + "\"");
					}
					if (cmbWellbeing.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbWellbeing.StringValue)) + "\"");
					}
					if (cmbRx2.SelectedRow>0)
					{
                        bc = (BookChap)(cmbRx2.ItemAtRow(cmbRx2.SelectedRow));
						sb.Append(", \"" + EscDouble(bc.Name) + "\"");
					}
					else if (txtRx2.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtRx2.StringValue) + "\"");
					}
					else
					{
						sb.Append(", ''");
					}
					if (cmbPot2.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbPot2.StringValue)) + "\"");
					}
					if (cmbFre2.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbFre2.StringValue)) + "\"");
					}

					if (cmbRx3.SelectedRow>0)
					{
                        bc = (BookChap)(cmbRx3.ItemAtRow(cmbRx3.SelectedRow));
						sb.Append(", \"" + EscDouble(bc.Name) + "\"");
					}
					else if (txtRx3.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtRx3.StringValue) + "\"");
					}
					else
					{
						sb.Append(", ''");
					}
					if (cmbPot3.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbPot3.StringValue)) + "\"");
					}
					if (cmbFre3.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(GetUKString(cmbFre3.StringValue)) + "\"");
					}
					if (cmbConfidence.StringValue.Length>0)
					{
						string s;
						s = GetUKString(cmbConfidence.StringValue);
						// A confidence value longer than 20 characters after mapping is stored as
						// an empty string.
						if (s.Length > 20)
						{
							s="";
						}
						sb.Append(", \"" + EscDouble(s) + "\"");
					}
					if (txtCaseFile.StringValue.Length>0)
					{
						sb.Append(", \"" + EscDouble(txtCaseFile.StringValue) + "\"");
					}
					sb.Append(")");
						// The follow-up runs only when the insert reports exactly one row
						// affected; otherwise CurrentID is unchanged and no notes file is written.
						if (ModGlobal.ExecuteNonQuery(sb.ToString(), db)==1)
						{
							// The highest unique id is taken as the new row's id and becomes
							// CurrentID.
							DataView dv = ModGlobal.FillDataView("select [unique id] from consultation order by [unique id] desc", db);
							if (dv.Count>0)
							{
								fC.CurrentID = Convert.ToInt32(dv[0][0]);
							}
							// Notes are saved as RTF under Patients as PatientID_CurrentID
							// followed directly by the name; patient 7, visit 41 gives
							// "7_41<name>.rtf".
							string sNotesPath=ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + fC.PatientID.ToString () + "_" + fC.CurrentID.ToString () + textName.StringValue + ".rtf";
							txtNotes.SaveToFile(sNotesPath, new NRtfTextFormat());
						sb = new System.Text.StringBuilder();
						sb.Append("UPDATE Consultation");
						sb.Append(" " + "SET ");
						string s2;
						s2 = ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + fC.PatientID.ToString () + "_" + fC.CurrentID.ToString () + textName.StringValue + ".rtf";
						if (s2.IndexOf("'") > -1)
						{
							sb.Append("[case notes]=\"" + EscDouble(s2) + "\" ");
						}
						else
						{
							sb.Append("[case notes]='" + s2 + "' ");
						}
						sb.Append(" where [unique id]=" + fC.CurrentID.ToString());
							ModGlobal.ExecuteNonQuery(sb.ToString(), db);
						}
				}
				else
				{
					// Every column is rewritten, and each part ends in ", " except the last, the
					// time. That order lets the WHERE clause follow with no trailing comma.
					sb.Append("UPDATE Consultation SET ");
					// The notes file is written and its path updated only when the document was
					// edited; otherwise [case notes] keeps its current value.
					if (txtNotes.Document.Modified)
					{
						string s;
						s = ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + fC.PatientID.ToString () + "_" + fC.CurrentID.ToString () + textName.StringValue + ".rtf";
						txtNotes.SaveToFile(s, new NRtfTextFormat());
						if (s.IndexOf("'") > -1)
						{
							sb.Append("[case notes]=\"" + EscDouble(s) + "\", ");
						}
						else
						{
							sb.Append("[case notes]='" + s + "', ");
						}
					}
					if (txtOtherRx.StringValue.Length>0)
					{
						sb.Append("[other rx]='" + EscSingle(txtOtherRx.StringValue) + "', ");
					}
					else
					{
						sb.Append("[other rx]='', ");
					}
					if (txtFeeCharged.StringValue.Length>0)
					{
						sb.Append("[Fee]=\"" + Convert.ToDecimal(txtFeeCharged.StringValue) + " " + EscDouble(cmbCurrency.StringValue) + "\", ");
					}
					else
					{
						sb.Append("[Fee]='', ");
					}
					if (txtImageFileName.StringValue.Length>0)
					{
						sb.Append("[Image]='" + EscSingle(txtImageFileName.StringValue) + "', ");
					}
					else
					{
						sb.Append("[Image]='', ");
					}
					if (txtHeight.StringValue.Length>0)
					{
						sb.Append("[Height]='" + EscSingle(txtHeight.StringValue) + "', ");
					}
					else
					{
						// An empty height or weight is stored as Null, while the other cleared
						// text columns get an empty string.
						sb.Append("[Height]=Null, ");
					}
					if (txtWeight.StringValue.Length>0)
					{
						sb.Append("[Weight]='" + EscSingle(txtWeight.StringValue) + "', ");
					}
					else
					{
						sb.Append("[Weight]=Null, ");
					}
					if (txtBloodPressure.StringValue.Length>0)
					{
						sb.Append("[blood pressure]='" + EscSingle(txtBloodPressure.StringValue) + "', ");
					}
					else
					{
						sb.Append("[blood pressure]='', ");
					}
					if (cmbSetting.StringValue.Length>0)
					{
						sb.Append("[setting]=\"" + EscDouble(GetUKString(cmbSetting.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[setting]='', ");
					}
					if (cmbRxPrescribed.SelectedRow>0)
					{
                        bc = (BookChap)cmbRxPrescribed.ItemAtRow(cmbRxPrescribed.SelectedRow);
						sb.Append("[Rx Prescribed]=\"" + EscDouble(bc.Name) + "\", ");
					}
					else if (txtRx1.StringValue.Length>0)
					{
						sb.Append("[Rx Prescribed]=\"" + EscDouble(txtRx1.StringValue) + "\", ");
					}
					else
					{
						sb.Append("[Rx Prescribed]='', ");
					}
					if (cmbPotency.StringValue.Length>0)
					{
						sb.Append("[Potency]=\"" + EscDouble(GetUKString(cmbPotency.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Potency]='', ");
					}
					if (cmbFrequency.StringValue.Length>0)
					{
						sb.Append("[Frequency]=\"" + EscDouble(GetUKString(cmbFrequency.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Frequency]='', ");
					}
					if (cmbWellbeing.StringValue.Length>0)
					{
						sb.Append("[Wellbeing]=\"" + EscDouble(GetUKString(cmbWellbeing.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Wellbeing]='', ");
					}
					if (cmbRx2.SelectedRow>0)
					{
                        bc = (BookChap)cmbRx2.ItemAtRow(cmbRx2.SelectedRow);
						sb.Append("[Rx prescribed 2]=\"" + EscDouble(bc.Name) + "\", ");
					}
					else if (txtRx2.StringValue.Length>0)
					{
						sb.Append("[Rx Prescribed 2]=\"" + EscDouble(txtRx2.StringValue) + "\", ");
					}
					else
					{
						sb.Append("[Rx Prescribed 2]='', ");
					}
					if (cmbPot2.StringValue.Length>0)
					{
						sb.Append("[Potency 2]=\"" + EscDouble(GetUKString(cmbPot2.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Potency 2]='', ");
					}
					if (cmbFre2.StringValue.Length>0)
					{
						sb.Append("[Frequency 2]=\"" + EscDouble(GetUKString(cmbFre2.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Frequency 2]='', ");
					}
					if (cmbRx3.SelectedRow>0)
					{
                        bc = (BookChap)cmbRx3.ItemAtRow(cmbRx3.SelectedRow);
						sb.Append("[Rx Prescribed 3]=\"" + EscDouble(bc.Name) + "\", ");
					}
					else if (txtRx3.StringValue.Length>0)
					{
						sb.Append("[Rx Prescribed 3]=\"" + EscDouble(txtRx3.StringValue) + "\", ");
					}
					else
					{
						sb.Append("[Rx Prescribed 3]='', ");
					}
					if (cmbPot3.StringValue.Length>0)
					{
						sb.Append("[Potency 3]=\"" + EscDouble(GetUKString(cmbPot3.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Potency 3]='', ");
					}
					if (cmbFre3.StringValue.Length>0)
					{
						sb.Append("[Frequency 3]=\"" + EscDouble(GetUKString(cmbFre3.StringValue)) + "\", ");
					}
					else
					{
						sb.Append("[Frequency 3]='', ");
					}
					if (cmbConfidence.StringValue.Length>0)
					{
						string s;
						s = GetUKString(cmbConfidence.StringValue);
						if (s.Length > 20)
						{
							s="";
						}
						sb.Append("[Confidence]=\"" + EscDouble(s) + "\", ");
					}
					else
					{
						sb.Append("[Confidence]='', ");
					}
					if (txtCaseFile.StringValue.Length>0)
					{
						sb.Append("[Repertorisation File Name]='" + EscSingle(txtCaseFile.StringValue) + "', ");
					}
					else
					{
						sb.Append("[Repertorisation File Name]='', ");
					}
					sb.Append("[Date]='" + ((DateTime)UcDateCtl1.DateValue).ToLocalTime().ToString("yyyy-MM-dd") + "', ");
					sb.Append("[Time]='" + ((DateTime)DateTimePicker2.DateValue).ToLocalTime().ToString("HH:mm:ss") + "'");
					sb.Append(" where [unique id]=" + fC.CurrentID.ToString());
					ModGlobal.ExecuteNonQuery(sb.ToString(), db);
				}
				// Cleared only after the statements have run; an exception skips this, so the form
				// still counts as changed.
				RecordChanged = false;
				// A new visit is also recorded in [athena active patient]; after that it is no
				// longer new, so a later save updates it.
				if (fC.IsNewEntry)
				{
					sb = new System.Text.StringBuilder();
					sb.Append("INSERT INTO [athena active patient] ([patient id], [consultation id])");
					sb.Append(" VALUES (");
					sb.Append(fC.PatientID + ", " + fC.CurrentID + ")");
					ModGlobal.ExecuteNonQuery(sb.ToString(), db);
					fC.IsNewEntry = false;
				}
			}
			catch  (Exception ex)
			{
				// Any failure, such as a fee that is not a number or a failed statement, ends
				// here: the flag tells callers to stop, and the message is shown.
				bSaveFailed = true;
				ModMain.ShowMessage(ex.Message + " (in Save Visit function)");
			}
		}

		/// <summary>
		/// Maps localized text back to the first column of its row in ModDeclare.asLocValue. Empty
		/// text and "-" are returned as they are, and so is text with no match.
		/// </summary>
		public string GetUKString(string Searched)
		{
			int lp = 0;
			int lp2 = 0;
			int loffset = 0;
			try
			{
				if (Searched.Length == 0)
				{
					return Searched;
				}
				if (Searched == "-")
				{
					return Searched;
				}
				loffset = -1;
				// Rows are scanned for a case-insensitive match in column nLangNum - 1; the loop
				// breaks on the first match.
				var LoopTo = ModDeclare.asLocValue.Count - 1;
				for (lp2 = 0; lp2 <= LoopTo; lp2++)
				{
					try
					{
						if (String.Compare(((string[])ModDeclare.asLocValue[lp2])[ModDeclare.nLangNum - 1], Searched, true) == 0)
							break;
					}
					catch  (Exception ex)
					{
						// A row that cannot be read, such as one too short for the language
						// column, is skipped and the scan goes on.
						var s = ex.Message;
					}
				}
				// With no match, the loop ends with lp2 equal to the row count. That falls outside
				// the range checked next, so the text is returned unchanged.
				loffset = lp2;
				if (loffset >= 0 && loffset <= ModDeclare.asLocValue.Count - 1)
				{
					int locallang = ModDeclare.nLangNum;
					// Column 0 holds the stored form; for example, if the row for the current
					// language matches, its column 0 text is returned.
					return ((string[])ModDeclare.asLocValue[loffset])[0];
				}
				else
				{
					return Searched;
				}
			}
			catch 
			{
				return Searched;
			}
		}
	}
}
