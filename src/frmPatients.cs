/*
 * Builds and runs a patient records window over the SQLite cases database. AwakeFromNib creates
 * every control in code, loads the patient list, wires the event handlers and calls FrmMain_Load,
 * which can restore a pending patient and visit from the [Current Patient] table. The patient
 * table is backed by dsNames and the consultation table by dsConsult; both are rebuilt from the
 * database after changes, and rows are then found again by ID rather than by position. Field edits
 * set RecordChanged, which CheckSave turns into a save prompt before a consultation window opens,
 * and SaveRecord writes the fields back with one UPDATE statement. Consultation, search and
 * new-patient windows run modally, and the print actions either print a patient view or build a
 * rich-text history report.
 */
#pragma warning disable 109

namespace GalroVex
{
	using Nevron.Nov.Text;
	using System;
	using System.Data;
	using System.IO;
	using System.Text;
	using AppKit;
	using CoreGraphics;
	using Foundation;
	using Mono.Data.Sqlite;
  /// <summary>
  /// Register exposes the class to the Objective-C runtime under the name frmPatients, so a nib
  /// that names that class creates it through the initWithCoder constructor below.
  /// </summary>
  [Register ("frmPatients")]
	public class FrmPatients : NSWindow
	{
		/// <summary>
		/// Set by every field-change handler and by the date picker. CheckSave reads it to decide
		/// whether to prompt, and both CheckSave and the save button clear it.
		/// </summary>
		internal bool RecordChanged = false;
		internal NSTextField txtFirstName;
		internal NSTextField txtAddressLine1;
		internal NSTextField txtAddressLine2;
		internal NSTextField txtzip;
		internal NSTextField txtCountry;
		internal NSTextField txtOtherName;
		internal NSTextField txtLastName;
		internal NSTextField txtID;
		internal NSComboBox cmbSex;
		internal NSTextField txtCity;
		internal NSTextField txtMobile;
		internal NSTextField txtAge;
		internal NSTextField txtEmail;
		internal NSTextField txtPhone;
		internal NSTextField txtNotes;
		internal NSButton btnDeleteConsultation;
		internal NSButton btnEditConsultation;
		internal NSButton btnNewConsultation;
		internal NSButton btnDeletePatient;
		internal NSButton btnCreateNewPatient;
		internal NSButton btnPrintHistory;
		internal NSButton optID;
		internal NSButton optName;
		internal NSTextField textSearch;
		internal NSTableView lvPatient;
		internal NSTableView lvConsultation;
		private  NSTextField Label11;
		private  NSTextField Label10;
		private  NSTextField Label9;
		private  NSTextField Label8;
		private  NSTextField Label7;
		private  NSTextField Label6;
		private  NSTextField Label5;
		private  NSTextField Label4;
		private  NSTextField Label3;
		internal NSImageView Image1;
		private  NSTextField Label2;
		private  NSTextField Label1;
		internal NSButton Button1;

    private NSTextField Label12;
		private  NSTextField Label13;
		internal NSTextField txtSSID;
		internal NSTextField txtOccupation;
		internal NSTextField txtDiag1;
		private  NSTextField Label14;
		internal NSTextField txtDiag2;
		internal NSTextField txtDiag3;
		internal NSButton btnSavePatient;

		internal NSDatePicker UcDate1;
		private  NSTextField Label15;
		private  NSTextField Label16;
		private  NSTextField Label17;
    internal NSButton btnPrint;
    /// <summary>
    /// Replaced by a new object on each LoadPatient call, so a row index into it is only valid
    /// until the next reload; the handlers find a patient again by ID afterwards.
    /// </summary>
    internal PatientDataSource dsNames;
    /// <summary>
    /// Starts empty in AwakeFromNib and is replaced, not updated, each time the consultation list
    /// is rebuilt after a delete or after a modal consultation window closes.
    /// </summary>
    internal ConsultDataSource dsConsult;
    /// <summary>
    /// Checked right after a modal consultation window returns; when set, this window closes
    /// instead of refreshing its lists.
    /// </summary>
    internal bool bClose = false;

    internal bool bShowingRepChart = false;

    #region Constructors

    // Called when created from unmanaged code
    public FrmPatients (IntPtr handle) : base (handle)
    {
    }

    // Called when created directly from a XIB file
    [Export ("initWithCoder:")]
    public FrmPatients (NSCoder coder) : base (coder)
    {
    }
    #endregion

