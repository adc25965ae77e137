/*
 * UI tests for the patient records, driven through AppKit on a fresh cases.db. Each step that
 * opens a window first queues its actions with Later and then clicks the opening button. The
 * queued action cannot run at once, so it runs while that window is up; it finds the window with
 * Top, acts, and closes it, and only then does the click return. Patients wraps every test: it
 * deletes the database before and after and collects the "alert:" lines that StandIn.Shown
 * records. Answers to coming alerts are queued in StandIn.AlertAnswers, where 1000 is the first
 * button and 1001 the second, as NSAlert returns them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;
using Xunit;

namespace GalroVex.Tests
{
	public class PatientsTests
	{
		/// <summary>
		/// Picks the last visible window of type T; Last with a predicate throws when none is
		/// visible, which fails the test rather than acting on the wrong window.
		/// </summary>
		static T Top<T>() where T : NSWindow => NSApplication.SharedApplication.Windows.OfType<T>().Last(w => w.IsVisible);
		/// <summary>
		/// BeginInvokeOnMainThread only queues the action, so it waits for the main run loop to
		/// turn, which happens inside the window the next click opens.
		/// </summary>
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		/// <summary>
		/// First button with that title among the main window's toolbar subviews; throws if the
		/// title is absent.
		/// </summary>
		static NSButton Tool(string title) => Gate.Main.tb.Subviews.OfType<NSButton>().First(b => b.Title == title);
		/// <summary>
		/// Asking with makeIfNecessary true builds the row's view if it is off screen; the cast
		/// assumes every cell is an NSTextField.
		/// </summary>
		static string Cell(NSTableView t, int col, int row) => ((NSTextField)t.GetView(col, row, true)).StringValue;
		/// <summary>
		/// Only entries past index from count, so messages recorded before a session are not blamed
		/// on it.
		/// </summary>
		static List<string> Alerts(int from) => StandIn.Shown.Skip(from).Where(s => s.StartsWith("alert:")).ToList();

		// Opens the patient records from the main window's Patients button once per session on a
		// fresh cases.db, does the user's steps there and closes the window; the database goes
		// again at the end. Returns the alerts shown while the window was open.
		static List<string> Patients(params Action<FrmPatients>[] sessions)
		{
			// Touching Gate.Main makes the main window exist before its toolbar is searched below.
			_ = Gate.Main;
			string db = ModDeclare.sDocPath + "cases.db";
			// Starts each call from no database; File.Delete does nothing when the file is
			// missing.
			File.Delete(db);
			var alerts = new List<string>();
			try
			{
				foreach (Action<FrmPatients> act in sessions)
				{
					// from stays 0 if the queued action never runs, and then every alert recorded
					// so far would be counted.
					int from = 0;
					// Taking the count inside the queued action leaves out messages shown before
					// the window opened, and the finally closes the window even when act throws,
					// so the click below can return.
					Later(() => { from = StandIn.Shown.Count; FrmPatients f = Top<FrmPatients>(); try { act(f); } finally { if (f.IsVisible) f.Close(); } });
					// This click returns only after the queued action has closed the window, so
					// the alerts read next are complete.
					Tool("Patients").PerformClick(null);
					alerts.AddRange(Alerts(from));
				}
			}
			finally
			{
				File.Delete(db);
				// Removes the Patients folder under the document path together with everything in
				// it.
				Directory.Delete(ModDeclare.sDocPath + "Patients", true);
				// Drops answers a test queued but did not use, so they cannot answer an alert in a
				// later test.
				StandIn.AlertAnswers.Clear();
			}
			return alerts;
		}

		/// <summary>
		/// When born is null the new-patient calendar is left at whatever date it shows.
		/// </summary>
		static void NewPatient(FrmPatients f, string last, string first, string phone = "", DateTime? born = null)
		{
			Later(() =>
			{
				FrmNewPatient n = Top<FrmNewPatient>();
				if (born != null) n.m_Calendar.SelectedDate = born.Value;
				n.txtLastName.StringValue = last;
				n.txtFirstName.StringValue = first;
				n.txtPhone.StringValue = phone;
				// Firing the phone field's action runs its filter before OK;
				// ANewPatientNeedsALastNameAndAnEmailWithAtAndDot shows "+41 (0)22-abc 1" becoming
				// "41 022- 1".
				n.txtPhone.PerformClick(null);
				n.btnOK.PerformClick(null);
			});
			f.btnCreateNewPatient.PerformClick(null);
		}

		// Runs the steps in the consultation window that the button opens; the window closes if the
		// steps left it open.
		static void Visit(NSButton opener, Action<frmCVConsultation> act)
		{
			Later(() => { frmCVConsultation c = Top<frmCVConsultation>(); act(c); if (c.IsVisible) c.Close(); });
			opener.PerformClick(null);
		}

		/// <summary>
		/// Every visit is dated the first of month in 2024, so two calls with the same month give
		/// the same date.
		/// </summary>
		static void NewVisit(FrmPatients f, string rx, string potency, string height, int month = 3, string potency2 = "")
		{
			Visit(f.btnNewConsultation, c =>
			{
				c.UcDateCtl1.DateValue = (NSDate)new DateTime(2024, month, 1);
				c.txtRx1.StringValue = rx;
				c.cmbPotency.StringValue = potency;
				c.cmbPot2.StringValue = potency2;
				c.txtHeight.StringValue = height;
				c.btnSaveVisit.PerformClick(null);
			});
		}

		// Runs the steps with the program's clock in Tokyo (UTC+9), then gives the zone back.
		static void InTokyo(Action act)
		{
			// The main window is created before the zone changes, not under the Tokyo clock.
			_ = Gate.Main;
			string tz = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			// TimeZoneInfo caches the local zone, so the cache must be cleared after TZ changes or
			// the old zone stays in force.
			TimeZoneInfo.ClearCachedData();
			try { act(); }
			finally { Environment.SetEnvironmentVariable("TZ", tz); TimeZoneInfo.ClearCachedData(); }
		}

		[Fact]
		public void PatientsButtonOpensThePatientListOnANewDatabase()
		{
			string title = null; int rows = -1; bool made = false;
			// cases.db is checked while the window is open, so opening the records is what creates
			// it.
			var alerts = Patients(f => { title = f.Title; rows = (int)f.lvPatient.RowCount; made = File.Exists(ModDeclare.sDocPath + "cases.db"); });
			Assert.Equal("Cases & Visits Dialog", title);
			Assert.Equal(0, rows);
			Assert.True(made);
			Assert.Empty(alerts);
		}

		[Fact]
		public void ANewPatientIsCreatedListedAndSelected()
		{
			string last = null, first = null, phone = null, second = null; int rows = 0; DateTime born = default;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Zeller", "Anna", "01 234-56", new DateTime(1975, 2, 3));
				rows = (int)f.lvPatient.RowCount;
				last = Cell(f.lvPatient, 0, (int)f.lvPatient.SelectedRow);
				first = f.txtFirstName.StringValue;
				phone = f.txtPhone.StringValue;
				// Converting an NSDate gives a UTC DateTime, and ToLocalTime turns it back into
				// the day chosen; Assert.Equal on DateTime compares ticks and ignores Kind.
				born = ((DateTime)f.UcDate1.DateValue).ToLocalTime();
				// A second patient of the same last name and birth date is the one selected.
				NewPatient(f, "Zeller", "Max", "", new DateTime(1975, 2, 3));
				// The first assertion shows that the patient just created is the one selected,
				// even when an older record shares the last name and birth date.
				second = f.txtFirstName.StringValue;
			});
			Assert.Equal("Max", second);
			Assert.Equal(new DateTime(1975, 2, 3), born);
			Assert.Equal(1, rows);
			Assert.Equal("Zeller", last);
			Assert.Equal("Anna", first);
			Assert.Equal("01 234-56", phone);
			Assert.Empty(alerts);
		}

		[Fact]
		public void EditedDetailsAreSavedAndReadBack()
		{
			string city = null, email = null, sex = null, age = null, diag = null;
			DateTime dob = new DateTime(1980, 5, 1);
			var alerts = Patients(f =>
			{
				NewPatient(f, "Moreau", "Paul");
				f.txtCity.StringValue = "Lyon";
				f.txtEmail.StringValue = "paul@example.org";
				f.cmbSex.StringValue = "Male";
				f.txtDiag1.StringValue = "Headaches";
				f.UcDate1.DateValue = (NSDate)dob;
				// Firing the date control's action records the new date before the save.
				f.UcDate1.PerformClick(null);
				f.btnSavePatient.PerformClick(null);
			}, f =>
			{
				city = f.txtCity.StringValue; email = f.txtEmail.StringValue; sex = f.cmbSex.StringValue;
				age = f.txtAge.StringValue; diag = f.txtDiag1.StringValue;
			});
			Assert.Equal("Lyon", city);
			Assert.Equal("paul@example.org", email);
			Assert.Equal("Male", sex);
			Assert.Equal("Headaches", diag);
			// Age counts whole months and truncates them to years: for a birth on 1 May 1980 read
			// in March 2025, ((45 × 12) + 3 − 5) / 12 = 538 / 12 = 44.
			Assert.Equal((((DateTime.Now.Year - dob.Year) * 12 + DateTime.Now.Month - dob.Month) / 12).ToString(), age);
			Assert.Empty(alerts);
		}

		[Fact]
		public void ARenamedPatientStaysSelectedWhenTheSortOrderChanges()
		{
			string last = null, first = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewPatient(f, "Brun", "Max");
				// Row 0 is Adler; renamed Zed, it moves past Brun in the list, and the selection
				// must follow the record rather than stay on row 0.
				f.lvPatient.SelectRow(0, false);
				f.txtLastName.StringValue = "Zed";
				f.btnSavePatient.PerformClick(null);
				last = Cell(f.lvPatient, 0, (int)f.lvPatient.SelectedRow);
				first = f.txtFirstName.StringValue;
			});
			Assert.Equal("Zed", last);
			Assert.Equal("Eva", first);
			Assert.Empty(alerts);
		}

		/// <summary>
		/// In Tokyo, midnight on 3 February 1990 is 15:00 UTC on 2 February, so a save that kept
		/// only the UTC day would read back 1990-02-02.
		/// </summary>
		[Fact]
		public void ADateOfBirthIsSavedAsTheDayChosenEastOfUtc()
		{
			string dob = null;
			InTokyo(() => Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				f.UcDate1.DateValue = (NSDate)new DateTime(1990, 2, 3);
				f.UcDate1.PerformClick(null);
				f.btnSavePatient.PerformClick(null);
			}, f => dob = ((DateTime)f.UcDate1.DateValue).ToLocalTime().ToString("yyyy-MM-dd")));
			Assert.Equal("1990-02-03", dob);
		}

		[Fact]
		public void ADeletedPatientLeavesTheList()
		{
			var names = new List<string>();
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewPatient(f, "Brun", "Max");
				// Answers the delete confirmation with its first button; Brun is deleted because
				// the patient created last is the one selected.
				StandIn.AlertAnswers.Enqueue((nint)1000);
				f.btnDeletePatient.PerformClick(null);
				for (int i = 0; i < f.lvPatient.RowCount; i++) names.Add(Cell(f.lvPatient, 0, i));
			});
			Assert.Equal(new[] { "Adler" }, names);
			// The confirmation names the patient in capitals.
			Assert.Contains(alerts, a => a.Contains("BRUN"));
		}

		[Fact]
		public void SearchFindsAndSelectsThePatient()
		{
			string selected = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewPatient(f, "Brun", "Max");
				NewPatient(f, "Costa", "Rui");
				Later(() =>
				{
					frmCVSearch s = Top<frmCVSearch>();
					var views = s.ContentView.Subviews;
					((NSTextField)views.First(v => v.GetType() == typeof(NSTextField))).StringValue = "Brun";
					views.OfType<NSBox>().First().Subviews.OfType<NSButton>().First(b => b.Title == "Last name").PerformClick(null);
					views.OfType<NSButton>().First(b => b.Title == "Search").PerformClick(null);
					views.OfType<NSButton>().First(b => b.Title == "Close").PerformClick(null);
				});
				f.Button1.PerformClick(null);
				// Costa was created last, so Brun being selected shows the search moved the
				// selection.
				selected = f.txtLastName.StringValue;
			});
			Assert.Equal("Brun", selected);
			Assert.Empty(alerts);
		}

		[Fact]
		public void SelectingAPatientShowsTheirDetailsAndConsultations()
		{
			var seen = new List<string>();
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva", "0101");
				NewVisit(f, "Alph", "6c", "60");
				NewPatient(f, "Brun", "Max", "0202");
				NewVisit(f, "Borf", "30c", "70");
				NewVisit(f, "Cerv", "1m", "71", 4);
				for (int i = 0; i < 2; i++)
				{
					f.lvPatient.SelectRow(i, false);
					seen.Add(f.txtFirstName.StringValue + " " + f.txtPhone.StringValue + ": " + string.Join(", ", Enumerable.Range(0, (int)f.lvConsultation.RowCount).Select(r => Cell(f.lvConsultation, 0, r))));
				}
			});
			// Consultations list newest first, so Brun's April visit Cerv comes before the March
			// visit Borf.
			Assert.Equal(new[] { "Eva 0101: Alph", "Max 0202: Cerv, Borf" }, seen);
			Assert.Empty(alerts);
		}

		[Fact]
		public void ANewConsultationIsSavedAndListed()
		{
			string row = null; string[] stored = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c =>
				{
					c.UcDateCtl1.DateValue = (NSDate)new DateTime(2024, 5, 6);
					// Choosing the fourth remedy in the list puts "Cerv" into txtRx1, as the
					// stored values show.
					c.cmbRxPrescribed.SelectRow(3, false);
					c.cmbPotency.StringValue = "30c";
					c.cmbFrequency.StringValue = "Daily";
					c.txtWeight.StringValue = "150";
					c.btnSaveVisit.PerformClick(null);
				});
				row = string.Join(" ", Enumerable.Range(0, 3).Select(i => Cell(f.lvConsultation, i, 0)));
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c => stored = new[] { ((DateTime)c.UcDateCtl1.DateValue).ToString("yyyy-MM-dd"), c.txtRx1.StringValue, c.cmbPotency.StringValue, c.cmbFrequency.StringValue, c.txtWeight.StringValue });
			});
			// The date column shows the instant in UTC; a visit at local midnight on 6 May two
			// hours east of UTC shows "2024-05-05 22:00:00 +0000".
			Assert.Equal("Cerv 30c " + new DateTime(2024, 5, 6).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss +0000"), row);
			Assert.Equal(new[] { "2024-05-06", "Cerv", "30c", "Daily", "150" }, stored);
			Assert.Empty(alerts);
		}

		/// <summary>
		/// 10:30 in Tokyo is 01:30 UTC the same day; the date and time are read back with
		/// ToLocalTime.
		/// </summary>
		[Fact]
		public void AVisitKeepsTheDateAndTimeChosenEastOfUtc()
		{
			string stored = null;
			InTokyo(() => Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c =>
				{
					c.UcDateCtl1.DateValue = (NSDate)new DateTime(2024, 5, 6);
					c.DateTimePicker2.DateValue = (NSDate)new DateTime(2024, 5, 6, 10, 30, 0);
					c.btnSaveVisit.PerformClick(null);
				});
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c => stored = ((DateTime)c.UcDateCtl1.DateValue).ToLocalTime().ToString("yyyy-MM-dd") + " " + ((DateTime)c.DateTimePicker2.DateValue).ToLocalTime().ToString("HH:mm:ss"));
			}));
			Assert.Equal("2024-05-06 10:30:00", stored);
		}

		[Fact]
		public void ANewVisitSavedOnNextIsUpdatedByTheLaterSave()
		{
			int rows = -1;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Alph", "6c", "60", 3);
				NewVisit(f, "Borf", "200c", "61", 4);
				// Newest first, row 1 is the March visit Alph.
				f.lvConsultation.SelectRow(1, false);
				Visit(f.btnEditConsultation, c =>
				{
					// A new visit from the first one, dated today, so there is no visit after it.
					c.cmdNewConsult.PerformClick(null);
					c.txtHeight.StringValue = "62";
					// Calling TextDidChange marks the visit as changed, as typing would.
					c.txtHeight.TextDidChange(null);
					// The queued first-button answer goes to the alert that Next raises; the visit
					// saved there must be updated by the later Save, not added twice, which leaves
					// three rows.
					StandIn.AlertAnswers.Enqueue((nint)1000);
					c.btnNextVisit.PerformClick(null);
					c.txtHeight.StringValue = "63";
					c.btnSaveVisit.PerformClick(null);
					// New Visit left the notes changed; closing does not save again.
					StandIn.AlertAnswers.Enqueue((nint)1001);
				});
				rows = (int)f.lvConsultation.RowCount;
			});
			Assert.Equal(3, rows);
			Assert.Contains("alert: No Next Visit found. | ", alerts);
		}

		[Fact]
		public void AConsultationIsOpenedBrowsedAndEdited()
		{
			var seen = new List<string>(); string height = null, pot2 = null, cid = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Alph", "6c", "60", 3, "30c");
				NewVisit(f, "Borf", "200c", "61", 4);
				// Row 1 is the March visit Alph; Next moves on to the April visit Borf.
				f.lvConsultation.SelectRow(1, false);
				Visit(f.btnEditConsultation, c =>
				{
					seen.Add(c.txtRx1.StringValue + " " + c.cmbPotency.StringValue + " " + c.txtHeight.StringValue);
					c.btnNextVisit.PerformClick(null);
					seen.Add(c.txtRx1.StringValue + " " + c.cmbPotency.StringValue + " " + c.txtHeight.StringValue);
					pot2 = c.cmbPot2.StringValue; cid = c.txtCID.StringValue;
					c.txtHeight.StringValue = "65";
					c.btnSaveVisit.PerformClick(null);
				});
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c =>
				{
					// Previous from Borf and then Next lands on Borf again, reloaded from the
					// database, so the 65 saved earlier must be read back.
					c.btnPrevious.PerformClick(null);
					c.btnNextVisit.PerformClick(null);
					height = c.txtHeight.StringValue;
				});
			});
			Assert.Equal(new[] { "Alph 6c 60", "Borf 200c 61" }, seen);
			// Borf has no second potency and is the second visit saved.
			Assert.Equal("", pot2);
			Assert.Equal("2", cid);
			Assert.Equal("65", height);
			Assert.Empty(alerts);
		}

		[Fact]
		public void ADeletedConsultationLeavesTheList()
		{
			var left = new List<string>();
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Alph", "6c", "60");
				NewVisit(f, "Borf", "200c", "61");
				// Both visits fall on 1 March, so the row is found by its Rx rather than by its
				// position.
				int row = Enumerable.Range(0, 2).First(i => Cell(f.lvConsultation, 0, i) == "Borf");
				f.lvConsultation.SelectRow(row, false);
				StandIn.AlertAnswers.Enqueue((nint)1000);
				f.btnDeleteConsultation.PerformClick(null);
				for (int i = 0; i < f.lvConsultation.RowCount; i++) left.Add(Cell(f.lvConsultation, 0, i));
			});
			Assert.Equal(new[] { "Alph" }, left);
			// The confirmation shows the visit's date as its UTC instant.
			Assert.Single(alerts, a => a.Contains("Are you sure you want to delete " + new DateTime(2024, 3, 1).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss +0000") + " from database?"));
		}

		[Fact]
		public void CopyPutsTheConsultationOnTheClipboard()
		{
			string text = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Alph", "6c", "60");
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c => c.cmdCopy.PerformClick(null));
			});
			// The pasteboard is read after the window has closed and is then cleared, so the copy
			// does not outlive the test.
			text = NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text");
			NSPasteboard.GeneralPasteboard.ClearContents();
			Assert.Contains("NAME Eva Adler", text);
			Assert.Contains("Alph: 6c: ", text);
			Assert.Contains("Height: 60", text);
			Assert.Equal(new[] { "alert: Consultation copied | " }, alerts);
		}

		[Fact]
		public void TheHistoryReportHoldsThePatientsVisits()
		{
			string history = null; string title = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Borf", "200c", "61", 4);
				NewVisit(f, "Alph", "6c", "60", 3);
				// The report window is closed from the queued action; the report itself is read
				// from History.rtf, which the test deletes afterwards.
				Later(() => { var h = Top<FrmTxtView2>(); title = h.Title; h.Close(); });
				f.btnPrintHistory.PerformClick(null);
				history = File.ReadAllText(ModDeclare.sDocPath + "History.rtf");
			});
			File.Delete(ModDeclare.sDocPath + "History.rtf");
			Assert.Equal("History", title);
			Assert.Contains("Eva", history);
			Assert.Contains("Consultation 2", history);
			// Alph was added after Borf but dated a month earlier; this passes only if Alph is
			// present and comes before Borf, so the report is in date order.
			Assert.InRange(history.IndexOf("Alph: 6c"), 0, history.IndexOf("Borf: 200c"));
			Assert.Empty(alerts);
		}

		[Fact]
		public void PrintingDrawsThePatientSheetAndTheVisit()
		{
			int from = StandIn.Shown.Count;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Alph", "6c", "60");
				f.btnPrint.PerformClick(null);
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c => c.btnPrintVisit.PerformClick(null));
			});
			var prints = StandIn.Shown.Skip(from).Where(s => s.StartsWith("print:")).ToList();
			// Each print is recorded with the class name of the view printed: the patient sheet,
			// then the visit's text view.
			Assert.Equal(new[] { "print: PrintPatientDoc", "print: NSTextView" }, prints);
			Assert.Empty(alerts);
		}

		[Fact]
		public void RepertorisingFromAVisitOpensItsCaseLinkedToThePatient()
		{
			MainWindow w = Gate.Main;
			// Chapter 1201 is loaded only if Anxiety is not already in the rubric list.
			if (!w.lRubric.Any(r => r.sRubric == "Anxiety")) w.LoadData(1201);
			foreach (Rubric r in w.lRubric) r.bHighlight = r.sRubric == "Anxiety";
			// Take to CB puts the highlighted Anxiety on clipboard one, and the highlights are
			// cleared again after.
			Tool("Take to CB").PerformClick(null);
			foreach (Rubric r in w.lRubric) r.bHighlight = false;
			string cdt = Path.Combine(Gate.Home, "visit case.cdt");
			string saveDir = ModDeclare.SaveDir;
			w.SaveCase(false, cdt, true, true);
			// SaveDir is put back after the save, so the case file does not change the folder
			// later saves use.
			ModDeclare.SaveDir = saveDir;
			// Clears the main window, so the rubric and title checked later can only come from the
			// case the visit opens.
			w.Newcase(false, false);
			string title = null, saveName = null; int rubrics = 0; bool chart = false, patientsOpen = true, newEnabled = true;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c => { c.txtCaseFile.StringValue = cdt; c.btnSaveVisit.PerformClick(null); });
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c => c.btnRepertorise.PerformClick(null));
				// Repertorising from the visit closes the patient records window.
				patientsOpen = f.IsVisible;
				// Back in the patient records, the linked visit opens first.
				Later(() => Top<frmCVConsultation>().Close());
			}, f =>
			{
				// While the linked case is open, the main window's title carries the case path and
				// New is disabled.
				title = w.Title; saveName = ModDeclare.SaveFileName; newEnabled = Tool("New").Enabled;
				rubrics = ModDeclare.cClipform[0].aRubric.Length;
				chart = ModDeclare.cRepertForm.TryGetValue(0, out var rc) && rc.Window.IsVisible;
			});
			// Closes the chart windows that repertorising opened.
			foreach (var rc in ModDeclare.cRepertForm.Values) rc.Window.Close();
			File.Delete(cdt);
			Assert.False(patientsOpen);
			Assert.Equal("Main - " + cdt, title);
			Assert.Equal(cdt, saveName);
			Assert.False(newEnabled);
			Assert.Equal(1, rubrics);
			Assert.True(chart);
			// Once the records have closed, New is enabled again and the link flag is off.
			Assert.True(Tool("New").Enabled);
			Assert.False(ModDeclare.bCVLink);
			Assert.Empty(alerts);
		}

		[Fact]
		public void AfterThePatientRecordsTheToolbarsOpenAsksOnce()
		{
			Patients(f => { }, f => { });
			int from = StandIn.Shown.Count;
			Tool("Open").PerformClick(null);
			// Exactly one "open panel:" line must be recorded for a single click.
			Assert.Single(StandIn.Shown.Skip(from), s => s.StartsWith("open panel:"));
		}

		[Fact]
		public void ANewPatientNeedsALastNameAndAnEmailWithAtAndDot()
		{
			string phone = null; int rows = -1;
			var alerts = Patients(f =>
			{
				Later(() =>
				{
					FrmNewPatient n = Top<FrmNewPatient>();
					n.txtFirstName.StringValue = "Eva";
					// OK with a blank last name raises the first alert; the later two reject an
					// email without "@" and one without a dot.
					n.btnOK.PerformClick(null);
					n.txtLastName.StringValue = "Adler";
					n.txtEmail.StringValue = "eva.example.org";
					n.btnOK.PerformClick(null);
					n.txtEmail.StringValue = "eva@example";
					n.btnOK.PerformClick(null);
					n.txtPhone.StringValue = "+41 (0)22-abc 1";
					n.txtPhone.PerformClick(null);
					phone = n.txtPhone.StringValue;
					// Cancel leaves the list with no new patient.
					n.btnCancel.PerformClick(null);
				});
				f.btnCreateNewPatient.PerformClick(null);
				rows = (int)f.lvPatient.RowCount;
			});
			Assert.Equal(new[] { "alert: Last Name can't be left blank. | ", "alert: Invalid Email ID. | ", "alert: Invalid Email ID. | " }, alerts);
			Assert.Equal("41 022- 1", phone);
			Assert.Equal(0, rows);
		}

		[Fact]
		public void SearchWantsANumberForAnIdAndSaysWhenNothingIsFound()
		{
			string selected = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Later(() =>
				{
					var v = Top<frmCVSearch>().ContentView.Subviews;
					NSTextField text = (NSTextField)v.First(x => x.GetType() == typeof(NSTextField));
					NSButton search = v.OfType<NSButton>().First(b => b.Title == "Search");
					// A Unique ID search rejects "Adler" as not a number and finds nothing for 7,
					// and the selection stays on Adler.
					v.OfType<NSBox>().First().Subviews.OfType<NSButton>().First(b => b.Title == "Unique ID").PerformClick(null);
					text.StringValue = "Adler";
					search.PerformClick(null);
					text.StringValue = "7";
					search.PerformClick(null);
					v.OfType<NSButton>().First(b => b.Title == "Close").PerformClick(null);
				});
				f.Button1.PerformClick(null);
				selected = f.txtLastName.StringValue;
			});
			Assert.Equal(new[] { "alert: Sought value should be a number. | ", "alert: No patent record found. | " }, alerts);
			Assert.Equal("Adler", selected);
		}

		[Fact]
		public void MovingToAnotherPatientOffersToSaveAChangedRecord()
		{
			string dob = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewPatient(f, "Brun", "Max");
				f.UcDate1.DateValue = (NSDate)new DateTime(1990, 2, 3);
				// Brun, the patient created last, is selected and its date is changed; leaving it
				// for row 0 raises the save prompt, which the queued 1000 accepts.
				f.UcDate1.PerformClick(null);
				StandIn.AlertAnswers.Enqueue((nint)1000);
				f.lvPatient.SelectRow(0, false);
				// Coming back to row 1 reads Brun as the database now holds it.
				f.lvPatient.SelectRow(1, false);
				dob = ((DateTime)f.UcDate1.DateValue).ToString("yyyy-MM-dd");
			});
			Assert.Equal(new[] { "alert: Patient Record Changed. Do you want to save it? | Patients" }, alerts);
			Assert.Equal("1990-02-03", dob);
		}

		[Fact]
		public void AFeeThatIsNotANumberKeepsTheVisitFromBeingSaved()
		{
			int rows = -1;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c => { c.txtFeeCharged.StringValue = "forty"; c.btnSaveVisit.PerformClick(null); });
				rows = (int)f.lvConsultation.RowCount;
			});
			Assert.Equal(0, rows);
			// The error ends with the function name "(in Save Visit function)", and no visit row
			// is added.
			Assert.Single(alerts, a => a.EndsWith("(in Save Visit function) | "));
		}

		[Fact]
		public void ANewConsultationCanStartFromACopyOfThePreviousCase()
		{
			string old = Path.Combine(Gate.Home, "first visit.cdt"), copy = null;
			File.WriteAllText(old, "case");
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c => { c.txtCaseFile.StringValue = old; c.btnSaveVisit.PerformClick(null); });
				// The queued first-button answer accepts the question about copying the previous
				// consultation's rubrics.
				StandIn.AlertAnswers.Enqueue((nint)1000);
				Visit(f.btnNewConsultation, c => { copy = c.txtCaseFile.StringValue; c.btnSaveVisit.PerformClick(null); });
			});
			// The copy is named from the patient and today's date, for example "1.Eva
			// Adler.06.05.2024.cdt" on 6 May 2024.
			string expected = Path.Combine(Gate.Home, "1.Eva Adler." + DateTime.Today.ToString("dd.MM.yyyy") + ".cdt");
			bool copied = File.Exists(expected);
			File.Delete(old); File.Delete(expected);
			Assert.Equal(expected, copy);
			Assert.True(copied);
			Assert.Equal(new[] { "alert: Do you want your previous consultation rubrics copied to this consultation? | New consultation" }, alerts);
		}

		[Fact]
		public void UndoIsOffWhileAVisitIsOpenAndOnAgainAfter()
		{
			// ItemAt(0).Menu is the menu that holds that item, so this reads the first item of the
			// submenu of top-level item 2.
			NSMenuItem undo = Gate.Main.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(0);
			bool during = true, after = false;
			Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c => during = undo.Enabled);
				after = undo.Enabled;
			});
			Assert.False(during);
			Assert.True(after);
		}
	}
}
