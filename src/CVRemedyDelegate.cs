/*
 * An outline view delegate that shows BookChap names in the remedy columns. Each outline view's
 * Tag picks which remedy text field of the consultation window gets the chosen name: 0, 1 and 2
 * map to txtRx1, txtRx2 and txtRx3. The localized "None" entry becomes an empty string.
 * Type-select searches the data source passed to the constructor.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
	public class CVRemedyDelegate : NSOutlineViewDelegate
	{
		const string CellIdentifier = "RemedyCell";
		CVRemedyDataSource DataSource;

		public CVRemedyDelegate(CVRemedyDataSource datasource)
		{
			DataSource = datasource;
		}

		/// <summary>
		/// NSOutlineViewDelegate GetView override
		/// </summary>

		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			BookChap c = item as BookChap;
			NSTextField v = null;

			// Views are reused per column title. When none is available, a borderless, read-only
			// text field is made under that title.
			v = (NSTextField)outlineView.MakeView(tableColumn.Title, this);

			if (v == null)
			{
				NSTextField t = new NSTextField();
				t.Identifier = tableColumn.Title;
				t.BackgroundColor = NSColor.Clear;
				t.Bordered = false;
				t.Selectable = false;
				t.Editable = false;
				v = t;
			}
			// The row number is kept in Tag so the EditingEnded handler can look the item up again
			// and copy the edited text back into its Name.
			v.Tag = outlineView.RowForItem(item);
			v.EditingEnded += (object sender, EventArgs e) => {
				BookChap bc = outlineView.ItemAtRow(v.Tag) as BookChap;
				bc.Name = v.StringValue;
			};

			// Only the listed column titles receive the item's Name. A cell in any other column
			// keeps whatever text it already had.
			switch (tableColumn.Title)
			{
				case "Remedy":
				case "Remedy 1":
				case "Remedy 2":
				case "Remedy 3":
				case "Arznei":
				case "Arznei 1":
				case "Arznei 2":
				case "Arznei 3":
					v.StringValue = c.Name;
					break;
			}
			v.SizeToFit();
			return v;
		}

		public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
		{
			return true;
		}

		public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
		{
			// Get The Window
			frmCVConsultation f;
			f = (frmCVConsultation)outlineView.Window;

			// get the name (rather none)
			string s;
			s = ((BookChap)item).Name;
			if (s == ModLocal.GetLocalString("None"))
			{
				s = "";
			}
			// Get the Tag from outlineview in order to identify which one to set
			nint t = outlineView.Tag;
			// A Tag other than 0, 1 or 2 changes no field. Selection is allowed in every case.
			switch (t)
			{
				case 0:
					f.txtRx1.StringValue = s;
					break;
				case 1:
					f.txtRx2.StringValue = s;
					break;
				case 2:
					f.txtRx3.StringValue = s;
					break;
			}
			return true;
		}

		public override void SelectionDidChange(NSNotification notification)
		{
			NSOutlineView ov;
			ov = (NSOutlineView)notification.Object;

			frmCVConsultation f = (frmCVConsultation)ov.Window;
			// if they are typing we have to avoid trigger from typing
			if (f.bTyping)
			{
				return;
			}

			try
			{
				// SelectedRow is -1 when nothing is selected, and then no field is touched.
				int t = (int)ov.SelectedRow;

				if (t > -1)
				{
					string s;
					s = ((BookChap)ov.ItemAtRow(t)).Name;
					if (s == ModLocal.GetLocalString("None"))
					{
						s = "";
					}
					nint y = ov.Tag;
					switch (y)
					{
						case 0:
							f.txtRx1.StringValue = s;
							break;
						case 1:
							f.txtRx2.StringValue = s;
							break;
						case 2:
							f.txtRx3.StringValue = s;
							break;
					}

				}
				return;
            }
			catch (Exception er)
			{
				ModMain.ShowMessage(er.Message);
			}
		}

		/// <summary>
		/// Only the top-level BookChaps are scanned, in their current sort order, and chapters are
		/// not searched. The first name that starts with the typed text wins, ignoring case. For
		/// example, "ars" picks the first entry beginning with "Ars". Null is returned when none
		/// matches.
		/// </summary>
		public override NSObject GetNextTypeSelectMatch(NSOutlineView outlineView, NSObject startItem, NSObject endItem, string searchString)
		{
			foreach (BookChap c in DataSource.BookChaps)
			{
				if (c.Name.ToLower().StartsWith(searchString.ToLower(), StringComparison.CurrentCultureIgnoreCase))
				{
					return c;
				}
			}
			return null;
		}

		public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}

	}

}