    /// <summary>
    /// Builds the whole window in code once the nib is loaded. The order matters: lvPatient must
    /// exist before LoadPatient assigns its data source, and all controls must exist before
    /// FrmMain_Load runs, because its restore path selects rows and can open the consultation
    /// editor.
    /// </summary>
    public override void AwakeFromNib ()
    {
      base.AwakeFromNib ();
      // PatFrmDelegate becomes the window delegate, so window-level callbacks such as closing go
      // to it.
      this.Delegate = new PatFrmDelegate ();
      // t is the top reference line for the layout. AppKit measures y upward from the bottom, so
      // each control sits at t minus an offset and a larger offset places it lower: t - 30 gives y
      // = 558, and the button row at t - 560 sits at y = 28.
      nfloat t = (nfloat)588;

      txtFirstName = new NSTextField (new CGRect (0 + 508, t - 30, 77, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      txtAddressLine1 = new NSTextField (new CGRect (0 + 408, t - 76, 349, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12),StringValue=""};
      txtAddressLine2 = new NSTextField (new CGRect (0 + 408, t - 100, 349, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12),StringValue=""};
      txtzip = new NSTextField (new CGRect (0 + 528, t - 124, 113, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont,12),StringValue=""};
      txtCountry = new NSTextField (new CGRect (0 + 648, t - 124, 109, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12),StringValue=""};
      txtOtherName = new NSTextField (new CGRect (0 + 588, t - 30, 77, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12),StringValue=""};

      txtLastName = new NSTextField (new CGRect (0 + 408, t - 30, 97, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12),StringValue=""};
      txtID = new NSTextField (new CGRect (0 + 408, t - 10, 97, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue="", Hidden=true};
      // UsesDataSource is off, so the combo keeps its own item list and the two localised entries
      // are added to it directly. SaveRecord stores only the first character of whatever text the
      // combo shows.
      cmbSex = new NSComboBox (new CGRect (0 + 408, t - 254, 70, 28)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), UsesDataSource=false };
      cmbSex.Add ((NSString)ModLocal.GetLocalString ("Male"));
      cmbSex.Add ((NSString)ModLocal.GetLocalString ("Female"));
      txtCity = new NSTextField (new CGRect (0 + 408, t - 124, 121, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      txtMobile = new NSTextField (new CGRect (0 + 592, t - 184, 166, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      txtAge = new NSTextField (new CGRect (0 + 692, t - 252, 67, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      txtEmail = new NSTextField (new CGRect (0 + 472, t - 208, 285, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      txtPhone = new NSTextField (new CGRect (0 + 408, t - 184, 176, 24)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      txtNotes = new NSTextField (new CGRect (0 + 408, t - 372, 349, 60)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), StringValue=""};
      // The bottom row of buttons is 92 points wide and stepped by 92, so they touch edge to edge
      // at x = 676, 584, 492, 400, 308, 216, 124 and 32. Each title is two localised words joined
      // by a newline to fill the 60-point height.
      btnDeleteConsultation = new NSButton (new CGRect (0 + 676, t - 560, 92, 60)) { Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12), 
        Title=ModLocal.GetLocalString ("Delete")+System.Environment.NewLine+ModLocal.GetLocalString ("Consultation")};
      btnPrintHistory = new NSButton (new CGRect (0 + 584, t - 560, 92, 60)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12), 
        Title=ModLocal.GetLocalString("Print") + System.Environment.NewLine + ModLocal.GetLocalString("History")};
      btnEditConsultation = new NSButton (new CGRect (0 + 492, t - 560, 92, 60)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),
        Title = ModLocal.GetLocalString("View/Edit")+System.Environment.NewLine +ModLocal.GetLocalString("Consultation")};
      btnNewConsultation = new NSButton (new CGRect (0 + 400, t - 560, 92, 60)) { Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12),
        Title = ModLocal.GetLocalString("New")+System.Environment.NewLine +ModLocal.GetLocalString("Consultation")};
      btnDeletePatient = new NSButton (new CGRect (0 + 308, t - 560, 92, 60)) { Font = NSFont.FromFontName( ModDeclare.sDefaultFont,12),
        Title = ModLocal.GetLocalString("Delete")+System.Environment.NewLine +ModLocal.GetLocalString("Patient")};
      btnPrint = new NSButton (new CGRect (0 + 216, t - 560, 92, 60)) { Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12),
        Title = ModLocal.GetLocalString("Print")+System.Environment.NewLine +ModLocal.GetLocalString("Patient")};
      btnSavePatient = new NSButton (new CGRect (0 + 124, t - 560, 92, 60)) { Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12),
        Title = ModLocal.GetLocalString("Save")+System.Environment.NewLine +ModLocal.GetLocalString("Patient")};
      btnCreateNewPatient = new NSButton (new CGRect (0 + 32, t - 560, 92, 60)) { Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12),
        Title = ModLocal.GetLocalString("Create New")+System.Environment.NewLine +ModLocal.GetLocalString("Patient Record")};
      // The ID and Name options, the search box and their labels are all created hidden; searching
      // goes through Button1, which opens a separate search window.
      optID = new NSButton (new CGRect (0 + 296, t - 48, 60, 13)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12), 
        Title="ID", Hidden=true};
      optName = new NSButton (new CGRect (0 + 296, t - 32, 60, 13)) {Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12),
        Title=ModLocal.GetLocalString("Name"),Hidden=true};
      textSearch = new NSTextField (new CGRect (0 + 280, t + 0, 69, 19)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12), StringValue="", Hidden=true};
      // The patient table sits in a scroll view at x 32, y 308 (588 - 280), 340 by 260. Each
      // column keeps a fixed identifier while both its Title and its header cell title are set to
      // the localised text.
      NSScrollView scrPatient = new NSScrollView (new CGRect (0 + 32, t - 280, 340, 260)) { AutoresizesSubviews=true, HasVerticalScroller=true,HasHorizontalScroller=true};
      lvPatient = new NSTableView ();
      NSTableColumn lvPatient_LastName = new NSTableColumn ("Last Name") {Editable=false, Title=ModLocal.GetLocalString("Last Name"), Width=140};
      lvPatient_LastName.HeaderCell.Title = ModLocal.GetLocalString("Last Name");
      lvPatient.AddColumn(lvPatient_LastName);
      NSTableColumn lvPatient_FirstName = new NSTableColumn ("First Name") {Editable=false, Title=ModLocal.GetLocalString("First Name"), Width=140 };
      lvPatient_FirstName.HeaderCell.Title = ModLocal.GetLocalString("First Name");
      lvPatient.AddColumn (lvPatient_FirstName);
      NSTableColumn lvPatient_ID = new NSTableColumn ("ID") {Editable=false, Title="ID", Width=30};
      lvPatient_ID.HeaderCell.Title = "ID";
      lvPatient.AddColumn (lvPatient_ID);
      lvPatient.HeaderView.Hidden = false;
      // Fills dsNames and attaches it, with a PatientsDelegate, to lvPatient before the table goes
      // into its scroll view; FrmMain_Load reloads the list again further down.
      LoadPatient ();
      scrPatient.DocumentView = lvPatient;

      NSScrollView scrConsultation = new NSScrollView (new CGRect (0 + 408, t - 492, 349, 100)) { AutoresizesSubviews=true, HasVerticalScroller=true, HasHorizontalScroller=true};
      lvConsultation = new NSTableView ();
      NSTableColumn lvConsultation_Remedy = new NSTableColumn ("Remedy") {Editable=false, Title=ModLocal.GetLocalString("Remedy"), Width=100};
      lvConsultation_Remedy.HeaderCell.Title = ModLocal.GetLocalString ("Remedy");
      lvConsultation.AddColumn (lvConsultation_Remedy);
      NSTableColumn lvConsultation_Potency = new NSTableColumn ("Potency") {Editable=false, Title=ModLocal.GetLocalString("Potency"), Width=120 };
      lvConsultation_Potency.HeaderCell.Title = ModLocal.GetLocalString("Potency");
      lvConsultation.AddColumn (lvConsultation_Potency);
      NSTableColumn lvConsultation_AppDate = new NSTableColumn ("AppDate") {Editable=false, Title=ModLocal.GetLocalString("Date"), Width=100};
      lvConsultation_AppDate.HeaderCell.Title = ModLocal.GetLocalString ("Date");
      lvConsultation.AddColumn (lvConsultation_AppDate);
      // Hidden column for the consultation ID; the edit and delete handlers read that ID from
      // dsConsult rather than from the table cells.
      NSTableColumn lvConsultation_ID = new NSTableColumn ("ID") {Editable=false, Title="ID", Width=40, Hidden=true};
      lvConsultation_ID.HeaderCell.Title = "ID";
      lvConsultation.AddColumn (lvConsultation_ID);
      lvConsultation.HeaderView.Hidden = false;
      // dsConsult starts empty and is not attached to lvConsultation here; a data source is
      // attached when the list is rebuilt after a delete or a consultation window.
      dsConsult = new ConsultDataSource ();
      scrConsultation.DocumentView = lvConsultation;


      Label11 = new NSTextField (new CGRect (0 + 408, t - 48, 60, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Address"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label10 = new NSTextField (new CGRect (0 + 688, t - 228, 30, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Age"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label9 = new NSTextField (new CGRect (0 + 490, t - 228, 90, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Date Of Birth"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label8 = new NSTextField (new CGRect (0 + 592, t - 158, 80, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Cell/Mobile"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label7 = new NSTextField (new CGRect (0 + 408, t - 228, 80, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Gender"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label6 = new NSTextField (new CGRect (0 + 408, t - 208, 40, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Email"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label5 = new NSTextField (new CGRect (0 + 408, t - 158, 80, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Phone"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label4 = new NSTextField (new CGRect (0 + 408, t - 312, 80, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Notes"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label3 = new NSTextField (new CGRect (0 + 536, t - 392, 106, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered = false,
        StringValue=ModLocal.GetLocalString("Consultations"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Image1 = new NSImageView (new CGRect (0 + 4, t - 4, 72, 72));
      Label2 = new NSTextField (new CGRect (0 + 296, t - 8, 48, 16)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),
        Editable=false,BackgroundColor=NSColor.Clear, Bordered=false, StringValue=ModLocal.GetLocalString("Order By"),
        Hidden=true};
      Label1 = new NSTextField (new CGRect (0 + 210, t - 0, 80, 16)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12),
        Editable=false, BackgroundColor=NSColor.Clear, Bordered=false, StringValue=ModLocal.GetLocalString("Search for"),
        Hidden=true};
      Button1 = new NSButton (new CGRect (0 + 150, t - 16, 70, 24)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12),
        Title=ModLocal.GetLocalString("Search")};

      Label12 = new NSTextField (new CGRect (0 + 592, t - 228, 64, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Number"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};

      Label13 = new NSTextField (new CGRect (0 + 408, t - 290, 72, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Occupation"),
        Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};

      Label14 = new NSTextField (new CGRect (0 + 32, t - 312, 70, 18)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Diagnosis"), Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12)};

      txtSSID = new NSTextField (new CGRect (0 + 592, t - 252, 100, 24)) { StringValue = "", Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12)};
      txtOccupation = new NSTextField (new CGRect (0 + 480, t - 290, 277, 24)) { StringValue = "", Font = NSFont.FromFontName(ModDeclare.sDefaultFont,12)};
      txtDiag1 = new NSTextField (new CGRect (0 + 32, t - 362, 340, 50)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), StringValue=""};
      txtDiag2 = new NSTextField (new CGRect (0 + 32, t - 412, 340, 50)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), StringValue=""};
      txtDiag3 = new NSTextField (new CGRect (0 + 32, t - 462, 340, 50)) {Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12), StringValue=""};

      // The date-of-birth picker shows year, month and day with a stepper and starts at today; its
      // Activated event recomputes the age field and marks the record changed.
      UcDate1 = new NSDatePicker (new CGRect (0 + 490, t - 252, 96, 24)) {DatePickerMode = NSDatePickerMode.Single,
            DatePickerStyle = NSDatePickerStyle.TextFieldAndStepper, DatePickerElements = NSDatePickerElementFlags.YearMonthDay,
            DateValue = (NSDate)System.DateTime.Today };
      Label15 = new NSTextField (new CGRect (0 + 408, t-2, 80, 16)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Last Name"), Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label16 = new NSTextField (new CGRect (0 + 508, t-2, 72, 16)) {Editable=false,BackgroundColor=NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("First Name"), Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};
      Label17 = new NSTextField (new CGRect (0 + 588, t-2, 72, 16)) {Editable =false,BackgroundColor = NSColor.Clear, Bordered=false,
        StringValue=ModLocal.GetLocalString("Title"), Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)};

      ContentView.AddSubview (btnPrint);
    ContentView.AddSubview (Label15);
      ContentView.AddSubview (Label16);
      ContentView.AddSubview (Label17);
      ContentView.AddSubview (txtDiag3);
      ContentView.AddSubview (txtDiag2);
      ContentView.AddSubview (txtDiag1);
      ContentView.AddSubview (Label14);
      ContentView.AddSubview (txtOccupation);
      ContentView.AddSubview (Label13);
      ContentView.AddSubview (txtSSID);
      ContentView.AddSubview (Label12);

      ContentView.AddSubview (txtFirstName);
      ContentView.AddSubview (txtAddressLine1);
      ContentView.AddSubview (txtAddressLine2);
      ContentView.AddSubview (txtzip);
      ContentView.AddSubview (txtCountry);
      ContentView.AddSubview (txtOtherName);
      ContentView.AddSubview (txtLastName);
      ContentView.AddSubview (txtID);

      ContentView.AddSubview (txtCity);
      ContentView.AddSubview (txtMobile);
      ContentView.AddSubview (txtAge);
      ContentView.AddSubview (txtEmail);
      ContentView.AddSubview (txtPhone);
      ContentView.AddSubview (txtNotes);
      ContentView.AddSubview (textSearch);
      ContentView.AddSubview (Label11);
      ContentView.AddSubview (Label10);
      ContentView.AddSubview (Label8);
      ContentView.AddSubview (Label7);
      ContentView.AddSubview (Label6);
      ContentView.AddSubview (Label5);
      ContentView.AddSubview (Label4);
      ContentView.AddSubview (Label3);
      ContentView.AddSubview (Label2);
      ContentView.AddSubview (Label1);
      ContentView.AddSubview (Label9);
      ContentView.AddSubview (UcDate1);

      ContentView.AddSubview (btnSavePatient);
      ContentView.AddSubview (Button1);
      ContentView.AddSubview (Image1);
      ContentView.AddSubview (cmbSex);
      ContentView.AddSubview (btnDeleteConsultation);
      ContentView.AddSubview (btnPrintHistory);
      ContentView.AddSubview (btnEditConsultation); 
      ContentView.AddSubview (btnNewConsultation);
      ContentView.AddSubview (btnDeletePatient);
      ContentView.AddSubview (btnCreateNewPatient);        
      ContentView.AddSubview (optID);
      ContentView.AddSubview (optName);
      ContentView.AddSubview (scrPatient);
      ContentView.AddSubview (scrConsultation);


      // Event wiring follows: each button maps to its handler, a double click on a consultation
      // row opens it for editing, and every editable field plus the gender combo sets
      // RecordChanged when changed, with phone and mobile filtering their text first.
      this.Title = ModLocal.GetLocalString("Cases & Visits Dialog");
      // events
      btnCreateNewPatient.Activated += BtnCreateNewPatient_Click;
      btnDeleteConsultation.Activated += BtnDeleteConsultation_Click;
      btnDeletePatient.Activated += BtnDeletePatient_Click;
      btnEditConsultation.Activated += BtnEditConsultation_Click;
      btnNewConsultation.Activated += BtnNewConsultation_Click;
      Image1.Activated += this.Image1_ClickEvent;
      lvConsultation.DoubleClick += this.LvConsultation_DblClick;
      textSearch.Activated += TextSearch_KeyUp;
      Button1.Activated += this.Button1_Activated;
      btnPrintHistory.Activated += BtnPrintHistory_Activated;
      btnSavePatient.Activated += BtnSavePatient_Click;
      UcDate1.Activated += UcDate1_ValueChanged;
      btnPrint.Activated += BtnPrint_Click;

      // textChanged events

      txtMobile.Changed += TxtMobile_TextChanged;
      txtPhone.Changed += TxtPhone_TextChanged;
      txtFirstName.Changed += Textboxchanged;
      txtLastName.Changed += Textboxchanged;
      txtOtherName.Changed += Textboxchanged;
      txtAddressLine1.Changed += Textboxchanged;
      txtAddressLine2.Changed += Textboxchanged;
      txtCity.Changed += Textboxchanged;
      txtSSID.Changed += Textboxchanged;
      txtEmail.Changed += Textboxchanged;
      txtNotes.Changed += Textboxchanged;
      txtDiag3.Changed += Textboxchanged;
      txtDiag2.Changed += Textboxchanged;
      txtDiag1.Changed += Textboxchanged;
      txtCountry.Changed += Textboxchanged;
      txtOccupation.Changed += Textboxchanged;
      txtzip.Changed += Textboxchanged;
      cmbSex.Changed += Textboxchanged;

      // FrmMain_Load reloads the patients, may restore a saved patient and visit, and otherwise
      // selects the first patient.
      FrmMain_Load();

      // A second guard: if loading left nothing selected while patients exist, the first row is
      // selected, so a patient is selected whenever the list is not empty.
      if (dsNames.Patients.Count > 0 && lvPatient.SelectedRowCount == 0)
      {
        lvPatient.SelectRow(0, true);
      }


      // Localised text is applied once more at the end, after every control and title exists.
      ModMain.SetLocalText(this);
    }
    /// <summary>
    /// Builds a history report for the selected patient as rich text: personal details and
    /// diagnoses from the form fields, then one block per consultation from the database. The
    /// personal part is read from the on-screen fields, so unsaved edits appear in the report,
    /// while consultation data comes from the stored rows. The finished document is saved as
    /// History.rtf under the documents path and handed to ModMain2.ShowPatientHistory with this
    /// window.
    /// </summary>
    private void BtnPrintHistory_Activated(System.Object sender, System.EventArgs e)
    {
      DataView dv;
      int i;
      int j;
      SqliteConnection cnPrint=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
      // The join goes through the [athena active patient] link table, pairing each patient with
      // each linked consultation, so every row carries both patient and visit columns.
      String sQuery = "SELECT Patient.*, Consultation.* FROM Consultation INNER JOIN (Patient INNER JOIN [athena active patient] ON Patient.[unique id] = [athena active patient].[patient id]) ON Consultation.[Unique Id] = [athena active patient].[consultation id];";
      dv = ModGlobal.FillDataView(sQuery, cnPrint);
      // The view is filtered to the selected patient's ID and sorted by visit date and time, so
      // numbering starts at 1 with the oldest visit. With no selection nothing is printed.
      if (lvPatient.SelectedRow < 0)
        return;
      dv.RowFilter = "[Unique ID] = "+ dsNames.Patients[(int)lvPatient.SelectedRow].ID.ToString();
      dv.Sort = "[Date], [Time]";
      // j fixes the first consultation printed; it stays 0, so every filtered row is included and
      // the numbering starts at 1.
      j = 0;
      try
      {
        NRichTextView rtbScreenText = new NRichTextView();
        FrmTxtViewController frmTxt = new FrmTxtViewController();
        NRichTextView rtbHistory = new NRichTextView();
				// Clearing the sections and then adding one guarantees that Sections[0] is a fresh
				// empty section, which every block below is appended to.
				rtbHistory.Content.Sections.Clear();
        rtbHistory.Document.Content.Sections.Add(new NSection());
        NSection section = rtbHistory.Document.Content.Sections[0];
				NParagraph paragraph;
        string sValue;
        string sText="";
        string sPrompt = "";
				paragraph = new NParagraph(ModLocal.GetLocalString("Personal information").ToUpper());
				section.Blocks.Add(paragraph);
        // Fifteen label-and-value lines, one per case of the switch, each written as a paragraph
        // of prompt, tab and value. Case 5 has an empty prompt, so the second address line prints
        // under the first without its own label.
        for (i=0; i<15;i++)
        {
          switch (i)
          {
            case 0:
              sPrompt = ModLocal.GetLocalString("ID");
              sText=txtSSID.StringValue;
              break;
            
            case 1:
              sPrompt = ModLocal.GetLocalString("First name");
              sText=txtFirstName.StringValue;
              break;

            case 2:
              sPrompt = ModLocal.GetLocalString("Last name");
              sText=txtLastName.StringValue;
              break;

            case 3:
              sPrompt = ModLocal.GetLocalString("Title");
              sText=txtOtherName.StringValue;
              break;

            case 4:
              sPrompt = ModLocal.GetLocalString("Address");
              sText=txtAddressLine1.StringValue;
              break;

            case 5:
              sPrompt = "";
              sText=txtAddressLine2.StringValue;
              break;

            case 6:
              sPrompt = ModLocal.GetLocalString("City");
              sText=txtCity.StringValue;
              break;

            case 7:
              sPrompt = ModLocal.GetLocalString("Postcode");
              sText=txtzip.StringValue;
              break;

            case 8:
              sPrompt = ModLocal.GetLocalString("Country");
              sText = txtCountry.StringValue;
              break;

            case 9:
              sPrompt = ModLocal.GetLocalString("Phone");
              sText = txtPhone.StringValue;
              break;

            case 10:
              sPrompt = ModLocal.GetLocalString("Mobile/Cell");
              sText = txtMobile.StringValue;
              break;

            case 11:
              sPrompt = ModLocal.GetLocalString("Email");
              sText = txtEmail.StringValue;
              break;

            case 12:
              sPrompt = ModLocal.GetLocalString("Gender");
              sText = cmbSex.StringValue;
              break;

            case 13:
              sPrompt = ModLocal.GetLocalString("Date of Birth");
              // The picker value is cast to DateTime and converted to local time before formatting
              // as day-month-year, the same conversion SaveRecord applies before storing it.
              sText = ((DateTime)UcDate1.DateValue).ToLocalTime().ToString("dd-MM-yyyy");
              break;

            case 14:
              sPrompt = ModLocal.GetLocalString("Occupation");
              sText = txtOccupation.StringValue;
              break;
          }
          paragraph = new NParagraph(sPrompt + "\t" + sText);
				section.Blocks.Add(paragraph);
        }

        // print diagnoses
        paragraph = new NParagraph(ModLocal.GetLocalString("Diagnosis"));
        section.Blocks.Add(paragraph);
        // The first diagnosis line is always printed, even when empty; the second and third are
        // added only when they hold text.
        paragraph = new NParagraph(txtDiag1.StringValue);
        section.Blocks.Add(paragraph);
        sValue = txtDiag2.StringValue;
        if (sValue.Length>0)
        {
          paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);
        }
        sValue = txtDiag3.StringValue;
        if (sValue.Length>0)
        {
          paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);
        }
                
        paragraph = new NParagraph(ModLocal.GetLocalString("Notes"));
        section.Blocks.Add(paragraph);
        paragraph = new NParagraph(txtNotes.StringValue + "\r\n");
        section.Blocks.Add(paragraph);
        paragraph = new NParagraph(ModLocal.GetLocalString("Consultations").ToUpper());
        section.Blocks.Add(paragraph);

        NSection nxtSection;
        string sFile;
        // One block per visit, in date and time order. The heading number is l + 1, so the third
        // filtered row is titled with 3.
        for (int l=j; l<dv.Count;l++)
        {
          paragraph = new NParagraph(ModLocal.GetLocalString("Consultation") + " " + (l + 1).ToString() + "\r\n");
          section.Blocks.Add(paragraph);

          sValue = dv[l]["Date"].ToString();
          sValue = sValue + " " + dv[l]["Time"].ToString();
          paragraph = new NParagraph(ModLocal.GetLocalString("Date") + "\t" + sValue);
          section.Blocks.Add(paragraph);
          paragraph = new NParagraph(ModLocal.GetLocalString("Remedies"));
          section.Blocks.Add(paragraph);
          // Each remedy line joins the remedy, potency and frequency columns with ": ", passing
          // potency and frequency through localisation; three such slots are read, using the " 2"
          // and " 3" column suffixes for the second and third.
          sValue = dv[l]["Rx prescribed"].ToString() + ": " + ModLocal.GetLocalString(dv[l]["Potency"].ToString()) + ": " + ModLocal.GetLocalString(dv[l]["Frequency"].ToString());
          if (sValue.Length > 2)
          {
            paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);
          }
          sValue = dv[l]["Rx prescribed 2"].ToString() + ": " + ModLocal.GetLocalString(dv[l]["Potency 2"].ToString()) + ": " + ModLocal.GetLocalString(dv[l]["Frequency 2"].ToString());
          if (sValue.Length > 2)
          {
            paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);
          }
          sValue = dv[l]["Rx prescribed 3"].ToString() + ": " + ModLocal.GetLocalString(dv[l]["Potency 3"].ToString()) + ": " + ModLocal.GetLocalString(dv[l]["Frequency 3"].ToString());
          if (sValue.Length>2)
          {
            paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);
          }
          paragraph = new NParagraph(ModLocal.GetLocalString("Case Notes"));
          section.Blocks.Add(paragraph);
          // The Case Notes column holds a file path. If the file exists, its rich text is loaded
          // into a scratch view and every block of every section is deep-cloned into the report,
          // followed by a blank paragraph. A load failure prints a message with the path, and a
          // missing file prints the path text itself.
          sFile = dv[l]["Case Notes"].ToString();
          if (System.IO.File.Exists(sFile))
          {
            try
            {
              rtbScreenText.LoadFromFile(sFile);
							for (int k=0; k<=rtbScreenText.Document.Content.Sections.Count-1; k++)
							{

                nxtSection = rtbScreenText.Document.Content.Sections[k];
                for (int m=0; m<nxtSection.Blocks.Count; m++)
                  section.Blocks.Add((NBlock)nxtSection.Blocks[m].DeepClone());

			
              }
              paragraph = new NParagraph();
          section.Blocks.Add(paragraph);
            }
            catch
            {
              paragraph = new NParagraph(ModLocal.GetLocalString("Unable to load file: ") + sFile);
              section.Blocks.Add(paragraph);
            }
          }
          else
          {
            paragraph = new NParagraph(sFile);
          section.Blocks.Add(paragraph);
          }

          // Wellbeing, Confidence and Fee values go through GetLocalString just like their labels;
          // the fee line closes each visit's block.
          sValue = ModLocal.GetLocalString("Wellbeing") + ": " + ModLocal.GetLocalString(dv[l]["Wellbeing"].ToString());
          paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);

          sValue = ModLocal.GetLocalString("Confidence") + ": " + ModLocal.GetLocalString(dv[l]["Confidence"].ToString());
          paragraph = new NParagraph(sValue);
          section.Blocks.Add(paragraph);

          sValue=ModLocal.GetLocalString("Fee") + ": " + ModLocal.GetLocalString(dv[l]["Fee"].ToString());
          paragraph = new NParagraph(sValue + "\r\n");
          section.Blocks.Add(paragraph);
        }

        rtbHistory.HRuler.Visibility = Nevron.Nov.UI.ENVisibility.Collapsed;
        rtbHistory.VRuler.Visibility = Nevron.Nov.UI.ENVisibility.Collapsed;
        rtbHistory.Content.FontSize = 14.0;
        rtbHistory.Content.ZoomFactor = 1.0;
        // The report is written to the same file name in the documents folder on every run, and
        // that path is what the history viewer receives.
        String sFileName = ModDeclare.sDocPath + "History.rtf";
        rtbHistory.SaveToFile(sFileName, new Nevron.Nov.Text.Formats.NRtfTextFormat());
        ModMain2.ShowPatientHistory(sFileName,this);
      }
      catch (Exception ex)
      {
        string sErr = ex.Message;
      }

    }

    private void SetupDatePickerControl(NSDatePickerStyle pickerStyle)
    {
      CGRect frame = new CGRect(10, 10, 295, 154);
      if (UcDate1 == null)
        UcDate1 = new NSDatePicker(frame);

      UcDate1.DatePickerStyle = pickerStyle;
      UcDate1.DrawsBackground = true;

      UcDate1.Bordered = false;
      UcDate1.Bezeled = true;
      UcDate1.Enabled = true;
      UcDate1.DateValue = (NSDate)DateTime.Now;


      UcDate1.NeedsDisplay = true;
      UcDate1.WeakDelegate = this;
      UcDate1.Action = new ObjCRuntime.Selector("datePickerAction:");
    }




    /// <summary>
    /// Reads the last name, first name and ID of every patient, ordered by upper-cased last name
    /// and then lower-cased first name so letter case does not affect the order, and builds a new
    /// dsNames with a new PatientsDelegate. Because the list object is replaced, any row index or
    /// Patient reference taken earlier refers to the old list. The command and adapter are kept in
    /// the shared ModDeclare fields.
    /// </summary>
    private void LoadPatient()
			{

      SqliteConnection cn=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
      ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT [Last name], [First name], [Unique id] as ID from patient order by Upper([Last name]), Lower([First name])", cn);
      DataTable dt = new DataTable("patients");
      ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
      // Fill opens the connection itself when it is closed and closes it again afterwards, so no
      // explicit Open is needed here.
      ModDeclare.SQLiteDataAdapter1.Fill(dt);
      // Setup a view to edit data

      DataView dv = new DataView(dt);
      dsNames = new PatientDataSource ();
      Patient patient;
      foreach (DataRowView dr in dv)
      {
        patient = new Patient(dr["Last name"].ToString(), dr["First name"].ToString(), Convert.ToInt32(dr["ID"]));
        dsNames.Patients.Add(patient);
      }
			// Assigning the new data source and delegate replaces whatever the previous load
			// attached.
			lvPatient.DataSource = dsNames;
			lvPatient.Delegate = new PatientsDelegate(dsNames);
		}

    /// <summary>
    /// Runs a non-query command on a new connection to cases.db. The finally block closes the
    /// connection and disposes the command whether or not the statement succeeds, so the command
    /// belongs to this method once passed in; any exception still reaches the caller, which handles
    /// it in its own catch block.
    /// </summary>
    private void ExecuteWithParameters(SqliteCommand command)
    {
      SqliteConnection cnParam = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
      try
      {
        command.Connection = cnParam;
        cnParam.Open();
        command.ExecuteNonQuery();
      }
      finally
      {
        cnParam.Close();
        command.Dispose();
      }
    }

    /// <summary>
    /// Writes the form fields back to the selected patient's row with one UPDATE. Each field adds a
    /// "column=value, " clause, using a parameter when it has text and Null when it is empty, and
    /// the date-of-birth clause comes last with no comma, so the SET list always ends cleanly
    /// before WHERE. Two fields differ: an empty first name adds no clause and keeps the stored
    /// value, and an email is written only when it contains both "@" and ".". Errors are shown as a
    /// message.
    /// </summary>
    internal void SaveRecord()
    {
      try
      {
        StringBuilder sb = new StringBuilder();             
        SqliteCommand cmdSave = new SqliteCommand();

        // Only rows with a positive ID are updated; otherwise nothing is written and no message is
        // shown.
        if (dsNames.Patients[(int)lvPatient.SelectedRow].ID > 0)
        {
          sb.Append("UPDATE Patient SET ");
          if (txtFirstName.StringValue.Length > 0)
          {
            sb.Append("[first name]=@FirstName, ");
            cmdSave.Parameters.AddWithValue("@FirstName", txtFirstName.StringValue);
            // The in-memory list entry is updated along with the parameter, so the list matches
            // what is written.
            dsNames.Patients[(int)lvPatient.SelectedRow].FirstName = txtFirstName.StringValue;
          }
          if (txtOtherName.StringValue.Length > 0)
          {
            sb.Append("[other names]=@OtherNames, ");
            cmdSave.Parameters.AddWithValue("@OtherNames", txtOtherName.StringValue);
          }
          else
          {
            sb.Append("[other names]=Null, ");
          }
          if (txtAddressLine1.StringValue.Length > 0)
          {
            sb.Append("[address 1]=@Address1, ");
            cmdSave.Parameters.AddWithValue("@Address1", txtAddressLine1.StringValue);
          }
          else
          {
            sb.Append("[address 1]=Null, ");
          }
          if (txtAddressLine2.StringValue.Length > 0)
          {
            sb.Append("[address 2]=@Address2, ");
            cmdSave.Parameters.AddWithValue("@Address2", txtAddressLine2.StringValue);
          }
          else
          {
            sb.Append("[address 2]=Null, ");
          }

          if (txtCity.StringValue.Length > 0)
          {
            sb.Append("city=@City, ");
            cmdSave.Parameters.AddWithValue("@City", txtCity.StringValue);
          }
          else
          {
            sb.Append("[city]=Null, ");
          }
          if (txtzip.StringValue.Length > 0)
          {
            sb.Append("zip=@Zip, ");
            cmdSave.Parameters.AddWithValue("@Zip", txtzip.StringValue);
          }
          else
          {
            sb.Append("[zip]=Null, ");
          }
          if (txtCountry.StringValue.Length > 0)
          {
            sb.Append("country=@Country, ");
            cmdSave.Parameters.AddWithValue("@Country", txtCountry.StringValue);
          }
          else
          {
            sb.Append("[country]=Null, ");
          }
          if (cmbSex.StringValue.Length > 0)
          {
            sb.Append("sex=@Sex, ");
            // Only the first character of the combo text is stored, e.g. "Female" is saved as "F";
            // with localised entries it is the first letter of the translated word.
            cmdSave.Parameters.AddWithValue("@Sex", cmbSex.StringValue.Substring(0, 1));
          }
          else
          {
            sb.Append("[sex]=Null, ");
          }
          if (txtPhone.StringValue.Length > 0)
          {
            sb.Append("phone=@Phone, ");
            cmdSave.Parameters.AddWithValue("@Phone", txtPhone.StringValue);
          }
          else
          {
            sb.Append("[phone]=Null, ");
          }
          if (txtMobile.StringValue.Length > 0)
          {
            sb.Append("[cell/mobile]=@Mobile, ");
            cmdSave.Parameters.AddWithValue("@Mobile", txtMobile.StringValue);
          }
          else
          {
            sb.Append("[cell/mobile]=Null, ");
          }
          if (txtNotes.StringValue.Length > 0)
          {
            sb.Append("notes=@Notes, ");
            cmdSave.Parameters.AddWithValue("@Notes", txtNotes.StringValue);
          }
          else
          {
            sb.Append("[notes]=Null, ");
          }
          if (txtOccupation.StringValue.Length > 0)
          {
            sb.Append("Occupation=@Occupation, ");
            cmdSave.Parameters.AddWithValue("@Occupation", txtOccupation.StringValue);
          }
          else
          {
            sb.Append("[Occupation]=Null, ");
          }
          if (txtSSID.StringValue.Length > 0)
          {
            sb.Append("SSID=@SSID, ");
            // Double quotes in the SSID and the diagnosis fields are replaced with single quotes
            // before binding.
            cmdSave.Parameters.AddWithValue("@SSID", txtSSID.StringValue.Replace('"', '\''));
          }
          else
          {
            sb.Append("[SSID]=Null, ");
          }
          if (txtDiag1.StringValue.Length > 0)
          {
            sb.Append("Diagnosis1=@Diagnosis1, ");
            cmdSave.Parameters.AddWithValue("@Diagnosis1", txtDiag1.StringValue.Replace('"', '\''));
          }
          else
          {
            sb.Append("[Diagnosis1]=Null, ");
          }
          if (txtDiag2.StringValue.Length > 0)
          {
            sb.Append("Diagnosis2=@Diagnosis2, ");
            cmdSave.Parameters.AddWithValue("@Diagnosis2", txtDiag2.StringValue.Replace('"', '\''));
          }
          else
          {
            sb.Append("[Diagnosis2]=Null, ");
          }
          if (txtDiag3.StringValue.Length > 0)
          {
            sb.Append("Diagnosis3=@Diagnosis3, ");
            cmdSave.Parameters.AddWithValue("@Diagnosis3", txtDiag3.StringValue.Replace('"', '\''));
          }
          else
          {
            sb.Append("[Diagnosis3]=Null, ");
          }
          if (txtEmail.StringValue.Length > 0)
          {
            // IndexOf + 1 > 0 is true when the character is found at any position. A value with
            // "@" but no "." adds no email clause at all, so the stored email is left as it was
            // rather than cleared.
            if ((txtEmail.StringValue.IndexOf("@", 0) + 1) > 0 &&
              (txtEmail.StringValue.IndexOf(".", 0) + 1) > 0)
            {
              sb.Append("email=@Email, ");
              cmdSave.Parameters.AddWithValue("@Email", txtEmail.StringValue);
            }
          }
          else
          {
            sb.Append("[email]=Null, ");
          }
          // The last name is tested after trimming, so a name made only of spaces is saved as
          // Null; when it is kept, the untrimmed text is stored.
          if (txtLastName.StringValue.Trim().Length > 0)
          {
            sb.Append("[last name]=@LastName, ");
            cmdSave.Parameters.AddWithValue("@LastName", txtLastName.StringValue);
            dsNames.Patients[(int)lvPatient.SelectedRow].LastName = txtLastName.StringValue;
          }
          else
          {
            sb.Append("[last name]=Null, ");
          }

          // The date of birth is converted to local time and written as a yyyy-MM-dd literal, and
          // the patient ID is appended as the WHERE key.
          DateTime dDate = ((DateTime)UcDate1.DateValue).ToLocalTime();
          sb.Append("[date of birth]='" + dDate.ToString("yyyy-MM-dd") + "'");
          sb.Append(" WHERE [Unique Id]=" + dsNames.Patients[(int)lvPatient.SelectedRow].ID);

          cmdSave.CommandText = sb.ToString();
          ExecuteWithParameters(cmdSave);
        }
      }
      catch (Exception ex)
      {
        ModMain.ShowMessage(ex.Message + " (in Save Record function)");
      }

    }

    /// <summary>
    /// Opens the new-patient window modally; the using block disposes the controller afterwards.
    /// When it reports a patient added, the list is reloaded and the row whose ID equals
    /// ModDeclare.NewPatientID is selected, because the sorted reload gives the new record no fixed
    /// position. If no ID matches, nothing is selected.
    /// </summary>
    private void BtnCreateNewPatient_Click(System.Object sender, System.EventArgs e)
    {
      try
      {
        using (frmNewPatientController newPatient = new frmNewPatientController())
        {
          NSApplication.SharedApplication.RunModalForWindow (newPatient.Window);
          if (newPatient.IsAdded)
          {
            LoadPatient();
            var i = 0;
            for (i = 0; i <= dsNames.Patients.Count - 1; i++)
            {
              if (dsNames.Patients[i].ID.CompareTo(ModDeclare.NewPatientID) == 0)
              {
                lvPatient.SelectRow(i, true);
                break;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        ModMain.ShowMessage(ex.Message + " (in Create New Patient function)");
      }
    }

      /// <summary>
      /// Asks for confirmation showing the visit date, deletes the selected consultation by its ID,
      /// then rebuilds dsConsult from ModGlobal.GetConsultationsDesc for the selected patient and
      /// selects the first row without extending the selection. An empty list or a "No" reply
      /// changes nothing.
      /// </summary>
      private void BtnDeleteConsultation_Click (System.Object eventSender,System.EventArgs eventArgs)
      {

      try
      {
        if (lvConsultation.RowCount > 0)
        {
          if (AskMessageYN(ModLocal.GetLocalString("Are you sure you want to delete") + " " + dsConsult.Consults[(int)lvConsultation.SelectedRow].AppDate.ToString() + " " + ModLocal.GetLocalString("from database") + "?",ModLocal.GetLocalString("Delete consultation")) == (int)NSAlertButtonReturn.First)
          {
            SqliteConnection cnDelConsult=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
            ModGlobal.ExecuteNonQuery("delete from consultation where [unique id]=" + dsConsult.Consults[(int)lvConsultation.SelectedRow].ID.ToString(), cnDelConsult);

            DataView dv = ModGlobal.GetConsultationsDesc(dsNames.Patients[(int)lvPatient.SelectedRow].ID);
            dsConsult = new ConsultDataSource();
            Consultation consult;
            var  ltConsultation = new System.Collections.Generic.List<Consultation>();
            foreach (DataRowView dr in dv)
            {
              // The date text is split on "-": three parts give year, month and day, while any
              // other count keeps only the first part as the year and uses 1 January. A yyyy-MM-dd
              // string therefore becomes that day at midnight UTC.
              string[] s = dr["date"].ToString().Split('-');
              DateTime date;
              if (s.GetLength(0) == 3)
              {
                date = new DateTime(Convert.ToInt32(s[0]), Convert.ToInt32(s[1]), Convert.ToInt32(s[2]), 0, 0, 0, DateTimeKind.Utc);
              }
              else
              {
                date = new DateTime(Convert.ToInt32(s[0]), 1, 1, 0, 0, 0, DateTimeKind.Utc);
              }
              // Each Consultation takes the date as an NSDate plus remedy, potency and ID; the
              // same rebuild loop runs again after the edit and new-consultation windows close.
              consult = new Consultation((NSDate)date, dr["Remedy"].ToString(), dr["Potency"].ToString(),
                                        Convert.ToInt32(dr["ID"]));
              ltConsultation.Add(consult);
            }
            dsConsult.Consults.AddRange(ltConsultation);
            lvConsultation.DataSource = dsConsult;
            lvConsultation.Delegate = new ConsultsDelegate(dsConsult);
            if (lvConsultation.RowCount > 0)
            {
              lvConsultation.SelectRow(0, false);
            }

          }
        }
      }
      catch (Exception ex)
      {
        ModMain.ShowMessage(ex.Message + " (in Delete Consutation function)");
      }
    }

    /// <summary>
    /// After confirmation with the patient's name in upper case, deletes the consultations listed
    /// for this patient in [athena active patient], then the patient row itself, reloads the list
    /// and selects the first patient if any remain.
    /// </summary>
    private void BtnDeletePatient_Click(System.Object eventSender, System.EventArgs eventArgs)
			{
      try
      {

        if (lvPatient.RowCount > 0)
        {
          if (AskMessageYN(ModLocal.GetLocalString("Are you sure you want to delete") +
            " " + dsNames.Patients[(int)lvPatient.SelectedRow].FirstName.ToUpper() + " " + dsNames.Patients[(int)lvPatient.SelectedRow].LastName.ToUpper() +
            " " + ModLocal.GetLocalString("from database"), ModLocal.GetLocalString("Delete patient")) == (int)NSAlertButtonReturn.First)
          {

            SqliteConnection cnDelPat=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
            ModGlobal.ExecuteNonQuery("DELETE FROM Consultation where [unique id] IN (Select [Consultation id] from [athena active patient] where [patient id]=" + dsNames.Patients[(int)lvPatient.SelectedRow].ID.ToString() + ");", cnDelPat);
            ModGlobal.ExecuteNonQuery("delete from patient where [unique id]=" + dsNames.Patients[(int)lvPatient.SelectedRow].ID.ToString(), cnDelPat);

            LoadPatient();
            if (lvPatient.RowCount > 0)
            {
              lvPatient.SelectRow(0, true);
            }
          }
        }
        else if (lvPatient.RowCount == 0)
        {
          ClearWindow();
        }
      }
      catch (Exception ex)
      {
        ModMain.ShowMessage(ex.Message + " (in Delete Patient function)");
      }
    }

    /// <summary>
    /// Blanks every detail field, resets the date of birth to today, detaches the consultation
    /// table's data source and clears the image; RecordChanged is not touched here.
    /// </summary>
    internal void ClearWindow()
    {
      txtFirstName.StringValue = "";
      txtLastName.StringValue = "";
      txtID.StringValue = "";
      txtOtherName.StringValue = "";
      txtzip.StringValue="";
      txtCity.StringValue = "";
      txtSSID.StringValue = "";
      txtPhone.StringValue = "";
      txtNotes.StringValue = "";
      txtEmail.StringValue = "";
      txtMobile.StringValue = "";
      txtCountry.StringValue = "";
      txtOccupation.StringValue = "";
      txtAddressLine1.StringValue = "";
      txtAddressLine2.StringValue = "";
      txtDiag3.StringValue = "";
      txtDiag2.StringValue = "";
      txtDiag1.StringValue = "";
      cmbSex.StringValue = "";
      UcDate1.DateValue = (NSDate)System.DateTime.Today;
      txtAge.StringValue = "";
      lvConsultation.DataSource = null;
			Image1.Image = null;
		}

    /// <summary>
    /// Shows a modal alert with sValue as the main message and sHeader as the informative text,
    /// with Yes added first and No second, and returns the button code from RunModal. If building
    /// or running the alert throws, the error is logged under "frmPatientsController" and -1 is
    /// returned, which matches neither button.
    /// </summary>
    internal nint AskMessageYN(string sValue, string sHeader)
    {
      try
      {
        
        NSAlert osAlert = new NSAlert(){InformativeText = sHeader,MessageText = sValue};
				osAlert.AddButton(ModLocal.GetLocalString("Yes"));
				osAlert.AddButton (ModLocal.GetLocalString("No"));
				return osAlert.RunModal();
      }
      catch (Exception ex)
      {
        ModMain2.WriteLog(ex.Message, "frmPatientsController");
        return -1;
      }
    }
    /// <summary>
    /// Called before a consultation window opens. It clears RecordChanged and returns true on every
    /// path, so the prompt only decides whether SaveRecord runs first.
    /// </summary>
    internal bool CheckSave()
    {
      // With no patient selected there is no record to save, so pending edits are not offered
      // for saving here.
      if (lvPatient.SelectedRowCount == 0)
      {
        RecordChanged = false;
      }
      if (RecordChanged)
      {
        nint lReply = 0;
        lReply = AskMessageYN(ModLocal.GetLocalString("Patient Record Changed. Do you want to save it?"),ModLocal.GetLocalString("Patient Record"));
        // AskMessageYN returns the NSAlert button code: 1000 is the first button added ("Yes") and
        // 1001 the second ("No"). Here "Yes" saves the record and continues; "No", or a failed
        // alert (-1), carries on without saving, as the patient list's own prompt does.
        if (lReply == (int)NSAlertButtonReturn.First)
        {
          SaveRecord();
        }
      }
      RecordChanged = false;
      return true;
    }


    /// <summary>
    /// Opens the selected consultation for editing in a modal window. The controller receives the
    /// patient's ID, the consultation's ID and the patient's full name before the modal run;
    /// afterwards the consultation list is rebuilt and the row whose ID equals the controller's
    /// CurrentID is selected again.
    /// </summary>
    private void BtnEditConsultation_Click(System.Object sender, System.EventArgs e)
    {
      // The guards run in order: a patient must be selected, pending patient edits are offered for
      // saving, and only then is a selected consultation required.
      if (lvPatient.SelectedRowCount == 0)
        return;
      if (!CheckSave() )
        return;     

      if (lvConsultation.SelectedRowCount == 0)
        return;

			if (lvConsultation.RowCount > 0)
      {
        // A new controller is made for each edit; its window's name field, Repertorise button and
        // RecordChanged flag are set before the modal run.
        frmCVConsultationController frmCVConsult = new frmCVConsultationController();
        frmCVConsult.fM = this;
				frmCVConsult.IsNewEntry = false;
				frmCVConsult.PatientID = dsNames.Patients[(int)lvPatient.SelectedRow].ID;
				frmCVConsult.CurrentID = dsConsult.Consults[(int)lvConsultation.SelectedRow].ID;
				frmCVConsult.Window.textName.StringValue = dsNames.Patients[(int)lvPatient.SelectedRow].FirstName + " " + dsNames.Patients[(int)lvPatient.SelectedRow].LastName;
				frmCVConsult.Window.btnRepertorise.Enabled=true;
				frmCVConsult.Window.RecordChanged = false;
        NSApplication.SharedApplication.RunModalForWindow(frmCVConsult.Window);

        // When bClose has been set during the modal run, this window closes and the modal session
        // is stopped before any refresh, and the method returns.
        if (bClose)
        {
          Close();
          NSApplication.SharedApplication.StopModal();
          GC.Collect();
          return;
        }

        // choose the last item entered
        DataView dv = ModGlobal.GetConsultationsDesc(frmCVConsult.PatientID);
        dsConsult = new ConsultDataSource();
        Consultation consult;
		    var lsCnsults = new System.Collections.Generic.List<Consultation>();
		    foreach (DataRowView dr in dv)
		      {
            string[] s = dr["date"].ToString().Split('-');
            DateTime date;
            if (s.GetLength(0) == 3)
            {
              date = new DateTime(Convert.ToInt32(s[0]), Convert.ToInt32(s[1]), Convert.ToInt32(s[2]), 0, 0, 0, DateTimeKind.Utc);
            }
            else
            {
              date = new DateTime(Convert.ToInt32(s[0]), 1, 1, 0, 0, 0, DateTimeKind.Utc);
            }
            consult = new Consultation((NSDate)date, dr["Remedy"].ToString(), dr["Potency"].ToString(),
                                      Convert.ToInt32(dr["ID"]));
            lsCnsults.Add(consult);
          }
			    dsConsult.Consults.AddRange(lsCnsults);
		    lvConsultation.DataSource = dsConsult;
		    lvConsultation.Delegate = new ConsultsDelegate(dsConsult);

        // Reselecting by ID is needed because the rebuilt list is a new object, and the edited
        // visit may sit at a different row.
        var i = 0;
        for (i = 0; i <= lvConsultation.RowCount - 1; i++)
        {
          if (dsConsult.Consults[i].ID == frmCVConsult.CurrentID)
          {
            lvConsultation.SelectRow(i, true);
            break;
          }
        }

				// Brings the selected patient row back into view after the modal window.
				lvPatient.ScrollRowToVisible(lvPatient.SelectedRow);
			}
		}

		
		/// <summary>
		/// Opens a new consultation for the selected patient. First the last row of the
		/// consultation list is selected; if that consultation has a repertorisation file that
		/// still exists, the user may copy it to a new .cdt file, whose path is passed to the
		/// controller as sRepFile. After the modal run the consultation list is rebuilt and its
		/// first row selected.
		/// </summary>
		private void BtnNewConsultation_Click (System.Object eventSender, System.EventArgs eventArgs)
    {


      // A patient must be selected, and pending patient edits are offered for saving before the
      // new visit is opened.
      if (lvPatient.SelectedRowCount == 0)
        return;
      if (!CheckSave() )
        return;  
      
      if (lvPatient.RowCount > 0)
      {
        frmCVConsultationController frmCVconsult = new frmCVConsultationController();

        SqliteConnection cnNewConsult=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
        // The last row is taken as the source of rubrics to copy; the selection is replaced, not
        // extended.
        lvConsultation.SelectRow(lvConsultation.RowCount-1, false);


        if (lvConsultation.SelectedRowCount > 0)
        {

          string q = "select * from Consultation where [unique id]=";
          // The selected row's ID is used to fetch the full consultation record so its
          // repertorisation file column can be read.
          var i = dsConsult.Consults[(int)lvConsultation.SelectedRow].ID;
          DataView dv = ModGlobal.FillDataView(q + i.ToString(), cnNewConsult);
          if (dv.Count > 0)
          {
            // The copy is offered only when the column is not NULL, not empty and names a file
            // that exists.
            if (!Convert.IsDBNull(dv[0]["Repertorisation File Name"]) && Convert.ToString(dv[0]["Repertorisation File Name"]).Length > 0)
            {
              if (File.Exists(dv[0]["Repertorisation File Name"].ToString()))
              {
                if (AskMessageYN(ModLocal.GetLocalString("Do you want your previous consultation rubrics copied to this consultation?"), ModLocal.GetLocalString("New consultation")) == (int)NSAlertButtonReturn.First)
                {
                  String sFile = null;
                  String sFilename = null;
                  sFile = dv[0]["Repertorisation File Name"].ToString();
                  sFilename = Path.GetDirectoryName(sFile) + System.IO.Path.DirectorySeparatorChar;
                  if (!(sFilename.EndsWith( System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.CurrentCultureIgnoreCase)))
                  {
                    sFilename = sFilename + System.IO.Path.DirectorySeparatorChar;
                  }
                  // The copy goes in the source file's folder, named from the patient ID, a dot,
                  // first and last name, a dot and today's date as dd.MM.yyyy. If that .cdt name
                  // is taken, a counter goes before the extension: for ID 42 the tries are
                  // 42.<first> <last>.<date>.cdt, then the same with 1 before .cdt, then 2, until
                  // a free name is found.
                  sFilename = sFilename + dsNames.Patients[(int)lvPatient.SelectedRow].ID + "." + dsNames.Patients[(int)lvPatient.SelectedRow].FirstName + " " + dsNames.Patients[(int)lvPatient.SelectedRow].LastName + "." + System.DateTime.Today.ToString("dd.MM.yyyy");
                  String sText = "";
                  int i2 = 0;
                  while (File.Exists(sFilename + sText + ".cdt"))
                  {
                    i2 = i2 + 1;
                    sText = i2.ToString();
                  }
                  sFilename = sFilename + sText + ".cdt";
                  File.Copy(sFile, sFilename, true);
                  frmCVconsult.sRepFile = sFilename;
                }
              }
            }
          }  
          ((ModDeclare.SQLiteDataAdapter1)).Dispose();
          ((ModDeclare.SQLiteCommand1)).Dispose();
          
        }

				// IsNewEntry marks the window as creating a consultation; no CurrentID is set,
				// unlike the edit path.
				frmCVconsult.fM = this;
				frmCVconsult.IsNewEntry = true;
				frmCVconsult.PatientID = dsNames.Patients[(int)lvPatient.SelectedRow].ID;

				frmCVconsult.Window.textName.StringValue = dsNames.Patients[(int)lvPatient.SelectedRow].FirstName + " " + dsNames.Patients[(int)lvPatient.SelectedRow].LastName;
				frmCVconsult.Window.btnRepertorise.Enabled=true;
	NSApplication.SharedApplication.RunModalForWindow (frmCVconsult.Window);

        // As in the edit path, a set bClose stops the modal session and closes this window without
        // refreshing.
        if (bClose)
        {
          NSApplication.SharedApplication.StopModal();
          Close();
          return;
        }

        // The list is rebuilt from the database so the new visit appears; row 0 is then selected
        // rather than a row found by ID.
        DataView dv2 = ModGlobal.GetConsultationsDesc(frmCVconsult.PatientID);
        Consultation consult;
		    var lsng = new System.Collections.Generic.List<Consultation>();
		    dsConsult = new ConsultDataSource();
		    foreach (DataRowView dr in dv2)
			    {
            string[] s = dr["date"].ToString().Split('-');
            DateTime date;
            if (s.GetLength(0) == 3)
            {
              date = new DateTime(Convert.ToInt32(s[0]), Convert.ToInt32(s[1]), Convert.ToInt32(s[2]), 0, 0, 0, DateTimeKind.Utc);
            }
            else
            {
              date = new DateTime(Convert.ToInt32(s[0]), 1, 1, 0, 0, 0, DateTimeKind.Utc);
            }
            consult = new Consultation((NSDate)date, dr["Remedy"].ToString(), dr["Potency"].ToString(),
                                      Convert.ToInt32(dr["ID"]));
            lsng.Add(consult);
          }
			    dsConsult.Consults.AddRange(lsng);
		    lvConsultation.DataSource = dsConsult;
		    lvConsultation.Delegate = new ConsultsDelegate(dsConsult);

        if (lvConsultation.RowCount > 0)
        {
          lvConsultation.SelectRow(0, true);
        }
			}
		}
		private void DateOfBirth_Change(System.Object sender, System.EventArgs e)
		{
      txtAge.StringValue = TestAge(UcDate1.DateValue, NSDate.Now);
			RecordChanged = true;
		}

		/// <summary>
		/// Loads the patient list and then restores state left in the [Current Patient] table. If a
		/// row is there, its repertorisation file name is written onto the consultation it names,
		/// the matching patient is selected, the matching consultation is selected and opened for
		/// editing, and the table is emptied. Without a pending row the first patient is selected.
		/// Errors are shown as a message.
		/// </summary>
		internal void FrmMain_Load()
    {
      try
      {

        ModMain.SetLocalText(this);

        LoadPatient();
        //'this looks in the current patient table to see if any files were loaded from another software and restores that state 
        SqliteConnection cnLoad=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
        DataView dv = ModGlobal.FillDataView("SELECT * FROM [Current Patient];", cnLoad);
        if (dv.Count > 0)
        {
          String s = null;
          var n=new nint();
          
          if (!Convert.IsDBNull(dv[0]["Rep File Name"]))
          {
            // A NULL Rep File Name skips this update, but the patient and visit are still selected
            // below.
            s = "UPDATE Consultation SET [Repertorisation File Name]=@RepFile WHERE [Unique Id]=@VisitID";
            SqliteCommand cmdRep = new SqliteCommand(s);
            cmdRep.Parameters.AddWithValue("@RepFile", dv[0]["Rep File Name"].ToString());
            cmdRep.Parameters.AddWithValue("@VisitID", dv[0]["Visit Unique ID"].ToString());
            try
            {
              // error trap added due to the parameters being too long
              ExecuteWithParameters(cmdRep);
            }
            catch 
            {
              ModMain.ShowMessage(ModLocal.GetLocalString("The case name and location may be too long to save.  Try a shorter name or another, shorter location."));
            }
          }
          n = 0;
          // Each list entry's ID is compared with Patient Unique ID; the loop stops at the first
          // match.
          for (n = 0; n < lvPatient.RowCount; n++)
          {
            if (dsNames.Patients[(int)n].ID == Convert.ToInt32(dv[0]["Patient Unique ID"]))
            {
              lvPatient.SelectRow(n, true);
              break;
            }
          }
          n = 0;
          // The visit search scans dsConsult as it stands after the patient selection, and opening
          // the visit goes through BtnEditConsultation_Click, including its save prompt and the
          // refresh that follows.
          for (n = 0; n < lvConsultation.RowCount; n++)
          {
            if (dsConsult.Consults[(int)n].ID == Convert.ToInt32(dv[0]["Visit Unique ID"]))
            {
              lvConsultation.SelectRow((int)n, true);
              BtnEditConsultation_Click(new Object(), new EventArgs());
              break;
            }
          }
          // Deleting every row from [Current patient] consumes the pending state, so the restore
          // does not repeat on the next load unless the table is filled again.
          ModGlobal.ExecuteNonQuery("Delete from [Current patient]", cnLoad);
        }
        else if (lvPatient.RowCount > 0 && lvPatient.SelectedRowCount == 0)
        {
          lvPatient.SelectRow(0, true);
        }
        dv.Dispose();  

      }
      catch (Exception ex)
      {
        ModMain.ShowMessage(ex.Message + " (in Form Load function)");
      }

      // This runs after the try block, so the selected patient is scrolled into view even when
      // loading stopped part way.
      if (lvPatient.SelectedRow > -1)
      {
				lvPatient.ScrollRowToVisible(lvPatient.SelectedRow);
      }
      
    }

		private void Image1_ClickEvent (System.Object eventSender, System.EventArgs eventArgs)
		{
			if (!string.IsNullOrEmpty(Image1.Tag.ToString())) {
			}
		}


		/// <summary>
		/// A double click on a consultation row runs the same path as the View/Edit button.
		/// </summary>
		private void LvConsultation_DblClick (System.Object eventSender, System.EventArgs eventArgs)
		{
			lvConsultation.Tag = 1;
			BtnEditConsultation_Click(new Object(), new EventArgs());
		}
    
    /// <summary>
    /// When the released key has code 53 the window is closed: PerformClose goes through the normal
    /// close path, which lets the window delegate respond, and Close follows.
    /// </summary>
    public override void  KeyUp(AppKit.NSEvent theEvent)
    {
      if (theEvent.KeyCode == 53)
      {
        // close the window
        this.PerformClose(new NSObject());
        this.Close();
      }
    }
    
    private void LvPatient_ColumnClick1(System.Object sender, System.EventArgs e)
    {}
    
    private void LvPatient_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {}
    
    private void OptID_CheckedChanged(System.Object sender, System.EventArgs e)
    {}
    
    private void OptName_CheckedChanged(System.Object sender, System.EventArgs e)
    {}
    
		private void TextSearch_KeyUp(System.Object sender, System.EventArgs e)
		{
		}


    private void LvConsultation_ColumnClick(System.Object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Loads last name, first name, ID and SSID for every patient ordered by last name, and
		/// hands that view, with this window, to the search window, which runs modally; bStart is
		/// set before it opens.
		/// </summary>
		private void Button1_Activated(System.Object sender, System.EventArgs e)
    {
      DataView dv;
      string q = "Select [Last Name],[First Name],[unique id], ssid from patient";
      q = q + " ORDER BY [Last Name] asc;";
			SqliteConnection cnSearch=new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
      dv = ModGlobal.FillDataView(q, cnSearch);
      frmCVSearchController oFrm = new frmCVSearchController();
      oFrm.bStart = true;
			oFrm.dv = dv;
			oFrm.fM = this;
			NSApplication.SharedApplication.RunModalForWindow (oFrm.Window);
		}

		private void BtnSavePatient_Click(System.Object sender, System.EventArgs e)
		{
			// Saving needs exactly one selected row; otherwise the user is told to use the create
			// button, since this path only updates existing records.
			if (lvPatient.SelectedRowCount == 1) {
				var i = (int)lvPatient.SelectedRow;
				var savedID = dsNames.Patients[i].ID;
				SaveRecord();
				RecordChanged = false;
				// These assignments are overwritten at once, because LoadPatient builds a new list
				// from the database. The selection is then restored by patient ID, since the saved
				// last name can change the sort order.
				dsNames.Patients[(int)i].LastName = txtLastName.StringValue;
				dsNames.Patients[(int)i].FirstName = txtFirstName.StringValue;
        LoadPatient();
				for (i = 0; i < dsNames.Patients.Count; i++)
				{
					if (dsNames.Patients[i].ID == savedID)
					{
						lvPatient.SelectRow(i, true);
						break;
					}
				}
			} else {
				ModMain.ShowMessage(ModLocal.GetLocalString("Use 'Create new Patient' to add a new patient"));
			}
		}
		
		/// <summary>
		/// Recomputes the age text from the picked date of birth against the current time and marks
		/// the record changed.
		/// </summary>
		private void UcDate1_ValueChanged(System.Object sender, System.EventArgs e)
		{
      txtAge.StringValue = this.TestAge(UcDate1.DateValue, NSDate.Now);
			RecordChanged = true;
		}
    /// <summary>
    /// Returns the age as text: the month count from Simulate.DateDiff with a month interval
    /// between the two dates, divided by 12. Both NSDate values are cast to DateTime first.
    /// </summary>
    internal string TestAge (Foundation.NSDate dDOB, Foundation.NSDate dTest)
    {
      return (Simulate.DateDiff(Simulate.DateInterval.Month, (DateTime)dDOB, (DateTime)dTest) / 12).ToString();
		}

		private void FrmCVMain_KeyDown(System.Object sender, System.EventArgs e)
    {
		}

    /// <summary>
    /// Shows the page-layout panel with a portrait NSPrintInfo; only when it returns 1 is a print
    /// operation created from a PrintPatientDoc view of this window and run with the settings
    /// chosen in the panel.
    /// </summary>
    private void BtnPrint_Click(System.Object sender, System.EventArgs e)
    {
      NSPageLayout layout = new NSPageLayout();
      NSPrintInfo pInfo = new NSPrintInfo() { Orientation = NSPrintingOrientation.Portrait };

      if (layout.RunModalWithPrintInfo(pInfo) == 1)
      {
        var print = NSPrintOperation.FromView(new PrintPatientDoc(this));
        print.PrintInfo = pInfo;
        print.RunOperation();
      }
    }

		private void PrintDocument1_BeginPrint(System.Object sender, System.EventArgs e)
    {
		}
    
		/// <summary>
		/// Filters the mobile text through ModGlobal.ValidateTextBox with
		/// filterDigitwithSpacewithHyphen, then marks the record changed.
		/// </summary>
		private void TxtMobile_TextChanged(System.Object sender, System.EventArgs es)
		{
      ModGlobal.ValidateTextBox(txtMobile, ModGlobal.FilterCriteria.filterDigitwithSpacewithHyphen);
			RecordChanged = true;
		}

		/// <summary>
		/// The phone field gets the same filter as the mobile field before the record is marked
		/// changed.
		/// </summary>
		private void TxtPhone_TextChanged(System.Object sender, System.EventArgs es)
		{
      ModGlobal.ValidateTextBox(txtPhone, ModGlobal.FilterCriteria.filterDigitwithSpacewithHyphen);
			RecordChanged = true;
		}

    /// <summary>
    /// Shared handler for the other text fields and the gender combo; any change marks the record
    /// as unsaved, so CheckSave will offer to save it.
    /// </summary>
    private void Textboxchanged(System.Object eventSender, System.EventArgs es)
    {
      //RecordChanged from textbox

        RecordChanged = true;
    }

		private void FrmCVMain_VisibleChanged(System.Object sender, System.EventArgs e)
		{
		}
	}
}
