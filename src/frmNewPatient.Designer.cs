using System;
using System.Drawing;
using AppKit;
using Foundation;
using CoreGraphics;
using Nevron.Nov.Layout;
using Nevron.Nov.Mac;
using Nevron.Nov.UI;

using Nevron.Nov;
using Nevron.Nov.Dom;
using Nevron.Nov.Widgets;



namespace GalroVex
{
	[global::Foundation.Register("frmNewPatient")]
	public class FrmNewPatient : NSWindow
	{
		internal NSTextField txtID;
		internal NSTextField txtFirstName;
		internal NSTextField txtAddressLine1;
		internal NSTextField txtAddressLine2;
		internal NSTextField txtZip;
		internal NSTextField txtCountry;
		internal NSTextField txtOtherName;
		internal NSTextField txtLastName;
		internal NSComboBox cmbSex;
		internal NSTextField txtCity;
		internal NSTextField txtMobile;
		internal NSTextField txtEmail;
		internal NSTextField txtPhone;
		internal NSTextField txtNotes;
		internal NSButton btnCancel;
		internal NSButton btnOK;
		internal NSTextField Label10;
		internal NSTextField Label14;
		internal NSTextField Label13;
		internal NSTextField Label12;
		internal NSTextField Label3;
		internal NSTextField Label2;
		internal NSTextField Label1;
		internal NSTextField Label11;
		internal NSTextField Label9;
		internal NSTextField Label8;
		internal NSTextField Label7;
		internal NSTextField Label6;
		internal NSTextField Label5;
		internal NSTextField Label4;
		internal NSTextField txtOccupation;
		internal NSTextField Label15;
		internal NSTextField txtDiagnosis1;
		internal NSTextField Label16;
		internal NSTextField txtSSID;
		internal NSTextField Label17;
		internal NSTextField txtDiagnosis2;
		internal NSTextField txtDiagnosis3;
		internal NCalendar m_Calendar;
		NSButton bCalendar;
		DateTime dtCalendar;
		NSView vw;
		#region Constructors

