using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;

namespace GalroVex
{
	internal partial class ModMain
	{
		// Puts the window's title and the texts of its controls into the current language.
		internal static void SetLocalText(NSWindow w)
		{
			if (w == null)
			{
				return;
			}
			w.Title = ModLocal.GetLocalString(w.Title);
			SetLocalText(w.ContentView);
		}

		// Labels (not editable fields, which hold the user's text), button and box titles, tab
		// labels and column titles, through all subviews.
		internal static void SetLocalText(NSView v)
		{
			if (v == null)
			{
				return;
			}
			if (v is NSButton b)
			{
				b.Title = ModLocal.GetLocalString(b.Title);
			}
			else if (v is NSTextField t && !t.Editable)
			{
				t.StringValue = ModLocal.GetLocalString(t.StringValue);
			}
			else if (v is NSBox x)
			{
				x.Title = ModLocal.GetLocalString(x.Title);
			}
			else if (v is NSTabView tv)
			{
				foreach (NSTabViewItem item in tv.Items)
				{
					item.Label = ModLocal.GetLocalString(item.Label);
					SetLocalText(item.View);
				}
			}
			else if (v is NSTableView tb)
			{
				foreach (NSTableColumn c in tb.TableColumns())
				{
					c.Title = ModLocal.GetLocalString(c.Title);
				}
			}
			foreach (NSView sv in v.Subviews)
			{
				SetLocalText(sv);
			}
		}

		internal static void SetLocalText(NSMenu m)
		{
			if (m == null)
			{
				return;
			}
			for (int i = 0; i < m.Count; i++)
			{
				NSMenuItem mi = m.ItemAt(i);
				mi.Title = ModLocal.GetLocalString(mi.Title);
				SetLocalText(mi.Submenu);
			}
		}

		internal static string NulltoBlank(object o)
		{
			return o == null || o is DBNull ? "" : o.ToString();
		}

		internal static int NulltoZero(object o)
		{
			return o == null || o is DBNull ? 0 : Convert.ToInt32(o);
		}

		// Height of the text wrapped to the given width.
		internal static nfloat TextHeight(NSAttributedString s, nfloat width)
		{
			return s.BoundingRectWithSize(new CGSize(width, nfloat.MaxValue), NSStringDrawingOptions.UsesLineFragmentOrigin).Height;
		}

		// Text attributes for a font record: face (a bold face when Bold), size, colour, slant for
		// Italic as elsewhere in the program, and a single underline.
		internal static NSStringAttributes SetColorFont(ModDeclare.MyFont f)
		{
			NSFont font = null;
			if (f.Bold && f.Name != null && !f.Name.Contains("bold", StringComparison.OrdinalIgnoreCase))
			{
				font = NSFont.FromFontName(f.Name + "-Bold", f.Size);
			}
			font ??= NSFont.FromFontName(f.Name ?? ModDeclare.sDefaultFont, f.Size) ?? NSFont.FromFontName(f.Bold ? ModDeclare.sDefaultBoldFont : ModDeclare.sDefaultFont, f.Size);
			NSStringAttributes sa = new NSStringAttributes { Font = font };
			if (f.Colour != null)
			{
				sa.ForegroundColor = f.Colour;
			}
			if (f.Italic)
			{
				sa.Obliqueness = 0.3f;
			}
			if (f.Underline)
			{
				sa.SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);
			}
			return sa;
		}

		internal static NSStringAttributes SetColorFontBold(ModDeclare.MyFont f)
		{
			f.Bold = true;
			return SetColorFont(f);
		}

		// First letter upper case, the rest lower case: "nat-m." gives "Nat-m.".
		internal static string UpperLower(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
		}

		internal static bool IsShiftKeyDown(NSEvent e)
		{
			return e.ModifierFlags.HasFlag(NSEventModifierMask.ShiftKeyMask);
		}

		// Font names carry the family first (e.g. "TimesNewRomanPS-BoldMT"), so a listed family is
		// matched at the start of the name.
		internal static bool FontIsInList(string sFont, List<string> list)
		{
			return list.Exists(s => sFont.StartsWith(s, StringComparison.OrdinalIgnoreCase));
		}

		// Text in sColumn of the sTable row whose sKeyColumn is nValue; "" when there is none.
		internal static string GetFieldString(string sKeyColumn, int nValue, string sTable, string sColumn)
		{
			try
			{
				if (ModDeclare.SQLiteConnection1.State != System.Data.ConnectionState.Open)
					ModDeclare.SQLiteConnection1.Open();
				using (SqliteCommand cmd = new SqliteCommand("SELECT [" + sColumn + "] FROM [" + sTable + "] WHERE [" + sKeyColumn + "]=@value;", ModDeclare.SQLiteConnection1))
				{
					cmd.Parameters.AddWithValue("@value", nValue);
					return NulltoBlank(cmd.ExecuteScalar());
				}
			}
			catch (Exception ex)
			{
				ModMain2.WriteLog(ex.Message, "GetFieldString " + sTable);
				return "";
			}
		}

		internal static string FieldNameTranslate(string sField)
		{
			return ModLocal.GetLocalString(sField);
		}

		// The grade is the ten-thousands part of a remedy code: 30123 is grade 3.
		internal static int GetGradeValue(int iCodeRem)
		{
			return iCodeRem / 10000;
		}
	}
}
