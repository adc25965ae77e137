/*
 * Delegates and data sources that show BookChap items in the outline and table views of the
 * FrmRxSearch and FrmSearch windows. A click on a list moves items between lists: the handler
 * reaches the owning window, changes a BookChap list that the window exposes, and then gives the
 * target view its data source again together with a new delegate over the same list. In
 * RxSearchOutlineDelegate, the Tag of the view that was clicked decides what a selection does.
 * Removing a category also runs SQLite lookups through ModDeclare's shared connection and drops
 * the selected remedies that match. ClassDataSource serves a two-level tree, and RemedyDataSource
 * serves a flat list.
 */
using System;
using Foundation;
using AppKit;
using System.Collections.Generic;
using System.Data;
using System.IO;
using CoreGraphics;
using CoreLocation;
using MapKit;

namespace GalroVex
{
    /// <summary>
    /// Serves the outline views of both search windows. A new instance is made over the current
    /// list each time a list is bound again.
    /// </summary>
    public class RxSearchOutlineDelegate : NSOutlineViewDelegate
    {
        const string CellIdentifier = "BookChapCell";
        BookChapOutlineDataSource DataSource;
        public RxSearchOutlineDelegate(BookChapOutlineDataSource datasource)
        {
            this.DataSource = datasource;
        }
        #region Protected Methods
        /// <summary>
        /// Builds or reuses a borderless, read-only text field for each cell, keyed by the column
        /// title, and shows the Name of the item, which is read as a BookChap.
        /// </summary>
        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            BookChap thisCell = item as BookChap;
            // This pattern allows you reuse existing views when they are no-longer in use.
            // If the returned view is null, you instance up a new view
            // If a non-null view is returned, you modify it enough to reflect the new data
            NSTextField view = (NSTextField)outlineView.MakeView(tableColumn.Title, this);
            // MakeView returns null when no field with this title is free to reuse. A new field is
            // then built, and the title becomes its identifier so the field can be reused later.
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = tableColumn.Title;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
            }
            // The row is kept in the Tag so that the EditingEnded handler can find the item again.
            // The lookup uses the row from the last time this field was set up.
            view.Tag = (nint)outlineView.RowForItem(item);
            view.EditingEnded += (sender, e) =>
            {
                BookChap bc = outlineView.ItemAtRow((int)view.Tag) as BookChap;
                // The identifier is lowercased, so column titles match in any case. The four
                // comparison titles leave Name unchanged, and every other title writes the edited
                // text back to Name.
                switch (view.Identifier.ToLower())
                {
                    case "remedies":
                    case "selected remedies":
                    case "categories":
                    case "book":
                    case "buch":
                    case "arzneien":
                    case "mittel":
                    case "ausgewählte arzneien":
                    case "kategorien":
                    case "name":
                    case "namen":
                        bc.Name = view.StringValue; 
                        break;
                    case "previous comparisons":
                    case "selected categories":
                    case "vorhergehende vergleiche":
                    case "gewählte kategorien":
                        break;
                    default:
                        bc.Name = view.StringValue; 
                        break;
                }
            };            
            // Both groups of titles show the item's Name. A title in neither group sets no text on
            // the field.
            switch (tableColumn.Title.ToLower())
            {
                case "remedies":
                case "selected remedies":
                case "categories":
                case "book":
                case "buch":
                case "arzneien":
                case "mittel":
                case "ausgewählte arzneien":
                case "kategorien":
                case "name":
                case "namen":
                    view.StringValue = thisCell.Name;
                    break;
                case "previous comparisons":
                case "selected categories":
                case "vorhergehende vergleiche":
                case "gewählte kategorien":
                    view.StringValue = thisCell.Name;
                    break;
                default:
                    break;
            }
            return view;
        }
        /// <summary>
        /// Reads an item's chapters again before it expands, but only when it has exactly one
        /// chapter, MD is set and the active tab index is 2 or 6. The path is sLibPath followed
        /// directly by Books, the separator, MMFP and .nma, so sLibPath must already end with a
        /// separator. Expanding is always allowed.
        /// </summary>
        public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
        {
            BookChap thisCell = (BookChap)item;
            if ((thisCell.Chapters.Count == 1) && (thisCell.MD != null) && (ModDeclare.nTabCtlIndex == 2))
            {
                // The chapters are cleared first so that ReadChapters fills an empty list for this
                // item.
                thisCell.Chapters.Clear();
                ModMain.ReadChapters(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar + thisCell.MD.MMFP + ".nma", thisCell, false);
            }
            else if ((thisCell.Chapters.Count == 1) && (thisCell.MD != null) && (ModDeclare.nTabCtlIndex == 6))
            {
                thisCell.Chapters.Clear();
                ModMain.ReadChapters(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar + thisCell.MD.MMFP + ".nma", thisCell, false);
            }
            return true;
        }
        public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
        {
            BookChap thisCell = (BookChap)item;
            // Items marked IsProductGroup cannot be selected. All other items can.
            return (!thisCell.IsProductGroup);
        }
        /// <summary>
        /// Chooses a branch by the runtime type name of the window that owns the view; windows of
        /// any other type are ignored. In each branch the target list is changed while its view has
        /// no data source, and then the source and a new delegate are set again.
        /// </summary>
        public override void SelectionDidChange(NSNotification notification)
        {
            var outlineView = (NSOutlineView)notification.Object;
            var window = (ModDeclare.mainWindowController).Window;
            var WType = ((object)window).GetType().ToString();
            FrmRxSearch thisRlw;
            FrmSearch thisLwi;
            switch (((object)((NSView)outlineView).Window).GetType().ToString())
            {
                case "GalroVex.FrmRxSearch":
                    thisRlw = (FrmRxSearch)((NSView)outlineView).Window;

                    // The Tag tells which list was clicked. Each case changes dsRemSel, and case 4
                    // changes dsCats as well.
                    switch ((long)outlineView.Tag)
                    {
                        case 2:   //  Selected remedies
							if (outlineView.SelectedRow > -1)
                            {
                                // An entry's Name may hold several names separated by semicolons,
                                // and each part becomes its own entry. For example, A;B adds A and
                                // B, and both are given the clicked row index as the second
                                // constructor argument.
                                string[] sArray = ((BookChap)outlineView.ItemAtRow(outlineView.SelectedRow)).Name.Split(';');
                                thisRlw.treRemSel.DataSource = null;
                                foreach (string value in sArray)
                                {
                                    thisRlw.dsRemSel.BookChaps.Add(new BookChap(value, (int)outlineView.SelectedRow));
                                }
                                thisRlw.treRemSel.DataSource = thisRlw.dsRemSel;
                                thisRlw.treRemSel.Delegate = new RxSearchOutlineDelegate((thisRlw.dsRemSel));
                            }
                            break;
                        case 4:    //Categories
							if (outlineView.SelectedRow > -1)
                            {
                                // The row index is used directly as the index into dsCats, so the
                                // rows of this view must match the list's items in order.
                                int iRow = (int)outlineView.SelectedRow;
                                BookChap bc = thisRlw.dsCats.BookChaps[iRow];
                                // Single quotes are doubled so that the name can sit inside the
                                // quoted literal of the DataView filter below. A null Name stays
                                // null.
                                string sRowValue = bc.Name?.Replace("'", "''");
                                thisRlw.treSel.DataSource = null;
                                // The category leaves the list before the lookups run. The rest of
                                // this case works from the BookChap kept in bc.
                                thisRlw.dsCats.BookChaps.RemoveAt(iRow);
                                thisRlw.treSel.DataSource = thisRlw.dsCats;
                                thisRlw.treSel.Delegate = new RxSearchOutlineDelegate((thisRlw.dsCats));

                                string sField2 = "";
                                string sSQL = "";
                                string strValue2 = "";
                                DataTable dtSubClasses = new DataTable();
                                DataView dvSubClasses = new DataView(dtSubClasses);
                                // SParent chooses the lookup table. K uses Classifications, and
                                // SC1 and SC2 use the two sub-class tables. Any other value, null
                                // included, goes to the default branch and uses Families; where
                                // the default label sits among the cases does not change this.
                                switch (bc.SParent)
                                {
                                    case "K":
                                        sSQL = "SELECT * FROM Classifications;";
                                        // The column name comes from ModDeclare.sClassText and is
                                        // put in brackets so that a name with spaces is valid in
                                        // the filter expression.
                                        strValue2 = "[" + ModDeclare.sClassText + "]" + "='" + sRowValue + "'";
                                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(sSQL, ModDeclare.SQLiteConnection1);
                                        dtSubClasses = new DataTable();
                                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                                        // Each branch loads the whole table and filters it in
                                        // memory with a DataView, not with a WHERE clause.
                                        ModDeclare.SQLiteDataAdapter1.Fill(dtSubClasses);
                                        dvSubClasses = new DataView(dtSubClasses);
                                        dvSubClasses.RowFilter = strValue2;
                                        strValue2 = "";
                                        // With no match the filter stays empty, and the removal
                                        // pass below is skipped.
                                        if (dvSubClasses.Count > 0)
                                        {
                                            for (int i = 0; i < dvSubClasses.Count; i++)
                                            {
                                                if (strValue2.Length > 0)
                                                    strValue2 += " OR ";
                                                // The codes of all matching rows are joined with OR.
                                                // Two matches with codes 3 and 7 give
                                                // Classification=3 OR Classification=7.
                                                strValue2 += "Classification=" + dvSubClasses[i]["Class Code"]?.ToString();
                                            }
                                        }
                                        break;
                                    default:
                                        sSQL="SELECT * FROM Families;";
                                        strValue2="[" + ModDeclare.sFamilyText + "]" + "='" + sRowValue + "'";
                                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(sSQL, ModDeclare.SQLiteConnection1);
                                        dtSubClasses=new DataTable();
                                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                                        ModDeclare.SQLiteDataAdapter1.Fill(dtSubClasses);
                                        dvSubClasses = new DataView(dtSubClasses);
                                        dvSubClasses.RowFilter = strValue2;
                                        strValue2 = "";
                                        if (dvSubClasses.Count > 0)
                                        {
                                            for (int i = 0; i < dvSubClasses.Count; i++)
                                            {
                                                if (strValue2.Length > 0)
                                                    strValue2 += " OR ";
                                                // A family can be in any of six Family columns, so
                                                // each code adds six terms. One match with code 4
                                                // gives Family_1=4 OR Family_2=4 and so on up to
                                                // Family_6=4.
                                                strValue2 += "Family_1=" + dvSubClasses[i]["Family Code"]?.ToString() + " OR Family_2=" + dvSubClasses[i]["Family Code"]?.ToString() + " OR Family_3=" + dvSubClasses[i]["Family Code"]?.ToString() + " OR Family_4=" + dvSubClasses[i]["Family Code"]?.ToString() + " OR Family_5=" + dvSubClasses[i]["Family Code"]?.ToString() + " OR Family_6=" + dvSubClasses[i]["Family Code"]?.ToString();
                                            }
                                        }
                                        break;
                                    case "SC1":
                                        sSQL = "SELECT * FROM [Sub Class 1];";
													strValue2 = "[" + ModDeclare.sSubClass1Name + "]" + "='" + sRowValue + "'";
													ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(sSQL, ModDeclare.SQLiteConnection1);
													dtSubClasses = new DataTable();
													ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
													ModDeclare.SQLiteDataAdapter1.Fill(dtSubClasses);
													dvSubClasses = new DataView(dtSubClasses);
													dvSubClasses.RowFilter = strValue2;
													strValue2 = "";
													if (dvSubClasses.Count > 0)
													{
														for (int i = 0; i < dvSubClasses.Count; i++)
														{
															if (strValue2.Length > 0)
																strValue2 += " OR ";
															// This table's code column is Sub Class 1 Ref, while
															// the SC2 branch reads Sub-Class 2 Ref. Each is
															// matched against the Remedies column of the same
															// level.
															strValue2 += "[Sub-Class 1]=" + dvSubClasses[i]["Sub Class 1 Ref"]?.ToString();
														}
													}
													break;
                                    case "SC2":
														sSQL = "SELECT * FROM [Sub Class 2];";
													strValue2 = "[" + ModDeclare.sSubClass2Name + "]" + "='" + sRowValue + "'";
													ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(sSQL, ModDeclare.SQLiteConnection1);
													dtSubClasses = new DataTable();
													ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
													ModDeclare.SQLiteDataAdapter1.Fill(dtSubClasses);
													dvSubClasses = new DataView(dtSubClasses);
													dvSubClasses.RowFilter = strValue2;
													strValue2 = "";
													if (dvSubClasses.Count > 0)
													{
														for (int i = 0; i < dvSubClasses.Count; i++)
														{
															if (strValue2.Length > 0)
																strValue2 += " OR ";
															strValue2 += "[Sub-Class 2]=" + dvSubClasses[i]["Sub-Class 2 Ref"]?.ToString();
														}
													}
													break;
                                }

                                // The whole Remedies table is then filtered with the combined
                                // expression built by the branch above.
                                sSQL = "SELECT * FROM Remedies;";
                                ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(sSQL, ModDeclare.SQLiteConnection1);
                                DataTable dt = new DataTable();
                                ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                                DataView dv = new DataView(dt);
                                dv.RowFilter = strValue2;
                                dv.Sort = "[Abbreviation] Desc";
                                thisRlw.treRemSel.DataSource = null;
                                // An empty RowFilter leaves every row visible. The length test
                                // therefore stops a category with no matches from removing the
                                // selected remedies that match any abbreviation.
                                if (dv.Count > 0 && strValue2.Length > 0)
                                {
                                    for (int i = 0; i < dv.Count; i++)
                                    {
                                        // For each matching remedy, at most one selected entry
                                        // whose Name equals its Abbreviation, ignoring case, is
                                        // removed. The break is needed because changing BookChaps
                                        // while its foreach goes on would throw.
                                        foreach (BookChap rlwSelRemsbc in thisRlw.dsRemSel.BookChaps)
                                        {
                                            if (string.Compare(rlwSelRemsbc.Name, dv[i]["Abbreviation"].ToString(), true) == 0)
                                            {
                                                thisRlw.dsRemSel.BookChaps.Remove(rlwSelRemsbc);
                                                break;
                                            }
                                        }
                                    }
                                }
                                thisRlw.treRemSel.DataSource = thisRlw.dsRemSel;
                                thisRlw.treRemSel.Delegate = new RxSearchOutlineDelegate((thisRlw.dsRemSel));
                                // These calls dispose of the Remedies query objects. The
                                // ModDeclare command and adapter fields still hold them
                                // afterwards, and each query in this method assigns new ones
                                // before it runs.
                                dv.Dispose();
                                dt.Dispose();
                                ModDeclare.SQLiteDataAdapter1.Dispose();
                                ModDeclare.SQLiteCommand1.Dispose();
                            }
                            break;
                        case 5:    // Select
							// Adds the clicked BookChap object itself, unless List.Contains
							// already finds it by BookChap equality.
							if (outlineView.SelectedRow > -1 && !thisRlw.dsRemSel.BookChaps.Contains((BookChap)outlineView.ItemAtRow(outlineView.SelectedRow)))
                                {
                                thisRlw.treRemSel.DataSource = null;
                                thisRlw.dsRemSel.BookChaps.Add((BookChap)outlineView.ItemAtRow(outlineView.SelectedRow));
                                thisRlw.treRemSel.DataSource = thisRlw.dsRemSel;
                                thisRlw.treRemSel.Delegate = new RxSearchOutlineDelegate((thisRlw.dsRemSel));
                            }
                            break;
                        case 6:    // Remove
							if (outlineView.SelectedRow > -1)
                            {
                                // The row index is used as the index into dsRemSel, which matches
                                // as long as this view shows that list's top-level items in order.
                                int iRow = (int)outlineView.SelectedRow;
                                thisRlw.treRemSel.DataSource = null;
                                thisRlw.dsRemSel.BookChaps.RemoveAt(iRow);
                                thisRlw.treRemSel.DataSource = thisRlw.dsRemSel;
                                thisRlw.treRemSel.Delegate = new RxSearchOutlineDelegate((thisRlw.dsRemSel));
                            }
                            break;
                        }
                    break;
                case "GalroVex.FrmSearch":
                    (thisLwi) = (FrmSearch)((NSView)outlineView).Window;
                    // Only the view tagged 0 with a selection adds to ov2's list. dsData2 is
                    // created on first use, and no duplicate check is made.
                    if (((long)outlineView.Tag == 0) && (outlineView.SelectedRow > -1))
                        {
                        if (thisLwi.dsData2 == null)
                            thisLwi.dsData2 = new BookChapOutlineDataSource();
                        thisLwi.ov2.DataSource = null;
                        thisLwi.dsData2.BookChaps.Add((BookChap)outlineView.ItemAtRow(outlineView.SelectedRow));
                        thisLwi.ov2.DataSource = thisLwi.dsData2;
                        thisLwi.ov2.Delegate = new RxSrchKFOutlineDelegate(thisLwi.dsData2);
                    }
                    break;
            }
        }
        #endregion
    }
    /// <summary>
    /// Drives a flat table of BookChap names from a RemedyDataSource. Every column shows the item's
    /// Name.
    /// </summary>
    public class RemedyDelegate : NSTableViewDelegate
    {
        const string CellIdentifier = "TableCell";
        RemedyDataSource DataSource;
        #region Constructors
        public RemedyDelegate(RemedyDataSource datasource)
        {
            this.DataSource = datasource;
        }
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        { 
            // All columns share the TableCell identifier, so a field made for one column can be
            // reused in another.
            NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = CellIdentifier;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
            }
            // Setup view based on the column selected
            if (row < DataSource.XRL.Count)
            {
                // The row is an index into XRL. The check above leaves rows at or past its count
                // with no text set.
                BookChap thisCell = DataSource.XRL[(int)row];
                if (tableColumn.Title == "Name")
                    view.StringValue = thisCell.Name;
                else
                    view.StringValue = thisCell.Name;
            }
            return view;
        }
        #endregion
        #region Private Variables
        #endregion
        #region Override Methods
        public override void SelectionDidChange(NSNotification notification)
        {
        }
        public override bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex)
        {
            return true;
        }
        #endregion
        #region Private Methods
        #endregion
    }
    /// <summary>
    /// Holds the table's rows in XRL. The table asks this class only for the row count, and
    /// RemedyDelegate reads XRL for the cell text.
    /// </summary>
    public class RemedyDataSource : NSTableViewDataSource
    {
        #region Private Variables
        internal List<BookChap> XRL = new List<BookChap>();
        #endregion
        #region Constructors
        public RemedyDataSource()
        {
        }
        #endregion
        #region Override Methods
        /// <summary>
        /// Any key sorts by Name, ignoring case under the current culture, and descending order
        /// negates the comparison. For example, ascending puts a before B, and descending reverses
        /// them.
        /// </summary>
        public void Sort(string key, bool ascending)
        {
            switch (key)
            {
                case "Name":
                default:
                    if (ascending == true)
                    {
                        XRL.Sort(delegate (BookChap x, BookChap y)
                        {      
                            return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                        });
                    }
                    else
                    {
                        XRL.Sort(delegate (BookChap x, BookChap y)
                        {      
                            return -1 * String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                        });
                    }
                    break;
            }
        }
        public override nint GetRowCount(NSTableView tableView)
        {
            return XRL.Count;
        }
        #endregion
    }
    /// <summary>
    /// Delegate for the FrmSearch views whose data sources are kngData and kngSelData. The chosen
    /// items are shown in lstMMKingSel.
    /// </summary>
    public class ClassDelegate : NSOutlineViewDelegate
    {
        const string CellIdentifier = "BookChapCell";
        ClassDataSource DataSource;
        #region Constructors
        public ClassDelegate(ClassDataSource datasource)
        {
            this.DataSource = datasource;
        }
        #endregion
        #region Protected Methods
        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        { 
            BookChap thisCell = item as BookChap;
            // This pattern allows you reuse existing views when they are no-longer in use.
            // If the returned view is null, you instance up a new view
            // If a non-null view is returned, you modify it enough to reflect the new data
            NSTextField view = (NSTextField)outlineView.MakeView(tableColumn.Title, this);
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = tableColumn.Title;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
            }
            // The Tag keeps the row so that the EditingEnded handler can look the item up again.
            // Edited text always goes to Name.
            view.Tag = (nint)outlineView.RowForItem(item);
            view.EditingEnded += (sender, e) =>
            {
                BookChap bc = outlineView.ItemAtRow((int)view.Tag) as BookChap;
                if (view.Identifier == "Name")
                    bc.Name = view.StringValue;
                else
                    bc.Name = view.StringValue; 
            };
            // Only the Name column gets text, and SizeToFit then sizes the field to that text.
            if (tableColumn.Title == "Name")
                view.StringValue = thisCell.Name;

            view.SizeToFit();
            return view;
        }
        public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
        {
            return true;
        }
        public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
        {
            return true;
        }
        /// <summary>
        /// A click in the kngData view appends the item to kngSelData with no duplicate check, and
        /// a click in the kngSelData view removes that row by index. In both cases lstMMKingSel is
        /// bound again with a new delegate, and an exception is shown as a message instead of being
        /// passed on.
        /// </summary>
        public override void SelectionDidChange(NSNotification notification)
        {
            var outlineView = (NSOutlineView)notification.Object;
            FrmSearch thisLwi = (FrmSearch)((NSView)outlineView).Window;
            if (outlineView.SelectedRow < 0)
                return;
            try
            {
                // The view's data source is compared by reference to tell which list was clicked.
                // If it is neither list, lstMMKingSel is only bound again.
                if ((object)outlineView.DataSource == thisLwi.kngData)
                {
                    thisLwi.lstMMKingSel.DataSource = null;
                    thisLwi.kngSelData.BookChaps.Add((BookChap)outlineView.ItemAtRow(outlineView.SelectedRow));
                }
                else if ((object)outlineView.DataSource == thisLwi.kngSelData)
                {
                    int iRow = (int)outlineView.SelectedRow;
                    thisLwi.lstMMKingSel.DataSource = null;
                    thisLwi.kngSelData.BookChaps.RemoveAt(iRow);
                }
                thisLwi.lstMMKingSel.DataSource = thisLwi.kngSelData;
                thisLwi.lstMMKingSel.Delegate = new ClassDelegate(thisLwi.kngSelData);
            }
            catch (Exception thisEx)
            {
                ModMain.ShowMessage(thisEx.Message);
            }
        }
        #endregion	
        
        #region Public Methods
        /// <summary>
        /// Returns the first top-level item in DataSource whose Name starts with the typed text,
        /// ignoring case. The search always starts at the first item, whatever startItem and
        /// endItem are.
        /// </summary>
        public override NSObject GetNextTypeSelectMatch(NSOutlineView outlineView, NSObject startItem, NSObject endItem, string searchString)
        { 				
        	foreach(BookChap thisCell in DataSource.BookChaps)
            {
                if (thisCell.Name.ToLower().StartsWith(searchString.ToLower(), StringComparison.CurrentCultureIgnoreCase))
                {					
					return thisCell;
				}
			}
            return null;
        }
        public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex)
        {
            return true;
        }
        #endregion
    }
    /// <summary>
    /// Outline data source with two levels: the top-level BookChaps and the Chapters list of each
    /// item.
    /// </summary>
    public class ClassDataSource : NSOutlineViewDataSource
    {
        #region Private Variables
        internal List<BookChap> BookChaps = new List<BookChap>();
        #endregion
        #region Constructors
        public ClassDataSource()
        {
        }
        #endregion
        #region Override Methods
        /// <summary>
        /// Any key orders by Name, ignoring case, and descending order negates the comparison. Only
        /// the top-level list is sorted; each item's Chapters keep their order.
        /// </summary>
        public void Sort(string key, bool ascending)
        {
            switch (key)
            {
                case "Name":
                default:
                    if (ascending == true)
                    {
                        BookChaps.Sort(delegate (BookChap x, BookChap y)
                        {      
                            return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                        });
                    }
                    else
                    {
                        BookChaps.Sort(delegate (BookChap x, BookChap y)
                            {      
                                return -1 * String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                            });
                    }
                    break;
            }
        }
        /// <summary>
        /// A null item stands for the root, which counts the top-level entries. Any other item
        /// counts its own Chapters.
        /// </summary>
        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            if (item == null) // Root
                return BookChaps.Count;
            else
                return ((BookChap)item).Chapters.Count;
        }
        /// <summary>
        /// childIndex indexes the same list that GetChildrenCount counted for that item.
        /// </summary>
        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            if (item == null) // Root
                return BookChaps[(int)childIndex];
            else
                return ((BookChap)item).Chapters[(int)childIndex];
        }
        /// <summary>
        /// Only IsProductGroup decides whether an item can expand. For the root, the first
        /// top-level entry is checked.
        /// </summary>
        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            if (item == null) // Root
                return BookChaps[0].IsProductGroup;
            else
                return ((BookChap)item).IsProductGroup;
        }
        /// <summary>
        /// Sorts by the first of the new descriptors.
        /// </summary>
        public override void SortDescriptorsChanged(NSOutlineView outlineView,NSSortDescriptor[] oldDescriptors)
        {
            // Reads the view's current descriptors rather than oldDescriptors. With none set,
            // nothing is sorted or reloaded.
            var descriptors = outlineView.SortDescriptors;
            if (descriptors == null || descriptors.Length == 0)
                return;
            Sort(descriptors[0].Key, descriptors[0].Ascending);
            // ReloadData is needed because Sort reorders the list in place without telling the
            // view.
            outlineView.ReloadData();
        }
        #endregion
    }
}
