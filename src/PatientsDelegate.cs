/*
 * Drives the patient list of the FrmPatients window and the form fields beside it. A header click
 * rereads the patient table from cases.db in the chosen order, binds a new data source and
 * delegate, and puts the selection back on the same patient ID. Before a row change it offers to
 * save unsaved edits. After the change it reloads that patient's consultations into the
 * consultation table and copies the patient's database fields into the form. Sort column and
 * direction are static, so they outlive each delegate that a header click replaces.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;

namespace GalroVex
{
    // A delegate for the patient view
    public class PatientsDelegate : NSTableViewDelegate
    {
        /// <summary>
        /// Column of the previous header click; it is static because the delegate object is
        /// replaced on every sort, and a repeat click on the same column is found by comparing
        /// against it.
        /// </summary>
        static NSTableColumn tcSort;
        /// <summary>
        /// Direction of the last sort on tcSort: 1 ascending, -1 descending; it is 0 until the
        /// first header click sets it.
        /// </summary>
        static int nOrder;

        /// <summary>
        /// Reuse key for MakeView; new views get the same identifier so the table can recycle them.
        /// </summary>
        private const string CellIdentifier = "PatientCell";
        private PatientDataSource DataSource;

        public PatientsDelegate(PatientDataSource datasource)
        {
            this.DataSource = datasource;
        }

        // This method is called when the user clicks on the Header in the table.  We'll want to use this to sort
        public override void MouseDownInHeaderOfTableColumn(NSTableView tableView, NSTableColumn tableColumn)
        {
            // The selected row index is turned into the patient's ID before the reload, because
            // row positions change once the new order is applied.
            FrmPatients formP = (FrmPatients)tableView.Window;
            int intID = (int)tableView.SelectedRow;
            if (intID > -1)
                intID = formP.dsNames.Patients[intID].ID;

            string filter = "asc";  // Default :-)
            // Toggle rule: a click on a new column sorts ascending, and each further click on the
            // same column flips the direction. Example: three clicks on Last Name give asc, desc,
            // asc.
            if (tcSort == tableColumn) // This is the same as the last time
            {
                if (nOrder == 1)
                {
                    filter = "desc";
                    nOrder = -1;
                }
                else if (nOrder == -1)
                {
                    filter = "asc";
                    nOrder = 1;
                }
            }
            else
            {
                nOrder = 1;
            }
            // Each name sort has a tie breaker on the other name column, and ID sorts break ties
            // on last and then first name. Example: a second click on ID yields "ID desc, [Last
            // Name]desc, [First Name] desc".
            switch (tableColumn.Title)
            {
                case "Lastname":
                case "Last Name":
                case "Familienname":
                    filter = "[Last Name]" + filter + ", [First Name] " + filter;
                    break;

                case "Firstname":
                case "First Name":
                case "Vorname":
                    filter = "[First Name]" + filter + ", [Last Name] " + filter;
                    break;

                case "ID":
                    filter = "ID " + filter + ", [Last Name]" + filter + ", [First Name] " + filter;
                    break;

                default:
                    break;

            }
            SqliteConnection tcon = null;
            tcon = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
            // Only last name, first name and the unique id (aliased as ID) are read, which is what
            // the Patient objects below take.
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT [Last name], [First name], [Unique id] as ID from patient order by " + filter + ";", tcon);
            DataTable dt = new DataTable("patients");
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            DataView dv;
            dv = new DataView(dt);
            // A fresh data source replaces formP.dsNames and is filled in query order, so row i of
            // the table is Patients[i].
            formP.dsNames = new PatientDataSource();
            foreach (DataRowView localRowView in dv)
            {
                Patient newP = new Patient(localRowView["Last name"].ToString(), localRowView["First name"].ToString(), Convert.ToInt32(localRowView["ID"]));
                formP.dsNames.Patients.Add(newP);
            }
            tableView.DataSource = formP.dsNames;
            // A new delegate is bound because each instance keeps the data source it was built
            // with; the static sort state carries over to it.
            tableView.Delegate = new PatientsDelegate(formP.dsNames);
            int Find = -1;
            // Scans the reloaded rows for the previous patient ID; if it is no longer there,
            // nothing is selected or scrolled.
            if (intID > -1)  // Find that one again
            {
                for (int i = 0; i < tableView.RowCount; i++)
                {
                    if (intID == formP.dsNames.Patients[i].ID)
                    {
                        tableView.SelectRow(i, false);
                        Find = i;
                        break;
                    }
                }
            }
            // Stored for the same-column test on the next header click.
            tcSort = tableColumn;
            dv.Dispose();
            tcon.Close();
            if (Find > -1)
                tableView.ScrollRowToVisible(Find);	// Change to displayed portion too

        }
        // View for item
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (view == null)
            {
                view = new NSTextField
                {
                    Identifier = CellIdentifier,
                    BackgroundColor = NSColor.Clear,
                    Bordered = false,
                    Selectable = false,
                    Editable = false
                };
            }
            // A row past the end of Patients is not indexed; the view comes back as made or
            // reused.
            if (row < DataSource.Patients.Count)
            {
                var patient = DataSource.Patients[(int)row];
                // Columns are matched by their displayed title in English or German; an unlisted
                // title leaves the cell text unchanged.
                switch (tableColumn.Title)
                {
                    case "Lastname":
                    case "Last Name":
                    case "Familienname":
                        view.StringValue = patient.LastName;
                        break;

                    case "Firstname":
                    case "First Name":
                    case "Vorname":
                        view.StringValue = patient.FirstName;
                        break;

                    case "ID":
                        view.StringValue = patient.ID.ToString();
                        break;

                    default:
                        break;
                }
            }
            return view;
        }
        // This function is only called when being moved between the list, not when clicked in the screen
        // Either way, do not wipe out the patient yet until we know if the patient has changed or not
        public override bool SelectionShouldChange(NSTableView tableView)
        {
            // Runs before the highlighted row moves: if the form's fields were edited, the user is
            // asked whether to save them first.
            FrmPatients formP = (FrmPatients)tableView.Window;

            if (formP.RecordChanged)
            {
                nint intRespons = formP.AskMessageYN(ModLocal.GetLocalString("Patient Record Changed. Do you want to save it?"), ModLocal.GetLocalString("Patients"));
                // Only the first alert button saves; any other answer drops the edits. In every
                // case the flag is cleared and true is returned, so the selection is never held
                // back.
                if (intRespons == (int)NSAlertButtonReturn.First)
                {
                    formP.SaveRecord();
                }
            }
            formP.RecordChanged = false;
            return true;
        }

        // This is where the price is right!
        public override void SelectionDidChange(NSNotification notification)
        {
            // The window wrapper is owned by the table and is not disposed by this handler.
            FrmPatients formP = (FrmPatients)((NSTableView)notification.Object).Window;
            {
                // -1 means the selection became empty; the form and consultation list are then
                // left as they are.
                if (formP.lvPatient.SelectedRow == -1)
                {
                    return;

                }

                // The row index is mapped to the patient's unique ID through dsNames, which must
                // be in the table's current row order.
                int intID = formP.dsNames.Patients[(int)formP.lvPatient.SelectedRow].ID;	// Get the unique ID from the datasource object
                SqliteConnection Cons;
                // Opened for the patient query below and disposed in the finally block.
                Cons = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
                DataView dt = ModGlobal.GetConsultationsDesc(intID);	// Make a dataview of only the consults date->remedy->potency->consultid for this patient
                // Load the datatable into the datasource
                formP.dsConsult = new ConsultDataSource();
                List<Consultation> Consultations = new List<Consultation>();
                // The consultation table is unbound while its new list is built.
                formP.lvConsultation.DataSource = null;
                Consultation newC;
                DateTime dt1;
                foreach (DataRowView localRowView in dt)
                {
                    // Dates are stored as text split on '-'. Three parts give year, month and day;
                    // any other count uses the first part as the year on 1 January. Example:
                    // "2019-03-07" gives 7 March 2019 and "2019" gives 1 January 2019. A
                    // non-numeric part makes Convert.ToInt32 throw, and this loop is outside the
                    // try block below.
                    string[] strStrings = localRowView["date"].ToString().Split('-');
                    if (strStrings.GetLength(0) == 3)
                    {
                        dt1 = new DateTime(Convert.ToInt32(strStrings[0]), Convert.ToInt32(strStrings[1]), Convert.ToInt32(strStrings[2]), 0, 0, 0, DateTimeKind.Local);
                    }
                    else
                    {
                        dt1 = new DateTime(Convert.ToInt32(strStrings[0]), 1, 1, 0, 0, 0, DateTimeKind.Local);
                    }

                    // Both branches build the DateTime with Local kind before the explicit cast to
                    // NSDate.
                    newC = new Consultation((NSDate)dt1, localRowView["Remedy"].ToString(), localRowView["Potency"].ToString(), Convert.ToInt32(localRowView["ID"]));
                    Consultations.Add(newC);
                }
                formP.dsConsult.Consults.AddRange(Consultations);
                formP.dsConsult.Sort("AppDate", false);
                // A new delegate is bound along with the data source, because each
                // ConsultsDelegate keeps the source it was built with.
                formP.lvConsultation.DataSource = formP.dsConsult;
                formP.lvConsultation.Delegate = new ConsultsDelegate(formP.dsConsult);
                try
                {
                    // This return is inside the try, so the finally block still disposes the
                    // connection.
                    if (formP.lvPatient.SelectedRowCount == 0)
                    {
                        return;	// if nothing is highlighted just bomb out
                    }
                    formP.RecordChanged = false;			// Tell the program that the record has not changed
                    // The form is cleared first, so a field whose column is NULL below keeps its
                    // cleared value instead of showing the previous patient's data.
                    formP.ClearWindow();
                    if (formP.lvPatient.SelectedRowCount > 0)
                    {
                        // Rereads the full patient row by unique ID. dv[0] needs that row to
                        // exist; an empty result throws and lands in the catch below.
                        DataView dv = ModGlobal.FillDataView("Select * from patient where [unique id]=" + formP.dsNames.Patients[(int)formP.lvPatient.SelectedRow].ID.ToString() + "", Cons);
                        if (!dv[0]["unique id"].Equals(System.DBNull.Value))
                        {
                            formP.txtID.StringValue = dv[0]["unique id"].ToString();
                        }
                        if (!dv[0]["first name"].Equals(System.DBNull.Value))
                        {
                            formP.txtFirstName.StringValue = dv[0]["first name"].ToString();
                        }
                        if (!dv[0]["other names"].Equals(System.DBNull.Value))
                        {
                            formP.txtOtherName.StringValue = dv[0]["other names"].ToString();
                        }
                        if (!dv[0]["address 1"].Equals(System.DBNull.Value))
                        {
                            formP.txtAddressLine1.StringValue = dv[0]["address 1"].ToString();
                        }
                        if (!dv[0]["address 2"].Equals(System.DBNull.Value))
                        {
                            formP.txtAddressLine2.StringValue = dv[0]["address 2"].ToString();
                        }
                        if (!dv[0]["city"].Equals(System.DBNull.Value))
                        {
                            formP.txtCity.StringValue = dv[0]["city"].ToString();
                        }
                        if (!dv[0]["zip"].Equals(System.DBNull.Value))
                        {
                            formP.txtzip.StringValue = dv[0]["zip"].ToString();
                        }
                        if (!dv[0]["country"].Equals(System.DBNull.Value))
                        {
                            formP.txtCountry.StringValue = dv[0]["country"].ToString();
                        }
                        if (!dv[0]["phone"].Equals(System.DBNull.Value))
                        {
                            formP.txtPhone.StringValue = dv[0]["phone"].ToString();
                        }
                        if (!dv[0]["cell/mobile"].Equals(System.DBNull.Value))
                        {
                            formP.txtMobile.StringValue = dv[0]["cell/mobile"].ToString();
                        }
                        if (!dv[0]["email"].Equals(System.DBNull.Value))
                        {
                            formP.txtEmail.StringValue = dv[0]["email"].ToString();
                        }
                        if (!dv[0]["notes"].Equals(System.DBNull.Value))
                        {
                            formP.txtNotes.StringValue = dv[0]["notes"].ToString();
                        }
                        if (!dv[0]["Occupation"].Equals(System.DBNull.Value))
                        {
                            formP.txtOccupation.StringValue = dv[0]["Occupation"].ToString();
                        }
                        if (!dv[0]["SSID"].Equals(System.DBNull.Value))
                        {
                            formP.txtSSID.StringValue = dv[0]["SSID"].ToString();
                        }
                        if (!dv[0]["Diagnosis1"].Equals(System.DBNull.Value))
                        {
                            formP.txtDiag1.StringValue = dv[0]["Diagnosis1"].ToString();
                        }
                        if (!dv[0]["Diagnosis2"].Equals(System.DBNull.Value))
                        {
                            formP.txtDiag2.StringValue = dv[0]["Diagnosis2"].ToString();
                        }
                        if (!dv[0]["Diagnosis3"].Equals(System.DBNull.Value))
                        {
                            formP.txtDiag3.StringValue = dv[0]["Diagnosis3"].ToString();
                        }
                        // Sex is compared case-insensitively. M and F show the localized Male or
                        // Female, and any other value leaves the combo box as ClearWindow left it.
                        if (!dv[0]["sex"].Equals(System.DBNull.Value))
                        {
                            if (dv[0]["sex"].ToString().ToUpper() == "M")
                            {
                                formP.cmbSex.StringValue = ModLocal.GetLocalString("Male");
                            }
                            else if (dv[0]["sex"].ToString().ToUpper() == "F")
                            {
                                formP.cmbSex.StringValue = ModLocal.GetLocalString("Female");
                            }
                        }
                        if (!dv[0]["last name"].Equals(System.DBNull.Value))
                        {
                            formP.txtLastName.StringValue = dv[0]["last name"].ToString();
                        }
                        // Birth date uses the same split rule as the consultation dates: a full
                        // "yyyy-mm-dd" date, or a bare year read as 1 January.
                        if (!dv[0]["date of birth"].Equals(System.DBNull.Value))
                        {
                            string[] strStrings = dv[0]["date of birth"].ToString().Split('-');
                            DateTime d;
                            if (strStrings.GetLength(0) == 3)
                            {
                                d = new DateTime(Convert.ToInt32(strStrings[0]), Convert.ToInt32(strStrings[1]), Convert.ToInt32(strStrings[2]), 0, 0, 0, DateTimeKind.Local);
                            }
                            else
                            {
                                d = new DateTime(Convert.ToInt32(strStrings[0]), 1, 1, 0, 0, 0, DateTimeKind.Local);
                            }
                            formP.UcDate1.DateValue = (NSDate)d;
                        }
                        // Age is recomputed from the date control against the current time, even
                        // when the birth date column was NULL and the control was not set here.
                        formP.txtAge.StringValue = formP.TestAge(formP.UcDate1.DateValue, NSDate.Now);

                        dv.Dispose();
                        formP.RecordChanged = false;			// Tell the program that the record has not changed
                        // The consultation list is built again from the same DataView dt and
                        // rebound with a new delegate; no Sort call follows here, so rows appear
                        // in the DataView's order.
                        formP.dsConsult = new ConsultDataSource();
                        Consultations = new List<Consultation>();
                        foreach (DataRowView localRowView in dt)
                        {
                            string[] strStrings = localRowView["date"].ToString().Split('-');
                            if (strStrings.GetLength(0) == 3)
                            {
                               dt1 = new DateTime(Convert.ToInt32(strStrings[0]), Convert.ToInt32(strStrings[1]), Convert.ToInt32(strStrings[2]), 0, 0, 0, DateTimeKind.Local);
                            }
                            else
                            {
                                dt1 = new DateTime(Convert.ToInt32(strStrings[0]), 1, 1, 0, 0, 0, DateTimeKind.Local);
                            }

                            newC = new Consultation((NSDate)dt1, localRowView["Remedy"].ToString(), localRowView["Potency"].ToString(), Convert.ToInt32(localRowView["ID"]));
                            Consultations.Add(newC);
                        }
                        formP.dsConsult.Consults.AddRange(Consultations);

                        formP.lvConsultation.DataSource = formP.dsConsult;
                        formP.lvConsultation.Delegate = new ConsultsDelegate(formP.dsConsult);
                    }
                    dt.Dispose();		// Get rid of the dataview too
                }
                catch (Exception ex)
                {
                    // Any error while filling the form is shown to the user with the handler's
                    // name appended, and the handler then ends normally.
                    ModMain.ShowMessage(ex.Message + " (in Patient Click function)");
                }
                finally
                {
                    Cons.Dispose();		// Get rid of the connection as soon as we are finished to prevent memory leaks
                }

            }
        }
    }
}
