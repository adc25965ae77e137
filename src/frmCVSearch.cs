/*
 * Patient search window laid out in code, with a text field, four radio buttons that choose the
 * field to search, and Search and Close buttons. Search sorts the controller's DataView by the
 * chosen column, looks up the typed value, and selects and scrolls to the matching patient in the
 * FrmPatients list. Close saves the chosen category to the settings file, and AwakeFromNib reads
 * it back to decide which radio starts checked.
 */
using System;
using GalroVex;
using System.Data;
using AppKit;
using Foundation;
using CoreGraphics;

namespace GalroVex {
	[Register ("frmCVSearch")]
	public class frmCVSearch : NSWindow
	{
		
		NSBox GroupBox1;
		NSButton RadioButton4;
		NSButton RadioButton3;
		NSButton RadioButton2;
		NSButton RadioButton1;
		NSButton Button1;
		NSButton Button2;
		NSTextField TextBox1;

		
		#region "Windows Form Designer generated code "
		public frmCVSearch (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public frmCVSearch (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Delegate = new PatFrmDelegate ();
			// Cocoa puts the origin at the bottom left, so controls sit at fixed offsets below
			// CurrentY; with a 230-point frame CurrentY is 204 and the buttons land at y 32.
			nfloat CurrentY = Frame.Height - 26;
			GroupBox1 = new NSBox ();
			RadioButton4 = new NSButton ();
			RadioButton3 = new NSButton ();
			RadioButton2 = new NSButton ();
			RadioButton1 = new NSButton ();
			Button1 = new NSButton ();
			Button2 = new NSButton ();
			TextBox1 = new NSTextField ();

			CGRect tmpBox = new CGRect (8, CurrentY - 88, 184, 24);
			tmpBox = new CGRect (4, CurrentY - 144, 200, 140);
			GroupBox1 = new NSBox (tmpBox) { Title = ModLocal.GetLocalString ("Search for") };
			
			// Radio frames are relative to the group box and rise by 24 points each, so Number is
			// lowest and Unique ID is on top.
			tmpBox = new CGRect (8, 8, 184, 24);
			RadioButton4 = new NSButton (tmpBox);
			RadioButton4.SetButtonType (NSButtonType.Radio);
			RadioButton4.IntValue = 0;
			RadioButton4.Title = ModLocal.GetLocalString ("Number");
			RadioButton4.Activated += RadioClick;

			tmpBox = new CGRect (8, 32, 184, 24);
			RadioButton3 = new NSButton (tmpBox);
			RadioButton3.SetButtonType (NSButtonType.Radio);
			RadioButton3.IntValue = 0;
			RadioButton3.Title = ModLocal.GetLocalString ("First name");
			RadioButton3.Activated += RadioClick;

			tmpBox = new CGRect (8, 56, 184, 24);
			RadioButton2 = new NSButton (tmpBox);
			RadioButton2.SetButtonType (NSButtonType.Radio);
			RadioButton2.IntValue = 0;
			RadioButton2.Title = ModLocal.GetLocalString ("Last name");
			RadioButton2.Activated += RadioClick;

			tmpBox = new CGRect (8, 80, 184, 24);
			RadioButton1 = new NSButton (tmpBox);
			RadioButton1.SetButtonType (NSButtonType.Radio);
			RadioButton1.IntValue = 0;
			RadioButton1.Title = ModLocal.GetLocalString ("Unique ID"); 
			RadioButton1.Activated += RadioClick;


			GroupBox1.AddSubview (RadioButton4);
			GroupBox1.AddSubview (RadioButton3);
			GroupBox1.AddSubview (RadioButton2);
			GroupBox1.AddSubview (RadioButton1);

			tmpBox = new CGRect (10, CurrentY - 172, 80, 24);
			Button1 = new NSButton (tmpBox);
			Button1.Title = ModLocal.GetLocalString ("Search");
			Button1.Activated += Button1_Click;
			


			tmpBox = new CGRect (110, CurrentY - 172, 80, 24);
			Button2 = new NSButton (tmpBox);
			Button2.Title = ModLocal.GetLocalString ("Close");
			Button2.Activated += Button2_Click;

			
			tmpBox = new CGRect (4, CurrentY - 24, 200, 20);
			TextBox1 = new NSTextField (tmpBox);
			TextBox1.StringValue = "";

			ContentView.AddSubview (GroupBox1);
			ContentView.AddSubview (TextBox1);
			ContentView.AddSubview (Button1);
			ContentView.AddSubview (Button2);


			frmSearch_Load ();
			ModMain.SetLocalText (this);

		}
		
		private void frmSearch_Load()
		{
			ModMain.SetLocalText (this);
			// The stored index 0 to 3 maps to Unique ID, Last name, First name and Number, the
			// same order SearchDataView uses; any other value leaves every radio unchecked.
			int index = ModMain.GetIntValue ("Search category", 0);
			switch (index) {
				case 0:
					RadioButton1.IntValue = 1;
					break;
				
				case 1:
					RadioButton2.IntValue = 1;
					break;
				
				case 2:
					RadioButton3.IntValue = 1;
					break;
				
				case 3:
					RadioButton4.IntValue = 1;
					break;
				
			}
		}
		
		private void FrmSearch_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		#endregion

		/// <summary>
		/// Passes the index of the checked radio; with none checked no search runs.
		/// </summary>
		private void Button1_Click (object sender, EventArgs e) {
			if (RadioButton1.IntValue == 1) {
					SearchDataView (0);
				} else if (RadioButton2.IntValue == 1) {
					SearchDataView (1);
				} else if (RadioButton3.IntValue == 1) {
					SearchDataView (2);
				} else if (RadioButton4.IntValue == 1) {
					SearchDataView (3);
				}
		}


		private void Button2_Click (object sender, EventArgs e) {
			// Falls back to 0, Unique ID, when no radio is checked, so the next load checks Unique
			// ID.
			int SearchCategory = 0;
			
			if (RadioButton1.IntValue == 1) {
					SearchCategory = 0;
				} else if (RadioButton2.IntValue == 1) {
					SearchCategory = 1;
				} else if (RadioButton3.IntValue == 1) {
					SearchCategory = 2;
				} else if (RadioButton4.IntValue == 1) {
					SearchCategory = 3;
				}
			ModMain.SetIntValue ("Settings", "Search category", SearchCategory, ModDeclare.sIniFile);
			Close ();
		}
		
		/// <summary>
		/// Clears all four before checking the sender so exactly one radio stays on, which both
		/// button handlers rely on when they test the radios in order.
		/// </summary>
		void RadioClick (object sender, EventArgs e) {
			RadioButton1.IntValue = 0;
			RadioButton2.IntValue = 0;
			RadioButton3.IntValue = 0;
			RadioButton4.IntValue = 0;
			((NSButton)sender).IntValue = 1;
		}
		
		internal void SearchDataView (int index)
		{
			// The cast throws unless a frmCVSearchController owns the window; with an empty view
			// drResults stays null and only the not-found message appears.
			frmCVSearchController _WindowController = (frmCVSearchController) WindowController;
			DataRowView[] drResults = null;
			if (_WindowController.dv.Count > 0) {
				// DataView.FindRows matches against the sort key, so the column chosen here
				// decides what the typed text is compared with; index 3, labelled Number, searches
				// "ssid".
				switch (index) {
					//Unique ID
					case 0:
						_WindowController.dv.Sort = "unique id";
						if (!Simulate.IsNumeric (TextBox1.StringValue)) {
							ModMain.ShowMessage (ModLocal.GetLocalString ("Sought value should be a number."));
							return;
						}
						break;
						
					//Last name
					case 1:
						_WindowController.dv.Sort = "last name";
						break;
						
					//First name
					case 2:
						_WindowController.dv.Sort = "first name";
						break;
						
					//SSID
					case 3:
						_WindowController.dv.Sort = "ssid";
						break;
						
				}
				
				drResults = _WindowController.dv.FindRows (TextBox1.StringValue);
				
			}
			
			if ((drResults != null)) {
				// Only the first matching row is used: its "unique id" is compared with the ID of
				// each patient, in list order.
				if (drResults.GetLength (0) > 0) {
					for (int x = 0; x < _WindowController.fM.lvPatient.RowCount; x++) {
						if (_WindowController.fM.dsNames.Patients [x].ID == Convert.ToInt32 (drResults [0] ["unique id"])) {
							try {
								// Deselects rows one at a time until nothing is selected; any
								// exception here is ignored so the new selection still happens.
								while (_WindowController.fM.lvPatient.SelectedRowCount > 0) {
									if (_WindowController.fM.lvPatient.SelectedRow > -1) {
										_WindowController.fM.lvPatient.DeselectRow (_WindowController.fM.lvPatient.SelectedRow);
									}
								}
							} catch (System.Exception excep) {
								string xxx = excep.Message;
							}

							// With the old selection cleared, extending the selection leaves only
							// row x selected; the method returns with the search window still
							// open.
							_WindowController.fM.lvPatient.SelectRow (x, true);
							_WindowController.fM.lvPatient.ScrollRowToVisible (x);
							
							return;
							
						}
						
					}
					
					// Reached when no list row carries the found ID; a single result closes the
					// window, and in every case the not-found message below is then shown.
					if (drResults.GetLength (0) == 1) {
						Close ();
						
					}
					
				}
				
			}
			ModMain.ShowMessage (ModLocal.GetLocalString ("No patent record found."));
		}
		
	}


	[Register ("frmCVSearchController")]
	public class  frmCVSearchController : NSWindowController
	{
		internal bool bStart;
		/// <summary>
		/// SearchDataView sorts this view by "unique id", "last name", "first name" or "ssid"; fM
		/// supplies the list whose row x is matched with dsNames.Patients[x].
		/// </summary>
		internal DataView dv;
		internal FrmPatients fM;
		
		public frmCVSearchController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmCVSearchController (NSCoder coder) : base (coder)
		{
		}

		public frmCVSearchController () : base ("frmCVSearch")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		}

		new public frmCVSearch Window {
			get { return (frmCVSearch)base.Window; }
		}


	} }
