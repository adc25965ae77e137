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
		static T Top<T>() where T : NSWindow => NSApplication.SharedApplication.Windows.OfType<T>().Last(w => w.IsVisible);
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		static NSButton Tool(string title) => Gate.Main.tb.Subviews.OfType<NSButton>().First(b => b.Title == title);
		static string Cell(NSTableView t, int col, int row) => ((NSTextField)t.GetView(col, row, true)).StringValue;
		static List<string> Alerts(int from) => StandIn.Shown.Skip(from).Where(s => s.StartsWith("alert:")).ToList();

		// Opens the patient records from the main window's Patients button once per session on a
		// fresh cases.db, does the user's steps there and closes the window; the database goes
		// again at the end. Returns the alerts shown meanwhile.
		static List<string> Patients(params Action<FrmPatients>[] sessions)
		{
			_ = Gate.Main;
			string db = ModDeclare.sDocPath + "cases.db";
			File.Delete(db);
			int from = StandIn.Shown.Count;
			try
			{
				foreach (Action<FrmPatients> act in sessions)
				{
					Later(() => { FrmPatients f = Top<FrmPatients>(); try { act(f); } finally { if (f.IsVisible) f.Close(); } });
					Tool("Patients").PerformClick(null);
				}
			}
			finally
			{
				File.Delete(db);
				Directory.Delete(ModDeclare.sDocPath + "Patients", true);
				StandIn.AlertAnswers.Clear();
			}
			return Alerts(from);
		}

		static void NewPatient(FrmPatients f, string last, string first, string phone = "")
		{
			Later(() =>
			{
				FrmNewPatient n = Top<FrmNewPatient>();
				n.txtLastName.StringValue = last;
				n.txtFirstName.StringValue = first;
				n.txtPhone.StringValue = phone;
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

		static void NewVisit(FrmPatients f, string rx, string potency, string height, int month = 3)
		{
			Visit(f.btnNewConsultation, c =>
			{
				c.UcDateCtl1.DateValue = (NSDate)new DateTime(2024, month, 1);
				c.txtRx1.StringValue = rx;
				c.cmbPotency.StringValue = potency;
				c.txtHeight.StringValue = height;
				c.btnSaveVisit.PerformClick(null);
			});
		}

		[Fact]
		public void PatientsButtonOpensThePatientListOnANewDatabase()
		{
			string title = null; int rows = -1; bool made = false;
			var alerts = Patients(f => { title = f.Title; rows = (int)f.lvPatient.RowCount; made = File.Exists(ModDeclare.sDocPath + "cases.db"); });
			Assert.Equal("Cases & Visits Dialog", title);
			Assert.Equal(0, rows);
			Assert.True(made);
			Assert.Empty(alerts);
		}

		[Fact]
		public void ANewPatientIsCreatedListedAndSelected()
		{
			string last = null, first = null, phone = null; int rows = 0;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Zeller", "Anna", "01 234-56");
				rows = (int)f.lvPatient.RowCount;
				last = Cell(f.lvPatient, 0, (int)f.lvPatient.SelectedRow);
				first = f.txtFirstName.StringValue;
				phone = f.txtPhone.StringValue;
			});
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
			Assert.Equal((Simulate.DateDiff(Simulate.DateInterval.Month, dob, DateTime.Now) / 12).ToString(), age);
			Assert.Empty(alerts);
		}

		[Fact]
		public void ADeletedPatientLeavesTheList()
		{
			var names = new List<string>();
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewPatient(f, "Brun", "Max");
				StandIn.AlertAnswers.Enqueue((nint)1000);
				f.btnDeletePatient.PerformClick(null);
				for (int i = 0; i < f.lvPatient.RowCount; i++) names.Add(Cell(f.lvPatient, 0, i));
			});
			Assert.Equal(new[] { "Adler" }, names);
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
				selected = f.txtLastName.StringValue;
			});
			Assert.Equal("Brun", selected);
			Assert.Empty(alerts);
		}

		[Fact]
		public void AConsultationIsRecordedAndListedForItsPatient()
		{
			string remedy = null, potency = null; int rows = 0, otherRows = -1;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewPatient(f, "Brun", "Max");
				NewVisit(f, "Cerv", "30c", "70");
				otherRows = -1;
				f.lvPatient.SelectRow(0, false);
				otherRows = (int)f.lvConsultation.RowCount;
				f.lvPatient.SelectRow(1, false);
				rows = (int)f.lvConsultation.RowCount;
				remedy = Cell(f.lvConsultation, 0, 0);
				potency = Cell(f.lvConsultation, 1, 0);
			});
			Assert.Equal(0, otherRows);
			Assert.Equal(1, rows);
			Assert.Equal("Cerv", remedy);
			Assert.Equal("30c", potency);
			Assert.Empty(alerts);
		}

		[Fact]
		public void AConsultationIsOpenedBrowsedAndEdited()
		{
			var seen = new List<string>(); string height = null;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				NewVisit(f, "Alph", "6c", "60", 3);
				NewVisit(f, "Borf", "200c", "61", 4);
				f.lvConsultation.SelectRow(1, false);
				Visit(f.btnEditConsultation, c =>
				{
					seen.Add(c.txtRx1.StringValue + " " + c.cmbPotency.StringValue + " " + c.txtHeight.StringValue);
					c.btnNextVisit.PerformClick(null);
					seen.Add(c.txtRx1.StringValue + " " + c.cmbPotency.StringValue + " " + c.txtHeight.StringValue);
					c.txtHeight.StringValue = "65";
					c.btnSaveVisit.PerformClick(null);
				});
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c =>
				{
					c.btnPrevious.PerformClick(null);
					c.btnNextVisit.PerformClick(null);
					height = c.txtHeight.StringValue;
				});
			});
			Assert.Equal(new[] { "Alph 6c 60", "Borf 200c 61" }, seen);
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
				int row = Enumerable.Range(0, 2).First(i => Cell(f.lvConsultation, 0, i) == "Borf");
				f.lvConsultation.SelectRow(row, false);
				StandIn.AlertAnswers.Enqueue((nint)1000);
				f.btnDeleteConsultation.PerformClick(null);
				for (int i = 0; i < f.lvConsultation.RowCount; i++) left.Add(Cell(f.lvConsultation, 0, i));
			});
			Assert.Equal(new[] { "Alph" }, left);
			Assert.Single(alerts, a => a.Contains("Are you sure you want to delete"));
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
				NewVisit(f, "Alph", "6c", "60");
				NewVisit(f, "Borf", "200c", "61");
				Later(() => { var h = Top<FrmTxtView2>(); title = h.Title; h.Close(); });
				f.btnPrintHistory.PerformClick(null);
				history = File.ReadAllText(ModDeclare.sDocPath + "History.rtf");
			});
			File.Delete(ModDeclare.sDocPath + "History.rtf");
			Assert.Equal("History", title);
			Assert.Contains("Eva", history);
			Assert.Contains("Consultation 2", history);
			Assert.Contains("Alph: 6c", history);
			Assert.Contains("Borf: 200c", history);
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
			Assert.Equal(new[] { "print: PrintPatientDoc", "print: NSTextView" }, prints);
			Assert.Empty(alerts);
		}

		[Fact]
		public void RepertorisingFromAVisitOpensItsCaseLinkedToThePatient()
		{
			MainWindow w = Gate.Main;
			if (!w.lRubric.Any(r => r.sRubric == "Anxiety")) w.LoadData(1201);
			foreach (Rubric r in w.lRubric) r.bHighlight = r.sRubric == "Anxiety";
			Tool("Take to CB").PerformClick(null);
			foreach (Rubric r in w.lRubric) r.bHighlight = false;
			string cdt = Path.Combine(Gate.Home, "visit case.cdt");
			w.SaveCase(false, cdt, true, true);
			w.Newcase(false, false);
			string title = null, saveName = null; int rubrics = 0; bool chart = false, patientsOpen = true, newEnabled = true;
			var alerts = Patients(f =>
			{
				NewPatient(f, "Adler", "Eva");
				Visit(f.btnNewConsultation, c => { c.txtCaseFile.StringValue = cdt; c.btnSaveVisit.PerformClick(null); });
				f.lvConsultation.SelectRow(0, false);
				Visit(f.btnEditConsultation, c => c.btnRepertorise.PerformClick(null));
				patientsOpen = f.IsVisible;
				// Back in the patient records, the linked visit opens first.
				Later(() => Top<frmCVConsultation>().Close());
			}, f =>
			{
				title = w.Title; saveName = ModDeclare.SaveFileName; newEnabled = Tool("New").Enabled;
				rubrics = ModDeclare.cClipform[0].aRubric.Length;
				chart = ModDeclare.cRepertForm.TryGetValue(0, out var rc) && rc.Window.IsVisible;
			});
			foreach (var rc in ModDeclare.cRepertForm.Values) rc.Window.Close();
			File.Delete(cdt);
			Assert.False(patientsOpen);
			Assert.Equal("Main - " + cdt, title);
			Assert.Equal(cdt, saveName);
			Assert.False(newEnabled);
			Assert.Equal(1, rubrics);
			Assert.True(chart);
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
			Assert.Single(StandIn.Shown.Skip(from), s => s.StartsWith("open panel:"));
		}
	}
}
