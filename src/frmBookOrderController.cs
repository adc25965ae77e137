/*
 * Lets the user reorder books in three lists, for repertories, materia medica browsing and materia
 * medica search, and saves the result when the window closes. The tab delegate shows two of six
 * scroll views and one of three checkboxes for the selected tab. The table delegate draws each row
 * of an AuthorDataSource as either its name or its index. When the window closes, the window
 * delegate saves three order flags to the ini file. It then copies the names from six data sources
 * into the shared ModDeclare lists, writes each group, and reloads the main window's database and
 * book view.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace GalroVex
{
    //=====[ hier kommt die Klasse OrderTabDelegate hin ]==========================

    internal class OrderTabDelegate : NSTabViewDelegate
    {
        const string CellIdentifier = "Cell";
        public override bool ShouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item)
        {
            return true;
        }
        public override void DidSelect(NSTabView tabView, NSTabViewItem item)
        {
            // The cast throws InvalidCastException if the tab view sits in some other window type,
            // so the null check only covers a tab view that has no window.
            FrmBookOrder sender = (FrmBookOrder)tabView.Window;
            if (sender == null)
                return;
            // Labels are lowercased and matched in both English and German. A label that matches
            // no case leaves the visibility unchanged from the previous tab.
            switch (item.Label.ToLower())
            {
                case "repertories":
                case "repertorien":
                    sender.svBO1.Hidden = false;
                    sender.svBO2.Hidden = false;
                    sender.svBO3.Hidden = true;
                    sender.svBO4.Hidden = true;
                    sender.svBO5.Hidden = true;
                    sender.svBO6.Hidden = true;
                    sender.chb1.Hidden = false;
                    sender.chb2.Hidden = true;
                    sender.chb3.Hidden = true;
                    break;
                case "materia medica (browse)":
                case "materia medica (ansehen)":
                    sender.svBO1.Hidden = true;
                    sender.svBO2.Hidden = true;
                    sender.svBO3.Hidden = false;
                    sender.svBO4.Hidden = false;
                    sender.svBO5.Hidden = true;
                    sender.svBO6.Hidden = true;
                    sender.chb1.Hidden = true;
                    sender.chb2.Hidden = false;
                    sender.chb3.Hidden = true;
                    break;
                case "materia medica (search)":
                case "materia medica (suche)":
                    sender.svBO1.Hidden = true;
                    sender.svBO2.Hidden = true;
                    sender.svBO3.Hidden = true;
                    sender.svBO4.Hidden = true;
                    sender.svBO5.Hidden = false;
                    sender.svBO6.Hidden = false;
                    sender.chb1.Hidden = true;
                    sender.chb2.Hidden = true;
                    sender.chb3.Hidden = false;
                    break;
            }
        }
    }

    //=====[ hier kommt die Klasse OrderWindowDelegate hin ]=======================

    internal class OrderWindowDelegate : NSWindowDelegate
    {
        public override void WillClose(NSNotification notification)
        {
            // Ending the modal session first means whoever started it resumes once this handler
            // returns, after the saving below has run.
            NSApplication.SharedApplication.StopModal();
            FrmBookOrder sender = (FrmBookOrder)notification.Object;
            // Each flag is stored as its ToString text, for example "True".
            ModMain.SetBoolValue("Settings", "Use Repertories Original Book Order",
                                   ModDeclare.bRepOrder.ToString(), ModDeclare.sIniFile);
            ModMain.SetBoolValue("Settings", "Use Materia Medica Original Book Order",
                                   ModDeclare.bMMOrder.ToString(), ModDeclare.sIniFile);
            ModMain.SetBoolValue("Settings", "Use Materia Medica Search Original Book Order",
                                   ModDeclare.bMMSrchOrder.ToString(), ModDeclare.sIniFile);
            // Every shared list is cleared before it is refilled, so it holds exactly the data
            // source's current row order instead of adding to older entries.
            ModDeclare.asRepBook.Clear();
            for (int i = 0; i < sender.dsBk.XRL.Count; i++)
            {
                XRefList x = sender.dsBk.XRL[i];
                ModDeclare.asRepBook.Add(x.SName);
            }
            ModDeclare.asRepExcl.Clear();
            for (int i = 0; i < sender.dsBkEx.XRL.Count; i++)
            {
                XRefList x = sender.dsBkEx.XRL[i];
                ModDeclare.asRepExcl.Add(x.SName);
            }
            // WriteRepOrder runs only after both repertory lists are rebuilt, and each later write
            // call likewise follows the lists it depends on.
            ModMain.WriteRepOrder();
            ModDeclare.asMMBook.Clear();
            for (int i = 0; i < sender.dsMM.XRL.Count; i++)
            {
                XRefList x = sender.dsMM.XRL[i];
                ModDeclare.asMMBook.Add(x.SName);
            }
            ModDeclare.asMMExcl.Clear();
            for (int i = 0; i < sender.dsMMEx.XRL.Count; i++)
            {
                XRefList x = sender.dsMMEx.XRL[i];
                ModDeclare.asMMExcl.Add(x.SName);
            }
            ModMain.WriteMMOrder(true);
            ModDeclare.asMMSrchBook.Clear();
            for (int i = 0; i < sender.dsMMS.XRL.Count; i++)
            {
                XRefList x = sender.dsMMS.XRL[i];
                ModDeclare.asMMSrchBook.Add(x.SName);
            }
            ModDeclare.asMMSrchExcl.Clear();
            for (int i = 0; i < sender.dsMMSEx.XRL.Count; i++)
            {
                XRefList x = sender.dsMMSEx.XRL[i];
                ModDeclare.asMMSrchExcl.Add(x.SName);
            }
            ModMain.WriteMMSrchOrder();
            ModMain.WriteMMSrchExcl();
            // The main window is reloaded last, so it reads the orders just written rather than
            // the old ones.
            ModDeclare.mainWindowController.Window.LoadDatabase();
            ModDeclare.mainWindowController.Window.vwBookView.ReloadData();
        }
    }

    //=====[ hier kommt die Klasse OrderDataDelegate hin ]=========================

    public class OrderDataDelegate : NSTableViewDelegate
    {
        const string CellIdentifier = "TableCell";
        /// <summary>
        /// The data source whose XRL rows this delegate draws. Row numbers index directly into that
        /// list.
        /// </summary>
        AuthorDataSource DataSource;
        public OrderDataDelegate(AuthorDataSource datasource)
        {
            this.DataSource = datasource;
        }
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // Reuses a cell registered under "TableCell" if one is available. Otherwise it builds
            // a read-only, borderless, transparent text field under that identifier, so later
            // calls can reuse it.
            var view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if(view == null)
            {
                view = new NSTextField();
                view.Identifier = CellIdentifier;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
            }
            // Clearing first stops a reused cell from showing text from another row, for example
            // when the column title matches no case below.
            view.StringValue = "";
            // Rows beyond the data source's count get a blank cell.
            if (row < DataSource.XRL.Count)
            {
                XRefList xl = DataSource.XRL[(int)row];
                // Columns are chosen by their visible title in English or German. A "Number"
                // column shows NIndex as text, so an index of 3 becomes "3".
                switch(tableColumn.Title)
                {
                    case "Author":
                    case "Book":
                    case "Book Name":
                    case "Autor":
                    case "Buch":
                        view.StringValue = xl.SName;
                        break;
                    case "Number":
                    case "Numer":
                        view.StringValue = xl.NIndex.ToString();
                        break;

                }
            }
            return view;
        }
        public override void SelectionDidChange(NSNotification notification)
        {
            NSTableView tv = (NSTableView)notification.Object;
        }
        /// <summary>
        /// Returning true lets the user drag any column to a new position.
        /// </summary>
        public override bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex)
        {
            return true;
        }
    }

    //=====[ hier kommt die Klasse frmBookOrderController hin ]====================

    [Register("frmBookOrderController")]
    public class frmBookOrderController : NSWindowController
    {
        internal int nTab;
        #region Constructors

        public frmBookOrderController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public frmBookOrderController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the window from the nib named "frmBookOrder".
        /// </summary>
        public frmBookOrderController() : base("frmBookOrder")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        #endregion

        /// <summary>
        /// Hides the base Window property with a typed view of the same window. The cast throws if
        /// the nib's window is not a FrmBookOrder.
        /// </summary>
        public new FrmBookOrder Window
        {
            get { return (FrmBookOrder)base.Window; }
        }
    }
}   
