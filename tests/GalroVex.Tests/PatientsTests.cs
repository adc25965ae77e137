using System;
using System.IO;
using System.Linq;
using AppKit;
using Xunit;

namespace GalroVex.Tests
{
	public class PatientsTests
	{
		static T Top<T>() where T : NSWindow => NSApplication.SharedApplication.Windows.OfType<T>().Last(w => w.IsVisible);
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);

		// Opens the patient records from the main window's Patients button on a fresh cases.db, does
		// the user's steps in the window and closes it; the database is removed again afterwards.
		static void Patients(Action<FrmPatients> act)
		{
			MainWindow w = Gate.Main;
			string db = ModDeclare.sDocPath + "cases.db";
			File.Delete(db);
			try
			{
				Later(() => { FrmPatients f = Top<FrmPatients>(); try { act(f); } finally { f.Close(); } });
				w.tb.Subviews.OfType<NSButton>().First(b => b.Title == "Patients").PerformClick(null);
			}
			finally { File.Delete(db); }
		}

		// Creates a patient through the new-patient window, as the user fills it and presses OK.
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

		static string Cell(NSTableView t, int col, int row) => ((NSTextField)t.GetView(col, row, true)).StringValue;

		[Fact]
		public void PatientsButtonOpensThePatientListOnANewDatabase()
		{
			string title = null;
			Patients(f => { title = f.Title; Assert.Equal(0, (int)f.lvPatient.RowCount); Assert.True(File.Exists(ModDeclare.sDocPath + "cases.db")); });
			Assert.Equal("Cases & Visits Dialog", title);
		}

		[Fact]
		public void ANewPatientIsCreatedListedAndSelected()
		{
			string last = null, first = null, phone = null; int rows = 0;
			Patients(f =>
			{
				NewPatient(f, "Zeller", "Anna", "01 234-56ab");
				rows = (int)f.lvPatient.RowCount;
				last = Cell(f.lvPatient, 0, (int)f.lvPatient.SelectedRow);
				first = f.txtFirstName.StringValue;
				phone = f.txtPhone.StringValue;
			});
			Assert.Equal(1, rows);
			Assert.Equal("Zeller", last);
			Assert.Equal("Anna", first);
			Assert.Equal("01 234-56", phone);
		}
	}
}