		// Called when created from unmanaged code
		public FrmNewPatient (nint handle) : base (handle)
		{
			
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmNewPatient (NSCoder coder) : base (coder)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{

			base.AwakeFromNib ();
			
			this.Delegate = new NewPatFrmDelegate ();

			int top = 332;

			this.txtID =  new NSTextField (new CGRect (33,top+20, 41, 24));
			this.txtID.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.txtID.Editable = false;
			this.txtID.Hidden = true;
			this.txtID.StringValue = "";


			this.txtFirstName =  new NSTextField (new CGRect (180,top+4, 140, 24));
			this.txtFirstName.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtFirstName.StringValue = "";

			this.txtAddressLine1 =  new NSTextField (new CGRect (33,top - 36, 349, 24));
			this.txtAddressLine1.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtAddressLine1.StringValue = "";

			this.txtAddressLine2 =  new NSTextField (new CGRect (33,top - 58, 349, 24));
			this.txtAddressLine2.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtAddressLine2.StringValue = "";


			this.txtZip =  new NSTextField (new CGRect (162,top - 96, 100, 24));
			this.txtZip.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtZip.StringValue = "";

			this.txtCountry =  new NSTextField (new CGRect (264,top - 96, 118, 24));
			this.txtCountry.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtCountry.StringValue = "";

			this.txtOtherName =  new NSTextField (new CGRect (326,top+4, 64, 24));
			this.txtOtherName.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtOtherName.StringValue = "";

			this.txtLastName =  new NSTextField (new CGRect (32,top+4, 140, 24));
			this.txtLastName.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtLastName.StringValue = "";


			this.cmbSex =  new NSComboBox (new CGRect (32,top - 196, 72, 26));
			this.cmbSex.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.cmbSex.UsesDataSource = false;
            this.cmbSex.Add(new NSString(ModLocal.GetLocalString("Male")));
            this.cmbSex.Add(new NSString(ModLocal.GetLocalString("Female")));

			this.txtCity =  new NSTextField (new CGRect (32,top - 96, 128, 24));
			this.txtCity.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtCity.StringValue = "";

			this.txtMobile =  new NSTextField (new CGRect (212,top - 136, 178, 24));
			this.txtMobile.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtMobile.StringValue = "";

			this.txtEmail =  new NSTextField (new CGRect (400,top+4, 352, 24));
			this.txtEmail.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtEmail.StringValue = "";

			this.txtPhone =  new NSTextField (new CGRect (32,top - 136, 178, 24));
			this.txtPhone.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtPhone.StringValue = "";

			this.txtNotes =  new NSTextField (new CGRect (400,top - 260, 349, 65));
			this.txtNotes.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.txtNotes.StringValue = "";

			this.Label10 =  new NSTextField (new CGRect (32,top + 32, 60, 16));
			this.Label10.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label10.Editable = false;
			this.Label10.BackgroundColor = BackgroundColor;
			this.Label10.Bordered = false;
			this.Label10.Hidden = true;
			this.Label10.StringValue = "ID";

			this.Label14 =  new NSTextField (new CGRect (32,top + 32, 120, 16));
			this.Label14.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label14.Editable = false;
			this.Label14.BackgroundColor = BackgroundColor;
			this.Label14.Bordered = false;
            this.Label14.StringValue = ModLocal.GetLocalString("Last Name");

			this.Label13 =  new NSTextField (new CGRect (180,top + 32, 120, 16));
			this.Label13.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label13.Editable = false;
			this.Label13.BackgroundColor = BackgroundColor;
			this.Label13.Bordered = false;
            this.Label13.StringValue = ModLocal.GetLocalString("First Name");

			this.Label12 =  new NSTextField (new CGRect (326,top + 32, 72, 16));
			this.Label12.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label12.Editable = false;
			this.Label12.BackgroundColor = BackgroundColor;
			this.Label12.Bordered = false;
            this.Label12.StringValue = ModLocal.GetLocalString("Title");

			this.Label3 =  new NSTextField (new CGRect (32,top - 72, 60, 16));
			this.Label3.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label3.Editable = false;
			this.Label3.BackgroundColor = BackgroundColor;
			this.Label3.Bordered = false;
            this.Label3.StringValue = ModLocal.GetLocalString("City");

			this.Label2 =  new NSTextField (new CGRect (162,top - 72, 80, 16));
			this.Label2.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label2.Editable = false;
			this.Label2.BackgroundColor = BackgroundColor;
			this.Label2.Bordered = false;
            this.Label2.StringValue = ModLocal.GetLocalString("Zip");

			this.Label1 =  new NSTextField (new CGRect (266,top - 72, 100, 16));
			this.Label1.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label1.Editable = false;
			this.Label1.BackgroundColor = BackgroundColor;
			this.Label1.Bordered = false;
            this.Label1.StringValue = ModLocal.GetLocalString("County/Country");

			this.Label11 =  new NSTextField (new CGRect (32,top - 12, 64, 16));
			this.Label11.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label11.Editable = false;
			this.Label11.BackgroundColor = BackgroundColor;
			this.Label11.Bordered = false;
            this.Label11.StringValue = ModLocal.GetLocalString("Address");

			this.Label9 =  new NSTextField (new CGRect (112,top - 162, 90, 16));
			this.Label9.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label9.Editable = false;
			this.Label9.BackgroundColor = BackgroundColor;
			this.Label9.Bordered = false;
            this.Label9.StringValue = ModLocal.GetLocalString("DoB");

			this.Label8 =  new NSTextField (new CGRect (204,top - 112, 80, 16));
			this.Label8.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label8.Editable = false;
			this.Label8.BackgroundColor = BackgroundColor;
			this.Label8.Bordered = false;
            this.Label8.StringValue = ModLocal.GetLocalString("Cell/Mobile");

			this.Label7 =  new NSTextField (new CGRect (32,top - 162, 80, 16));
			this.Label7.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label7.Editable = false;
			this.Label7.BackgroundColor = BackgroundColor;
			this.Label7.Bordered = false;
            this.Label7.StringValue = ModLocal.GetLocalString("Gender");

			this.Label6 =  new NSTextField (new CGRect (400,top + 32, 60, 16));
			this.Label6.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label6.Editable = false;
			this.Label6.BackgroundColor = BackgroundColor;
			this.Label6.Bordered = false;
            this.Label6.StringValue = ModLocal.GetLocalString("Email");

			this.Label5 =  new NSTextField (new CGRect (32,top - 112, 60, 16));
			this.Label5.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label5.Editable = false;
			this.Label5.BackgroundColor = BackgroundColor;
			this.Label5.Bordered = false;
            this.Label5.StringValue = ModLocal.GetLocalString("Phone");

			this.Label4 =  new NSTextField (new CGRect (400,top - 194, 80, 16));
			this.Label4.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label4.Editable = false;
			this.Label4.BackgroundColor = BackgroundColor;
			this.Label4.Bordered = false;
            this.Label4.StringValue = ModLocal.GetLocalString("Notes");

			this.txtOccupation =  new NSTextField (new CGRect (400,top - 36, 352, 24));
			this.txtOccupation.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.txtOccupation.StringValue = "";

			this.Label15 =  new NSTextField (new CGRect (400,top - 12, 80, 18));
			this.Label15.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label15.Editable = false;
			this.Label15.BackgroundColor = BackgroundColor;
			this.Label15.Bordered = false;
            this.Label15.StringValue = ModLocal.GetLocalString("Occupation");

			this.txtDiagnosis1 =  new NSTextField (new CGRect (400,top - 100, 350, 36));
			this.txtDiagnosis1.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.txtDiagnosis1.StringValue = "";

			this.Label16 =  new NSTextField (new CGRect (400,top - 62, 70, 20));
			this.Label16.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label16.Editable = false;
			this.Label16.BackgroundColor = BackgroundColor;
			this.Label16.Bordered = false;
            this.Label16.StringValue = ModLocal.GetLocalString("Diagnosis");

			this.txtDiagnosis2 =  new NSTextField (new CGRect (400,top - 136, 350, 36));
			this.txtDiagnosis2.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.txtDiagnosis2.StringValue = "";

			this.txtDiagnosis3 =  new NSTextField (new CGRect (400,top - 174, 350, 36));
			this.txtDiagnosis3.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.txtDiagnosis3.StringValue = "";

			this.txtSSID =  new NSTextField (new CGRect (290,top - 196, 92, 24));
			this.txtSSID.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.txtSSID.StringValue = "";

			this.Label17 =  new NSTextField (new CGRect (296,top - 162, 60, 16));
			this.Label17.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
			this.Label17.Editable = false;
			this.Label17.BackgroundColor = BackgroundColor;
			this.Label17.Bordered = false;
            this.Label17.StringValue = ModLocal.GetLocalString("Number");

            NWidget wview = CreateExampleContent();
            
			this.bCalendar = new NSButton(new CGRect(112, top - 196, 176, 24));
            dtCalendar = m_Calendar.CurrentDate;
            bCalendar.Title = m_Calendar.CurrentDate.ToString("dd-MMM-yyyy");
            bCalendar.Activated += DtCalendar_Activated;
            this.vw = new NSView(new CGRect(112, top - 326, 176, 155)) { Hidden = true };
            NNovWidgetHost host = new NNovWidgetHost(wview);
            host.Frame = new CGRect(0, 0, 176, 155);
            host.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            vw.AddSubview(host);
          
			this.btnCancel =  new NSButton (new CGRect (546,top - 302, 75, 25));
			this.btnCancel.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.btnCancel.Title = ModLocal.GetLocalString("Cancel");

			this.btnOK =  new NSButton (new CGRect (470,top - 302, 75, 25));
			this.btnOK.Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 12);
            this.btnOK.Title = ModLocal.GetLocalString("OK");

			var ctv = new NSView (this.ContentView.Frame);
			this.ContentView.AddSubview (ctv);
            ctv.AddSubview(this.bCalendar);
            ctv.AddSubview (this.Label17);
			ctv.AddSubview (this.Label16);
			ctv.AddSubview (this.Label15);
			ctv.AddSubview (this.txtID);
			ctv.AddSubview (this.txtLastName);
			ctv.AddSubview (this.txtFirstName);
			ctv.AddSubview (this.txtOtherName);
			ctv.AddSubview (this.txtAddressLine1);
			ctv.AddSubview (this.txtAddressLine2);
			ctv.AddSubview (this.txtCity);
			ctv.AddSubview (this.txtZip);
			ctv.AddSubview (this.txtCountry);
			ctv.AddSubview (this.txtMobile);
			ctv.AddSubview (this.txtEmail);
			ctv.AddSubview (this.txtPhone);
			ctv.AddSubview (this.txtSSID);
			ctv.AddSubview (this.txtOccupation);
			ctv.AddSubview (this.txtDiagnosis1);
			ctv.AddSubview (this.txtDiagnosis2);
			ctv.AddSubview (this.txtDiagnosis3);
			ctv.AddSubview (this.txtNotes);
			ctv.AddSubview (this.Label10);
			ctv.AddSubview (this.Label14);
			ctv.AddSubview (this.Label13);
			ctv.AddSubview (this.Label12);
			ctv.AddSubview (this.Label3);
			ctv.AddSubview (this.Label2);
			ctv.AddSubview (this.Label1);
			ctv.AddSubview (this.Label11);
			ctv.AddSubview (this.Label9);
			ctv.AddSubview (this.Label8);
			ctv.AddSubview (this.Label7);
			ctv.AddSubview (this.Label6);
			ctv.AddSubview (this.Label5);
			ctv.AddSubview (this.Label4);
			ctv.AddSubview (this.cmbSex);
			ctv.AddSubview (this.btnCancel);
			ctv.AddSubview (this.btnOK);
            ctv.AddSubview(this.vw);

            btnCancel.Activated += new EventHandler(this.BtnCancel_Click);
			btnOK.Activated += new EventHandler(this.BtnOK_Click);
			txtEmail.EditingEnded += new EventHandler(this.TxtEmail_EditingEnded);
			txtID.Activated += TxtID_TextChanged;
			txtMobile.Activated += TxtMobile_TextChanged;
			txtPhone.Activated += TxtPhone_TextChanged;
			ModMain.SetLocalText(this);
        }

