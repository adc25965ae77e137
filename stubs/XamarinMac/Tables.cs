// Stand-in for Xamarin.Mac (AppKit): table and outline views, columns, their delegates and data sources, and the dragging types, written from what GalroVex calls.
// A table asks its data source and delegate as AppKit does (row count, children, views, selection), so what a list shows can be read from the view with GetView.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSTableViewSelectionHighlightStyle : long { None = -1, Regular = 0, SourceList = 1 }
	public enum NSTableViewColumnAutoresizingStyle : ulong { Uniform = 1, FirstColumnOnly = 5 }

	public interface INSTableViewDataSource { }
	public interface INSOutlineViewDataSource { }

	public class NSTableView : NSControl
	{
		readonly List<NSTableColumn> columns = new List<NSTableColumn>();
		NSSortDescriptor[] sortDescriptors = new NSSortDescriptor[0];
		internal List<nint> selection = new List<nint>();
		internal object dataSource, tableDelegate;

		public NSTableView() { }
		public NSTableView(CGRect frameRect) : base(frameRect) { }

		public INSTableViewDataSource DataSource { get => dataSource as INSTableViewDataSource; set { dataSource = value; ReloadData(); } }
		public NSTableViewDelegate Delegate { get => tableDelegate as NSTableViewDelegate; set => tableDelegate = value; }
		public NSTableHeaderView HeaderView { get; set; } = new NSTableHeaderView();
		public NSColor BackgroundColor { get; set; }
		public nfloat RowHeight { get; set; } = 17;
		public bool AllowsMultipleSelection { get; set; }
		public NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
		public NSTableViewColumnAutoresizingStyle ColumnAutoresizingStyle { get; set; }
		public event EventHandler DoubleClick;

		public NSSortDescriptor[] SortDescriptors
		{
			get => sortDescriptors;
			set
			{
				NSSortDescriptor[] old = sortDescriptors;
				sortDescriptors = value ?? new NSSortDescriptor[0];
				if (dataSource is NSOutlineViewDataSource o) o.SortDescriptorsChanged((NSOutlineView)this, old);
				else (dataSource as NSTableViewDataSource)?.SortDescriptorsChanged(this, old);
			}
		}

		public NSTableColumn[] TableColumns() => columns.ToArray();

		public void AddColumn(NSTableColumn tableColumn) => columns.Add(tableColumn);

		public nint RowCount => CountRows();
		internal virtual nint CountRows() => (dataSource as NSTableViewDataSource)?.GetRowCount(this) ?? 0;
		internal virtual void Changed() { }

		public void ReloadData()
		{
			Changed();
			nint n = RowCount;
			selection.RemoveAll(r => r >= n);
		}

		public nint SelectedRow => selection.Count > 0 ? selection[selection.Count - 1] : -1;
		public nint GetRow(CGPoint point) { nint row = (nint)Math.Floor(point.Y / RowHeight); return row >= 0 && row < RowCount ? row : -1; }
		public nint SelectedRowCount => selection.Count;
		public NSIndexSet SelectedRows => NSIndexSet.FromArray(selection.ToArray());
		public bool IsRowSelected(nint row) => selection.Contains(row);

		public void SelectRow(nint row, bool byExtendingSelection)
		{
			if (row < 0 || row >= RowCount) return;
			var rows = byExtendingSelection && AllowsMultipleSelection ? selection.Where(r => r != row).ToList() : new List<nint>();
			rows.Add(row);
			if (rows.Count == selection.Count && !rows.Except(selection).Any()) { selection = rows; return; }
			// Programmatic selection here asks the delegate's SelectionShouldChange and, for an
			// outline view, ShouldSelectItem before changing anything; AppKit consults those only
			// when the user changes the selection.
			if (!ShouldChange()) return;
			if (tableDelegate is NSOutlineViewDelegate d && !d.ShouldSelectItem((NSOutlineView)this, ((NSOutlineView)this).ItemAtRow(row))) return;
			selection = rows;
			Notify();
		}

		public void DeselectRow(nint row)
		{
			if (!selection.Contains(row) || !ShouldChange()) return;
			selection.Remove(row);
			Notify();
		}

		public void DeselectAll(NSObject sender)
		{
			if (selection.Count == 0 || !ShouldChange()) return;
			selection.Clear();
			Notify();
		}

		public void SelectAll(NSObject sender)
		{
			nint n = RowCount;
			if (!AllowsMultipleSelection || selection.Count == n || !ShouldChange()) return;
			selection = Enumerable.Range(0, (int)n).Select(i => (nint)i).ToList();
			Notify();
		}

		bool ShouldChange() => !(tableDelegate is NSTableViewDelegate d) || d.SelectionShouldChange(this);

		/// <summary>
		/// The delegate's SelectionDidChange is called directly; unlike AppKit, nothing is posted
		/// to the notification center, so other observers of the selection notification hear
		/// nothing.
		/// </summary>
		internal void Notify()
		{
			var n = NSNotification.FromName(this is NSOutlineView ? "NSOutlineViewSelectionDidChangeNotification" : "NSTableViewSelectionDidChangeNotification", this);
			(tableDelegate as NSTableViewDelegate)?.SelectionDidChange(n);
			(tableDelegate as NSOutlineViewDelegate)?.SelectionDidChange(n);
		}

		/// <summary>
		/// makeIfNecessary is ignored and the delegate builds the view again on each call; AppKit
		/// returns the view already on screen for that cell instead.
		/// </summary>
		public NSView GetView(nint column, nint row, bool makeIfNecessary)
		{
			if (column < 0 || column >= columns.Count || row < 0 || row >= RowCount) return null;
			if (tableDelegate is NSOutlineViewDelegate d) return d.GetView((NSOutlineView)this, columns[(int)column], ((NSOutlineView)this).ItemAtRow(row));
			return (tableDelegate as NSTableViewDelegate)?.GetViewForItem(this, columns[(int)column], row);
		}

		public override bool IsFlipped => true;
		/// <summary>
		/// Always null in this stub, so no view comes from a nib or the reuse queue as AppKit gives
		/// for a registered identifier.
		/// </summary>
		public NSView MakeView(string identifier, NSObject owner) => null;
		/// <summary>
		/// Does nothing here; AppKit scrolls the enclosing view to the row.
		/// </summary>
		public void ScrollRowToVisible(nint row) { }

		/// <summary>
		/// Rows are taken as RowHeight apart with no intercell spacing, modifier keys are ignored,
		/// and a click below the last row keeps the selection, where AppKit by default clears it.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			nint row = (nint)Math.Floor(ConvertPointFromView(theEvent.LocationInWindow, null).Y / RowHeight);
			SelectRow(row, false);
			if (theEvent.ClickCount == 2 && row >= 0 && row < RowCount) DoubleClick?.Invoke(this, EventArgs.Empty);
		}
	}

	public class NSOutlineView : NSTableView
	{
		readonly HashSet<NSObject> expanded = new HashSet<NSObject>(ReferenceEqualityComparer.Instance);
		List<NSObject> rows;

		public NSOutlineView() { }

		public new INSOutlineViewDataSource DataSource { get => dataSource as INSOutlineViewDataSource; set { dataSource = value; ReloadData(); } }
		public new NSOutlineViewDelegate Delegate { get => tableDelegate as NSOutlineViewDelegate; set => tableDelegate = value; }
		public NSTableColumn OutlineTableColumn { get; set; }
		public nfloat IndentationPerLevel { get; set; } = 16;
		public bool IndentationMarkerFollowsCell { get; set; } = true;
		public bool AutoresizesOutlineColumn { get; set; } = true;

		NSOutlineViewDataSource Source => dataSource as NSOutlineViewDataSource;

		List<NSObject> Rows
		{
			get
			{
				if (rows == null)
				{
					rows = new List<NSObject>();
					if (Source != null) AddChildren(null);
				}
				return rows;
			}
		}

		void AddChildren(NSObject item)
		{
			foreach (NSObject child in Children(item))
			{
				rows.Add(child);
				if (expanded.Contains(child)) AddChildren(child);
			}
		}

		IEnumerable<NSObject> Children(NSObject item)
		{
			nint n = Source?.GetChildrenCount(this, item) ?? 0;
			for (nint i = 0; i < n; i++) yield return Source.GetChild(this, i, item);
		}

		internal override nint CountRows() => Rows.Count;
		internal override void Changed() => rows = null;

		public NSObject ItemAtRow(nint row) => row >= 0 && row < Rows.Count ? Rows[(int)row] : null;
		public nint RowForItem(NSObject item) => Rows.FindIndex(i => ReferenceEquals(i, item));
		public bool IsExpandable(NSObject item) => item != null && Source != null && Source.ItemExpandable(this, item);
		public bool IsItemExpanded(NSObject item) => item != null && expanded.Contains(item);

		public void ExpandItem(NSObject item) => ExpandItem(item, false);

		public void ExpandItem(NSObject item, bool expandChildren)
		{
			if (!IsExpandable(item)) return;
			if (!expanded.Contains(item))
			{
				if (Delegate != null && !Delegate.ShouldExpandItem(this, item)) return;
				Relayout(() => expanded.Add(item));
			}
			if (expandChildren)
				foreach (NSObject child in Children(item).ToList()) ExpandItem(child, true);
		}

		public void CollapseItem(NSObject item) => CollapseItem(item, false);

		public void CollapseItem(NSObject item, bool collapseChildren)
		{
			if (IsItemExpanded(item)) Relayout(() => Collapse(item, collapseChildren));
		}

		void Collapse(NSObject item, bool collapseChildren)
		{
			if (!expanded.Remove(item) || !collapseChildren) return;
			foreach (NSObject child in Children(item).ToList()) Collapse(child, true);
		}

		void Relayout(Action change)
		{
			List<NSObject> items = selection.Select(ItemAtRow).ToList();
			change();
			rows = null;
			selection = items.Select(RowForItem).Where(r => r >= 0).ToList();
			if (selection.Count != items.Count) Notify();
		}
	}

	public class NSTableColumn : NSObject
	{
		/// <summary>
		/// The identifier is dropped here; AppKit keeps it as the column's Identifier.
		/// </summary>
		public NSTableColumn(string identifier) { }

		public string Title { get => HeaderCell.Title; set => HeaderCell.Title = value ?? ""; }
		public NSTableHeaderCell HeaderCell { get; } = new NSTableHeaderCell();
		public NSCell DataCell { get; set; } = new NSTextFieldCell();
		public nfloat Width { get; set; } = 100;
		public nfloat MinWidth { get; set; } = 10;
		public bool Editable { get; set; } = true;
		public bool Hidden { get; set; }
		public NSSortDescriptor SortDescriptorPrototype { get; set; }
	}

	public class NSTableHeaderCell : NSTextFieldCell { }
	public class NSTableHeaderView : NSView { }

	public class NSTableViewDelegate : NSObject
	{
		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
		public virtual bool SelectionShouldChange(NSTableView tableView) => true;
		public virtual void SelectionDidChange(NSNotification notification) { }
		public virtual bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex) => true;
		public virtual void MouseDownInHeaderOfTableColumn(NSTableView tableView, NSTableColumn tableColumn) { }
	}

	public class NSTableViewDataSource : NSObject, INSTableViewDataSource
	{
		public virtual nint GetRowCount(NSTableView tableView) => 0;
		public virtual void SortDescriptorsChanged(NSTableView tableView, NSSortDescriptor[] oldDescriptors) { }
	}

	public class NSOutlineViewDelegate : NSObject
	{
		public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
		public virtual bool ShouldExpandItem(NSOutlineView outlineView, NSObject item) => true;
		public virtual bool ShouldSelectItem(NSOutlineView outlineView, NSObject item) => true;
		public virtual void SelectionDidChange(NSNotification notification) { }
		public virtual bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex) => true;
		public virtual NSObject GetNextTypeSelectMatch(NSOutlineView outlineView, NSObject startItem, NSObject endItem, string searchString) => null;
		public virtual nfloat GetRowHeight(NSOutlineView outlineView, NSObject item) => outlineView.RowHeight;
	}

	public class NSOutlineViewDataSource : NSObject, INSOutlineViewDataSource
	{
		public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) => 0;
		public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) => false;
		public virtual void SortDescriptorsChanged(NSOutlineView outlineView, NSSortDescriptor[] oldDescriptors) { }
	}

	[Flags]
	public enum NSDragOperation : ulong { None = 0, Copy = 1 }

	public interface INSDraggingSource { }

	public class NSDraggingInfo : NSObject
	{
		public CGPoint DraggingLocation { get; set; }
		public NSObject DraggingSource { get; set; }
	}

	public class NSDraggingSession : NSObject { }

	public class NSDraggingItem : NSObject
	{
		public NSDraggingItem(NSObject pasteboardWriter) { }
		public CGRect DraggingFrame { get; set; }
	}
}
