/*
 * Loads a tab-separated phrase table and translates texts through it. LoadLocalString fills three
 * shared tables: rows keyed by their first (English) column, rows keyed by string id, and the list
 * of all rows. The lookups pick a column by a 1-based language number and fall back to the given
 * text or the id's name. If the file is absent, the tables stay empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GalroVex
{
	// Resources/Language.txt (UTF-8): one phrase a line, columns split by tabs, English then German.
	// A line whose first column names an ELocGuruStringID holds that id's texts after it.
	internal static class ModLocal
	{
		internal enum ELocGuruStringID
		{
			Feature7_str, Feature20_str, Feature22_str, Feature23_str, Feature24_str, Feature25_str,
			HardCode33_str, HardCode34_str, HardCode35_str, HardCode36_str, HardCode51_str, HardCode53_str, HardCode54_str,
			Hardcode74_str, Hardcode80_str, Hardcode82_str, Hardcode83_str, Hardcode85_str, Hardcode86_str, Hardcode88_str,
			Hardcode94_str, Hardcode101_str, Hardcode104_str, Hardcode110_str, Hardcode113_str, Hardcode114_str,
			Hardcode156_str, Hardcode158_str, hardcode179_str, Hardcode180_str, Version_str
		}

		static Dictionary<string, string[]> dPhrase = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<ELocGuruStringID, string[]> dId = new Dictionary<ELocGuruStringID, string[]>();

		// Keeps every language column: the language is read from the settings only after this runs.
		internal static void LoadLocalString()
		{
			string sPath = string.IsNullOrEmpty(ModDeclare.sResPath) ? Foundation.NSBundle.MainBundle.BundlePath + "/Contents/Resources/" : ModDeclare.sResPath;
			ModDeclare.asLocValue.Clear();
			dPhrase.Clear();
			dId.Clear();
			if (!File.Exists(sPath + "Language.txt"))
			{
				return;
			}
			foreach (string sLine in File.ReadAllLines(sPath + "Language.txt", Encoding.UTF8))
			{
				string[] asCol = sLine.Split('\t');
				// Requiring more than two columns leaves at least two once the id is dropped; the
				// letter test keeps numeric first columns, which Enum.TryParse would accept, out
				// of the id table.
				if (asCol.Length > 2 && asCol[0].Length > 0 && char.IsLetter(asCol[0][0]) && Enum.TryParse(asCol[0], out ELocGuruStringID id))
				{
					// The rest of an id line also enters the phrase table below, keyed by its
					// English text.
					asCol = asCol[1..];
					dId[id] = asCol;
				}
				if (asCol.Length < 2 || asCol[0].Length == 0)
				{
					continue;
				}
				ModDeclare.asLocValue.Add(asCol);
				// TryAdd keeps the first row for a phrase repeated in any case, while asLocValue
				// holds every row.
				dPhrase.TryAdd(asCol[0], asCol);
			}
		}

		static string Column(string[] asRow, int nLang, string sDefault)
		{
			// Example: row {"Save","Speichern"} with nLang 2 gives "Speichern"; nLang 3 or an
			// empty German cell gives sDefault.
			return (nLang >= 1 && nLang <= asRow.Length && asRow[nLang - 1].Length > 0) ? asRow[nLang - 1] : sDefault;
		}

		internal static string GetLocalString(string sText)
		{
			// Language 1 (English) or lower returns the text unchanged without a lookup.
			if (sText == null || ModDeclare.nLangNum < 2 || !dPhrase.TryGetValue(sText, out string[] asRow))
			{
				return sText;
			}
			return Column(asRow, ModDeclare.nLangNum, sText);
		}

		// A text in any language of the table to language nLang (1 English).
		internal static string GetLocalString(string sText, int nLang)
		{
			if (sText == null)
			{
				return sText;
			}
			if (dPhrase.TryGetValue(sText, out string[] asRow))
			{
				return Column(asRow, nLang, sText);
			}
			// A text from any column, such as a German one, is found by this linear scan.
			foreach (string[] asLoc in ModDeclare.asLocValue)
			{
				foreach (string s in asLoc)
				{
					if (string.Compare(s, sText, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return Column(asLoc, nLang, sText);
					}
				}
			}
			return sText;
		}

		internal static string LocGetStr(ELocGuruStringID id)
		{
			if (!dId.TryGetValue(id, out string[] asRow))
			{
				return id.ToString();
			}
			// A missing translation falls back to the English column.
			return Column(asRow, ModDeclare.nLangNum, asRow[0]);
		}
	}
}