        private NWidget CreateExampleContent()
        {
            var Calendar = m_Calendar = new NCalendar();

            Calendar.HorizontalPlacement = ENHorizontalPlacement.Left;
            Calendar.VerticalPlacement = ENVerticalPlacement.Top;

            m_Calendar.SelectedDateChanged += OnCalendarSelectedDateChanged;

            Calendar.TabStop = true;
            return Calendar;
        }
        void OnCalendarSelectedDateChanged(NValueChangeEventArgs args)
        {
            dtCalendar = (DateTime)args.NewValue;
            bCalendar.Title = dtCalendar.ToString("dd-MMM-yyyy");
            vw.Hidden = true;
          
        }
        void DtCalendar_Activated(object sender, EventArgs e)
        {
            vw.Hidden = !vw.Hidden;
        }
        void BtnCancel_Click( object eventSender , EventArgs eventArgs ) {
			this.Close ();
		}
		static string SqlText( string value ) {
			return value.Replace( "\"" , "\"\"" );
		}
		static string SqlLiteral( string value ) {
			return value.Replace( "'" , "''" );
		}
		void BtnOK_Click( object eventSender , EventArgs eventArgs ) {
			try {
				string SQLi = null;

				if( string.IsNullOrEmpty( txtLastName.StringValue.Trim( ' ' ) ) ) {
					ModMain.ShowMessage( ModLocal.GetLocalString( "Last Name can't be left blank." ) );
					return;
				}

				if( txtEmail.StringValue.Length > 0 ) {
					if( txtEmail.StringValue.IndexOf( "@" , 0 ) + 1 == 0 ) { // this is to test for a @ not
						ModMain.ShowMessage( ModLocal.GetLocalString( "Invalid Email ID." ) );
						return;
					}
					if( txtEmail.StringValue.IndexOf( "." , StringComparison.InvariantCulture ) == -1 ) {// this is to test for a . not
						ModMain.ShowMessage( ModLocal.GetLocalString( "Invalid Email ID." ) );
						return;
					}
				}

				string SQLSTR = "Select * from patient where [unique id]='" + SqlLiteral( txtID.StringValue ) + "';";
				var cn = new Mono.Data.Sqlite.SqliteConnection( "Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;" );
				if( ModGlobal.FillDataView( SQLSTR , cn ).Count > 0 ) {
					ModMain.ShowMessage( txtID.StringValue + " " + ModLocal.GetLocalString( "ID already exist in database." ) );
					return;
				}

				SQLi = null;

				SQLi = "INSERT INTO Patient (";
				SQLi += "[Last name], [Date of birth]";
				if( txtFirstName.StringValue.Length > 0 ) {
					SQLi += ", [first name]";
				}

				if( txtOtherName.StringValue.Length > 0 ) {
					SQLi += ", [other names]";
				}

				if( txtAddressLine1.StringValue.Length > 0 ) {
					SQLi += ", [Address 1]";
				}

				if( txtAddressLine2.StringValue.Length > 0 ) {
					SQLi += ", [Address 2]";
				}

				if( txtCity.StringValue.Length > 0 ) {
					SQLi += ", City";
				}

				if( txtZip.StringValue.Length > 0 ) {
					SQLi += ", Zip";
				}

				if( txtCountry.StringValue.Length > 0 ) {
					SQLi += ", Country";
				}

				if( cmbSex.StringValue.Length > 0 ) {
					SQLi += ", sex";
				}

				if( txtPhone.StringValue.Length > 0 ) {
					SQLi += ", Phone";
				}

				if( txtMobile.StringValue.Length > 0 ) {
					SQLi += ", [Cell/Mobile]";
				}

				if( txtEmail.StringValue.Length > 0 ) {
					SQLi += ", Email";
				}

				if( txtNotes.StringValue.Length > 0 ) {
					SQLi += ", Notes";
				}

				if( txtSSID.StringValue.Length > 0 ) {
					SQLi += ", SSID";
				}

				if( txtOccupation.StringValue.Length > 0 ) {
					SQLi += ", Occupation";
				}

				if( txtDiagnosis1.StringValue.Length > 0 ) {
					SQLi += ", Diagnosis1";
				}

				if( txtDiagnosis2.StringValue.Length > 0 ) {
					SQLi += ", Diagnosis2";
				}

				if( txtDiagnosis3.StringValue.Length > 0 ) {
					SQLi += ", Diagnosis3";
				}

				SQLi += ") VALUES (";

				SQLi = SQLi + "\"" + SqlText( txtLastName.StringValue ) + "\", ";

                DateTime dtime = dtCalendar;
                SQLi = SQLi + "'" + dtime.ToString("yyyy-MM-dd") + "'";

                if ( txtFirstName.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtFirstName.StringValue ) + "\"";
				}

				if( txtOtherName.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtOtherName.StringValue ) + "\"";
				}

