/*
 * A combo box data source backed by a plain string list. The list is filled from one DataView
 * column, passed through localization. It can also append every Remedy name from cases.db,
 * unlocalized and after the column values. Completion and lookup compare ignoring case under the
 * invariant culture.
 */
using System;
using System.Data;
using AppKit;
using Foundation;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace GalroVex
{
	/// <summary>
	/// Combo box data source
	/// </summary>
	internal class MessageTypeDataSource : NSComboBoxDataSource
	{

		/// <summary>
		/// Control implementation
		/// </summary>

		public List<string> listitems = new List<string>();

		public override string CompletedString(NSComboBox comboBox, string uncompletedString)
		{
            StringComparison comp;
            comp = StringComparison.InvariantCultureIgnoreCase;
			// Find returns the first match in list order, or null when no item starts with the
			// typed text. For example, typing "ac" against ["Acute", "Active"] completes to
			// "Acute".
			return listitems.Find(i => i.StartsWith(uncompletedString, comp));
		}

		public override nint IndexOfItem(NSComboBox comboBox, string value)
		{
			StringComparison comp = StringComparison.InvariantCultureIgnoreCase;
			// FindIndex gives -1 when no item equals the value.
			return listitems.FindIndex(i => i.Equals(value, comp));
		}

		public override nint ItemCount(NSComboBox comboBox)
		{
			return listitems.Count;
		}

		public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
		{
			string s;
			s = listitems[(int)index];

			NSMutableAttributedString m;
			m = new NSMutableAttributedString(s);
			// The range covers the whole string, so the unbold trait applies to every character of
			// the item.
			NSRange myRange = new NSRange(0, s.Length);
			m.BeginEditing();
			m.ApplyFontTraits(NSFontTraitMask.Unbold, myRange);
			m.EndEditing();

			return NSObject.FromObject(m);

		}

		public MessageTypeDataSource(DataView dv, string field1)
		{
			for (int i = 0; i < dv.Count; i++)
			{
				// add with localization
				listitems.Add((string)(NSString)ModLocal.GetLocalString(dv[i][field1].ToString()));
			}
		}

		public MessageTypeDataSource(DataView dv, string field1, bool bHasRemedyTable)
		{
			for (int i = 0; i < dv.Count; i++)
			{
				// add with localization
				listitems.Add((string)(NSString)ModLocal.GetLocalString(dv[i][field1].ToString()));
			}

			// optional add a Remedy
			if (bHasRemedyTable == true)
			{
				// The database file is expected under the document path; the Remedy rows are read
				// through this connection before it is closed below.
				SqliteConnection db = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
				dv = ModGlobal.FillDataView("SELECT Remedy.Remedy from Remedy", db);
				for (int i = 0; i < dv.Count; i++)
				{
					// add without localization
					listitems.Add((string)(NSString)dv[i]["Remedy"].ToString());
				}
				db.Close();
			}
		}
	}
}
