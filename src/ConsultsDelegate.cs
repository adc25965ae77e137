/*
 * Supplies the cells of the consultation table and reacts to a row being chosen there. Each cell
 * shows one field of the Consultation at that row in the ConsultDataSource passed in, and the
 * field is chosen by the column's displayed title in English, German or Italian. Cell views are
 * reused by identifier and built on first use. On selection, the chosen row's ID is read from the
 * form's consultation source and that row is queried from cases.db under ModDeclare.sDocPath.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;
using System;
using System.Data;

namespace GalroVex
{
    public class ConsultsDelegate : NSTableViewDelegate
    {
        /// <summary>
        /// Reuse key given to MakeView; a view built here carries the same identifier so the table
        /// can hand it back for later rows.
        /// </summary>
        private const string CellIdentifier = "ConsultsCell";
        private ConsultDataSource DataSource;

        public ConsultsDelegate(ConsultDataSource datasource)
        {
            this.DataSource = datasource;
        }


        // View for item
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // MakeView gives null when no view with this identifier is free for reuse, so a
            // read-only, borderless, clear text field is built instead.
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
            // A row past the end of Consults is not indexed; the view comes back unchanged, which
            // for a reused view still holds its earlier text.
            if (row < DataSource.Consults.Count)
            {
                var Consult = DataSource.Consults[(int)row];
                // Columns are matched by their displayed title, so a title not listed here leaves
                // the cell text as it was.
                switch (tableColumn.Title)
                {
                    case "Remedy":
                    case "Arznei":
                    case "Rimedio":
                        view.StringValue = Consult.Remedy;
                        break;

                    case "Potency":
                    case "Potenz":
                        view.StringValue = Consult.Potency;
                        break;

                    case "ID":
                        view.StringValue = Consult.ID.ToString();
                        break;

                    case "AppDate":
                    case "Date":
                    case "Datum":
                        view.StringValue = Consult.AppDate.ToString();
                        break;

                    default:
                        break;
                }
            }
            return view;
        }

        public override void SelectionDidChange(NSNotification notification)
        {
            // The table's window is cast to FrmPatients, so this handler needs the table to sit in
            // that form.
            FrmPatients formP = (FrmPatients)((NSTableView)notification.Object).Window;
            // -1 means no row is selected, so nothing is looked up.
            if (formP.lvConsultation.SelectedRow == -1)
            {
                return;
            }
            int i = formP.dsConsult.Consults[(int)formP.lvConsultation.SelectedRow].ID;

            SqliteConnection Cons;

            Cons = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * from consultation where [unique id]=" + i.ToString() + ";", Cons);
            DataTable dt = new DataTable("consults");
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            DataView dv;
            dv = new DataView(dt);
            dv.Dispose();
        }

    }
}