				if( txtAddressLine1.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtAddressLine1.StringValue ) + "\"";
				}

				if( txtAddressLine2.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtAddressLine2.StringValue ) + "\"";
				}

				if( txtCity.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtCity.StringValue ) + "\"";
				}

				if( txtZip.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtZip.StringValue ) + "\"";
				}

				if( txtCountry.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtCountry.StringValue ) + "\"";
				}

				if( cmbSex.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( cmbSex.StringValue.Substring( 0,1 ) ) + "\"";
				}

				if( txtPhone.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtPhone.StringValue ) + "\"";
				}

				if( txtMobile.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtMobile.StringValue ) + "\"";
				}

				if( txtEmail.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtEmail.StringValue ) + "\"";
				}

				if( txtNotes.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtNotes.StringValue ) + "\"";
				}

				if( txtSSID.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtSSID.StringValue ) + "\"";
				}

				if( txtOccupation.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtOccupation.StringValue ) + "\"";
				}

				if( txtDiagnosis1.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtDiagnosis1.StringValue ) + "\"";
				}

				if( txtDiagnosis2.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtDiagnosis2.StringValue ) + "\"";
				}

				if( txtDiagnosis3.StringValue.Length > 0 ) {
					SQLi = SQLi + ", \"" + SqlText( txtDiagnosis3.StringValue ) + "\"";
				}

				SQLi += ");";

				ModGlobal.ExecuteNonQuery( SQLi , cn );
				SQLi = "select [unique id] from patient where [Last name]='" + SqlLiteral( txtLastName.StringValue ) + "' and [Date of birth]=";
                SQLi = SQLi + "'" + dtime.ToString("yyyy-MM-dd") + "' order by [unique id] desc;";
                ModDeclare.NewPatientID = Convert.ToInt32( ModGlobal.FillDataView( SQLi , cn )[0][0] );
				cn.Close();
				( ( frmNewPatientController )WindowController ).IsAdded = true;
				this.Close();
			} catch( Exception ex ) {
				ModMain.ShowMessage( ex.Message + " (in OK function)" );
			}
		}

        void TxtEmail_EditingEnded( object eventSender , EventArgs eventArgs ) {
			string s = txtEmail.StringValue;
			if( (s.IndexOf( "@" ) < 0) || ( s.LastIndexOf( "." ) < s.IndexOf( "@" ) ) ) {
				ModMain.ShowMessage( ModLocal.GetLocalString( "Invalid email ID." ) );
			}
		}
		void TxtID_TextChanged( object eventSender , EventArgs eventArgs ) {
			ModGlobal.ValidateTextBox( txtID , ModGlobal.FilterCriteria.filterdigit );
		}
		void TxtMobile_TextChanged( object eventSender , EventArgs eventArgs ) {
			ModGlobal.ValidateTextBox( txtMobile , ModGlobal.FilterCriteria.filterDigitwithSpacewithHyphen );
		}
		void TxtPhone_TextChanged( object eventSender , EventArgs eventArgs ) {
			ModGlobal.ValidateTextBox( txtPhone , ModGlobal.FilterCriteria.filterDigitwithSpacewithHyphen );
		}
	}
}
