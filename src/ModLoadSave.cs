/*
 * Persists user settings for clipboard windows, fonts, chart colours and colours, and saves the
 * main window's state. Clipboard and font settings are stored as semicolon-joined strings. They
 * are read through ModMain.GetStringValue with a built default string, and written to the Settings
 * section of ModDeclare.sIniFile through ModMain.SetStringValue. Each Load routine parses its
 * fields by fixed index, in the order its matching Save routine writes them. Font colours are kept
 * apart, as keyed-archived NSColor data in one file per key under ModDeclare.sColPath. SaveINIFile
 * instead edits the settings file as an XML document through IniFileReader and writes it in a
 * single save at the end.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Nevron.Nov.Graphics;
using Foundation;
using AppKit;
using Nevron.Nov.Dom;
using System.Xml.XPath;


namespace GalroVex
{
    static class ModLoadSave
	{
	

		/// <summary>
		/// Fills sA with the settings for clipboard window CIndex, the 1-based number used in the
		/// key "Clipboard N" (SaveClipboardSettings adds 1 to the window's Index). The default
		/// string, split on ';', has 14 fields: 0 "Name", 1 the name, 2 "Client Size", 3 width, 4
		/// height, 5 "Location", 6 x, 7 y, then the Hide Remedies, Windowstate and Show Authors
		/// pairs in 8 to 13. The result replaces the caller's array through ref.
		/// </summary>
		public static void LoadClipboardSettings(ref string[] sA, int CIndex)
		{
			string sKeyVal = null;

			StringBuilder sTmp = new StringBuilder();

			// The default name is the localized "C" string, a space and the clipboard number.
			sTmp.Append("Name;" + ModLocal.GetLocalString("C") + " " + Convert.ToString(CIndex) + ";");
			// Defaults size the window to 80% of the first screen's frame and place it 10% in from
			// the origin; e.g. a 1440 x 900 screen gives Client Size 1152;720 and Location 144;90.
			sTmp.Append("Client Size;" + Convert.ToInt32(0.8 * (double)NSScreen.Screens[0].Frame.Width) + ";" + Convert.ToInt32(0.8d * (double)NSScreen.Screens[0].Frame.Height) + ";");
			sTmp.Append("Location;" + Convert.ToInt32(0.1 * (double)NSScreen.Screens[0].Frame.Width) + ";" + Convert.ToInt32(0.1 * (double)NSScreen.Screens[0].Frame.Height) + ";");
			sTmp.Append("Hide Remedies;true;");
			// Windowstate is appended without a trailing ';' and the next append starts with one,
			// so every field stays separated by exactly one ';'.
			sTmp.Append("Windowstate;0");
			sTmp.Append(";Show Authors;false");

			// GetStringValue is given the full default string as its second argument.
			sKeyVal = ModMain.GetStringValue("Clipboard " + Convert.ToString(CIndex), sTmp.ToString());

			sA = sKeyVal.Split(";".ToCharArray());

			// The header comparisons run left to right with ||. A value whose first field is
			// "Name" but which is too short to reach index 2 or 5 throws IndexOutOfRangeException.
			// The catch then resets sA to the defaults, just as a failed check does. A value
			// passing the checks has at least ten fields (upper bound 9 or more).
			try {
				// if the stored value is not in the expected format
				if (string.Compare(sA[0], "Name", true) != 0 || string.Compare(sA[2], "Client Size", true) != 0 || string.Compare(sA[5], "Location", true) != 0 || sA.GetUpperBound(0) < 9) {
					// change the values
					sA = sTmp.ToString().Split(";".ToCharArray());
					// After a reset the name field is passed through ModLocal.GetLocalString, here
					// and in the catch.
					sA[1] = ModLocal.GetLocalString(sA[1]);
				}

				// Width repair: a non-numeric width, or one under 20% of the screen width, becomes
				// 78% of it. E.g. on a 1440-wide screen, a stored 200 is below 288 and becomes
				// 1123 (1123.2 truncated by the int cast). These repair values differ from the 80%
				// defaults built above.
				if (!Simulate.IsNumeric(sA[3])) {
					sA[3] = ((int)(0.78 * (double)NSScreen.Screens[0].Frame.Width)).ToString();
				}
				if (Convert.ToDouble(sA[3]) < 0.2 * (double)NSScreen.Screens[0].Frame.Width) {
					sA[3] = ((int)(0.78 * (double)NSScreen.Screens[0].Frame.Width)).ToString();
				}

				// Height has the same 20% floor but is repaired to 40% of the screen height, e.g.
				// 360 on a 900-high screen.
				if (!Simulate.IsNumeric(sA[4])) {
					sA[4] = ((int)(0.4 * (double)NSScreen.Screens[0].Frame.Height)).ToString();
				}
				if (Convert.ToDouble(sA[4]) < 0.2 * (double)NSScreen.Screens[0].Frame.Height) {
					sA[4] = ((int)(0.4 * (double)NSScreen.Screens[0].Frame.Height)).ToString();
				}

				// Location x must lie within 0 to the screen width inclusive, else it becomes 11%
				// of the width, e.g. 158 on a 1440-wide screen.
				if (!Simulate.IsNumeric(sA[6])) {
					sA[6] = ((int)(0.11 * (double)NSScreen.Screens[0].Frame.Width)).ToString();
				}
				if (Convert.ToDouble(sA[6]) < 0 || Convert.ToDouble(sA[6]) > (double)NSScreen.Screens[0].Frame.Width) {
					sA[6] = ((int)(0.11 * (double)NSScreen.Screens[0].Frame.Width)).ToString();
				}

				// Location y is bounded the same way by the screen height and repaired to 30% of
				// it, e.g. 270 on a 900-high screen.
				if (!Simulate.IsNumeric(sA[7])) {
					sA[7] = ((int)(0.3 * (double)NSScreen.Screens[0].Frame.Height)).ToString();
				}
				if (Convert.ToDouble(sA[7]) < 0 || Convert.ToDouble(sA[7]) > (double)NSScreen.Screens[0].Frame.Height) {
					sA[7] = ((int)(0.3 * (double)NSScreen.Screens[0].Frame.Height)).ToString();
				}

			} catch {
				// change the values
				sA = sTmp.ToString().Split(";".ToCharArray());
				sA[1] = ModLocal.GetLocalString(sA[1]);
			}
		}

		/// <summary>
		/// Writes one clipboard window's name, frame and Hide Remedies flag in the same field order
		/// LoadClipboardSettings parses: width and height at 3 and 4, x and y at 6 and 7.
		/// </summary>
		public static void SaveClipboardSettings(FrmClipController f)
		{
			// The window's zero-based Index becomes the 1-based number in the "Clipboard N" key
			// that LoadClipboardSettings reads.
			int CIndex = f.Index + 1;
			StringBuilder sTmp = new StringBuilder();

			sTmp.Append("Name;" + ModDeclare.gaCBSet[f.Index].Username + ";");
			// Size is the whole window frame, and X,Y is its origin, which in AppKit screen
			// coordinates is the window's lower-left corner.
			sTmp.Append("Client Size;" + f.Window.Frame.Width + ";" + f.Window.Frame.Height + ";");
			sTmp.Append("Location;" + f.Window.Frame.X + ";" + f.Window.Frame.Y);
			// Field 9 holds bShowClipNoRem's True/False text, and Windowstate and Show Authors are
			// written as the fixed values 0 and false.
			sTmp.Append(";Hide Remedies;" + f.Window.bShowClipNoRem.ToString());
			sTmp.Append(";Windowstate;0");
			sTmp.Append(";Show Authors;false");

			ModMain.SetStringValue("Settings", "Clipboard " + Convert.ToString(CIndex), sTmp.ToString(), ModDeclare.sIniFile);
		}

        /// <summary>
        /// Loads a font from key sKeyName into fnt, with nDefault as the default point size. The
        /// stored value has seven ';' fields: 0 "Name", 1 font name, 2 size, 3 bold, 4 a colour
        /// placeholder that is never read, 5 italic and 6 underline. This matches what
        /// SaveFontSettings(string, MyFont) writes. The colour itself comes from a separate file
        /// via LoadColour.
        /// </summary>
        public static void LoadFontSettings(string sKeyName, int nDefault, ref ModDeclare.MyFont fnt)
        {
            string[] sKeyVal = null;

            StringBuilder sTmp = new StringBuilder();

            // Keys containing Primary, Rep Symptom or Rx Compare Rubric default to the bold
            // default font, others to the plain one; the other two overloads use the same test.
            if (sKeyName.Contains("Primary") || sKeyName.Contains("Rep Symptom") || sKeyName.Contains("Rx Compare Rubric")) {
                sTmp.Append("Name;" + ModDeclare.sDefaultBoldFont + ";");
            } else {
                sTmp.Append("Name;" + ModDeclare.sDefaultFont + ";");
            }

            // Fields 3 to 6 default to False, NSColor.Black's text (ignored on load), False and
            // False.
            sTmp.Append(nDefault + ";False;" + NSColor.Black + ";");
            sTmp.Append("False;False");

            sKeyVal = ModMain.GetStringValue(sKeyName, sTmp.ToString()).Split(";".ToCharArray());

            try {
                // Only field 0 is checked; a value that starts with "Name" but has too few fields
                // throws further on and ends in the catch.
                if (sKeyVal[0] != "Name") {
                    sKeyVal = sTmp.ToString().Split(";".ToCharArray());
                }

                fnt.Name = sKeyVal[1];

                // Override the XRM regional settings as GalroVex standardises on EN-US.

                // I was using the IndexOf Decimal, however the regional settings can still affect this.
                // The method that came to mind was to see if the regional settings has Dot or Comma as the
                // decimal. The changing of settings is still an issue. I think 0.5 is in every part of the world
                // so using this seems to make sense.

                string _with1 = 0.5.ToString();
                // set the search to None and replace to None and just incase it all fails
                string sUSRS = null;
                string sLocRS = null;
                // if regional settings is dot
                if (_with1.IndexOf(".") > -1)
                {
                    // replace with comma
                    sLocRS = ",";
                    sUSRS = ".";
                    // if regional settings is comma
                }
                else if (_with1.IndexOf(",") > -1)
                {
                    // replace with dot
                    sLocRS = ".";
                    sUSRS = ",";
                }
                else
                {
                    // When 0.5 formats with neither '.' nor ',', Substring(1, 0) yields an empty
                    // string. IndexOf of an empty string returns 0, so the Replace below is
                    // reached and throws ArgumentException for the empty old value, and the catch
                    // loads the defaults.
                    sLocRS = _with1.Substring(1, 0);
                    sUSRS = sLocRS;
                }


                // Rewrites the stored size into the current culture's separator before parsing,
                // because Convert.ToSingle(string) uses the current culture. E.g. "10.5" saved
                // under a dot culture becomes "10,5" under a comma culture and parses to 10.5.
                if (sKeyVal[2].IndexOf(sLocRS) > -1)
                {
                    sKeyVal[2] = sKeyVal[2].Replace(sLocRS, sUSRS);
                }

                fnt.Size = System.Convert.ToSingle(sKeyVal[2]);

                // v2.0.14 added italic, underline etc.
                if (sKeyVal.GetUpperBound(0) == 6)
                {
                    // Bold, italic and underline are read only when exactly seven fields are
                    // present; with any other count they keep whatever values fnt already held.
                    fnt.Bold = Convert.ToBoolean(sKeyVal[3]);
                    fnt.Italic = Convert.ToBoolean(sKeyVal[5]);
                    fnt.Underline = Convert.ToBoolean(sKeyVal[6]);
                }
                // The colour comes from the archived NSColor file for key sKeyName + "Colour",
                // defaulting to black, not from field 4.
                fnt.Colour = LoadColour(sKeyName + "Colour", NSColor.Black);
            } catch {
                // Any parse or index error resets every property to the built defaults, with the
                // colour fixed to black and no colour file read. An exception thrown here is not
                // caught and reaches the caller.
                sKeyVal = sTmp.ToString().Split(";".ToCharArray());

                fnt.Name = sKeyVal[1];
                fnt.Size = System.Convert.ToSingle(sKeyVal[2]);
                fnt.Bold = Convert.ToBoolean(sKeyVal[3]);
                fnt.Colour = NSColor.Black;
                fnt.Italic = Convert.ToBoolean(sKeyVal[5]);
                fnt.Underline = Convert.ToBoolean(sKeyVal[6]);
            }
        }
        /// <summary>
        /// Same as the int overload, except that the default size is an nfloat and the key
        /// "Explorer Font" defaults to a white colour instead of black.
        /// </summary>
        public static void LoadFontSettings(string sKeyName, nfloat nFntSz, ref ModDeclare.MyFont fnt)
        {
            string[] sKeyVal = null;
            StringBuilder sTmp = new StringBuilder();

            if ((sKeyName.Contains("Primary") || sKeyName.Contains("Rep Symptom") || sKeyName.Contains("Rx Compare Rubric"))) {
                sTmp.Append("Name;" + ModDeclare.sDefaultBoldFont + ";");
            } else {
                sTmp.Append("Name;" + ModDeclare.sDefaultFont + ";");
            }

            sTmp.Append(nFntSz + ";False;" + NSColor.Black + ";");
            sTmp.Append("False;False");

            sKeyVal = ModMain.GetStringValue(sKeyName, sTmp.ToString()).Split(";".ToCharArray());

            try {
                // check for a value... User could have deleted it manually causing the app to crash
                if (sKeyVal[0] != "Name") {
                    sKeyVal = sTmp.ToString().Split(";".ToCharArray());
                }

                fnt.Name = sKeyVal[1];
                // Override the XRM regional settings as GalroVex standardises on EN-US.

                // I was using the IndexOf Decimal, however the regional settings can still affect this.
                // The method that came to mind was to see if the regional setting has Dot or Comma as the
                // decimal. The changing of settings is still an issue. I think 0.5 is in every part of the world
                // so using this seems to make sense.

                string _with2 = 0.5.ToString();
                // set the search to None and replace to None and just incase it all fails
                string sUSRS = null;
                string sLocRS = null;
                // if regional settings is dot
                if (_with2.IndexOf(".") > -1)
                {
                    // replace with comma
                    sLocRS = ",";
                    sUSRS = ".";
                    // if regional setting is comma
                }
                else if (_with2.IndexOf(",") > -1)
                {
                    // replace with dot
                    sLocRS = ".";
                    sUSRS = ",";
                }
                else
                {
                    // Same empty-separator path as in the int overload: the Replace below throws
                    // and the catch supplies the defaults.
                    sLocRS = _with2.Substring(1, 0);
                    sUSRS = sLocRS;
                }


                if (sKeyVal[2].IndexOf(sLocRS) > -1)
                {
                    sKeyVal[2] = sKeyVal[2].Replace(sLocRS, sUSRS);
                }

                fnt.Size = System.Convert.ToSingle(sKeyVal[2]);

                // v2.0.14 added italic, underline etc.
                if (sKeyVal.GetUpperBound(0) == 6)
                {
                    fnt.Bold = Convert.ToBoolean(sKeyVal[3]);
                    fnt.Italic = Convert.ToBoolean(sKeyVal[5]);
                    fnt.Underline = Convert.ToBoolean(sKeyVal[6]);
                }
                // Only the exact key "Explorer Font" gets the white default; the catch still sets
                // black for it.
                if (sKeyName == "Explorer Font") // 3.4.45
                {
                    fnt.Colour = LoadColour(sKeyName + "Colour", NSColor.White);
                }
                else
                {
                    fnt.Colour = LoadColour(sKeyName + "Colour", NSColor.Black);
                }
            } catch {
                sKeyVal = sTmp.ToString().Split(";".ToCharArray());

                fnt.Name = sKeyVal[1];
                fnt.Size = Convert.ToSingle(sKeyVal[2]);
                fnt.Bold = Convert.ToBoolean(sKeyVal[3]);
                fnt.Colour = NSColor.Black;
                fnt.Italic = Convert.ToBoolean(sKeyVal[5]);
                fnt.Underline = Convert.ToBoolean(sKeyVal[6]);
            }
        }

        /// <summary>
        /// Loads an NSFont directly from the three-field value "Name;font;size", the form
        /// SaveFontSettings(string, NSFont) writes. There is no "Name" check and no separator
        /// rewrite, so the size must parse in the current culture. Any exception in the try reruns
        /// the font creation from the default string.
        /// </summary>
        public static void LoadFontSettings(string sKeyName, nfloat nFntSz, ref NSFont fnt)
        {
            string[] sKeyVal = null;

            StringBuilder sTmp = new StringBuilder();

            if ((sKeyName.Contains("Primary") || sKeyName.Contains("Rep Symptom") || sKeyName.Contains("Rx Compare Rubric"))) {
                sTmp.Append("Name;" + ModDeclare.sDefaultBoldFont + ";");
            } else {
                sTmp.Append("Name;" + ModDeclare.sDefaultFont + ";");
            }

            // The default size is appended with nfloat's own ToString and no trailing ';'.
            sTmp.Append(nFntSz);

            sKeyVal = ModMain.GetStringValue(sKeyName, sTmp.ToString()).Split(";".ToCharArray());

            try {
                fnt = NSFont.FromFontName(sKeyVal[1], Convert.ToSingle(sKeyVal[2]));
            } catch {
                sKeyVal = sTmp.ToString().Split(";".ToCharArray());
                // An exception here is not caught and reaches the caller.
                fnt = NSFont.FromFontName(sKeyVal[1], Convert.ToSingle(sKeyVal[2]));
            }
        }

        // Save Font Settings
        public static void SaveFontSettings(string sKeyName, ModDeclare.MyFont fnt)
        {
            // Writes the seven-field layout that the MyFont overloads of LoadFontSettings parse.
            // Field 4 is the literal "Colour" placeholder, and the real colour goes to its own
            // file through SaveColour.
            StringBuilder sTmp = new StringBuilder();

            sTmp.Append("Name;" + fnt.Name + ";");

            string sColour = "Colour";

            // Size is formatted in the current culture, which is why the loaders swap '.' and ','
            // before parsing. Bold, Italic and Underline are written as True/False, which
            // Convert.ToBoolean reads back.
            sTmp.Append(fnt.Size + ";" + fnt.Bold + ";" + sColour);
            // Added v2.0.14 italic, bold, underline
            sTmp.Append(";" + fnt.Italic + ";" + fnt.Underline);

            ModMain.SetStringValue("Settings", sKeyName, sTmp.ToString(), ModDeclare.sIniFile);
            // SaveColour(NSColor, string) takes the colour first; the key sKeyName + "Colour" must
            // match the one LoadFontSettings passes to LoadColour.
            SaveColour(fnt.Colour, sKeyName + "Colour");
        }

        /// <summary>
        /// Writes the three-field "Name;font;size" form read by LoadFontSettings(string, nfloat,
        /// ref NSFont); no colour or style is kept.
        /// </summary>
        public static void SaveFontSettings(string sKeyName, NSFont fnt)
        {
            StringBuilder sTmp = new StringBuilder();

            sTmp.Append("Name;" + fnt.FontName + ";");
            sTmp.Append(fnt.PointSize);
            ModMain.SetStringValue("Settings", sKeyName, sTmp.ToString(), ModDeclare.sIniFile);
        }

        /// <summary>
        /// Rebuilds ModDeclare.colChartColour with seven colour names under the keys Plants,
        /// Animals, Minerals, Other Energies, Bacteria, Fungi and Viruses, each read from the
        /// setting "Charts:&lt;key&gt;".
        /// </summary>
        internal static void LoadChartColours()
        {
            string sKeyName = null;
            string sKey = null;
            var iCol = ModDeclare.colChartColour.Count;
			// Empties the collection by calling Remove(1) until Count reaches zero. The guard
			// compares Count with the value taken before the loop, so it stops the loop only when
			// the first removal leaves the count unchanged. The method then returns without
			// loading any colours.
			while (ModDeclare.colChartColour.Count > 0) {
				ModDeclare.colChartColour.Remove(1);
				// Just incase
				if (iCol == ModDeclare.colChartColour.Count) return;
			}

			sKeyName = "Charts";

            sKey = "Plants";
            // Values are colour names kept as plain strings, e.g. the default "Green" for Plants.
            string sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "Green");
            ModDeclare.colChartColour.Add(sKey, sCol);

            sKey = "Animals";
            sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "Red");
            ModDeclare.colChartColour.Add(sKey, sCol);

            sKey = "Minerals";
            sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "Blue");
            ModDeclare.colChartColour.Add(sKey, sCol);

            sKey = "Other Energies";
            sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "White");
            ModDeclare.colChartColour.Add(sKey, sCol);

            sKey = "Bacteria";
            sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "Purple");
            ModDeclare.colChartColour.Add(sKey, sCol);

            sKey = "Fungi";
            sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "Brown");
            ModDeclare.colChartColour.Add(sKey, sCol);

            sKey = "Viruses";
            sCol = ModMain.GetStringValue(sKeyName + ":" + sKey, "Orange");
            ModDeclare.colChartColour.Add(sKey, sCol);
        }
        /// <summary>
        /// Writes the seven entries back under the same "Charts:&lt;key&gt;" names. It looks each
        /// one up by key, so it relies on LoadChartColours having filled the collection first.
        /// </summary>
        internal static void SaveChartColours()
        {
            string sKeyName = null;
            string sKey = null;

            sKeyName = "Charts";

            sKey = "Plants";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);

            sKey = "Animals";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);

            sKey = "Minerals";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);

            sKey = "Other Energies";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);

            sKey = "Bacteria";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);

            sKey = "Fungi";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);

            sKey = "Viruses";
            ModMain.SetStringValue("Settings", sKeyName + ":" + sKey, ModDeclare.colChartColour[sKey].ToString(), ModDeclare.sIniFile);
        }


        // Load Colour settings

        public static NColor LoadColour(string sKeyName, NColor sDefault)
        {

            // Reads an HTML colour string for sKeyName, defaulting to sDefault's own HTML form; a
            // value that Nevron's TryParseHtmlColor rejects yields sDefault.
            NColor col;

            if (NColor.TryParseHtmlColor(ModMain.GetStringValue(sKeyName, sDefault.ToHtmlColorString()), out col)) return col;

            return sDefault;
        }
        // Save Colour settings
        public static void SaveColour(string sKeyName, NColor col)
        {
            // Stores col as an HTML colour string, the form LoadColour(string, NColor) parses.
            // This overload takes the key first, unlike SaveColour(NSColor, string).
            ModMain.SetStringValue("Settings", sKeyName, col.ToHtmlColorString(), ModDeclare.sIniFile);
        }

        internal static void SaveColour(NSColor col, string sKeyname)
        {
            // store the color as an NSData instance
            NSData theData = NSKeyedArchiver.ArchivedDataWithRootObject(col);

            // write the data to the colour file

            var fs = new FileStream(ModDeclare.sColPath + sKeyname + ".ini", FileMode.Create, FileAccess.Write);
            // Writes the archived bytes to sColPath + key + ".ini"; FileMode.Create replaces any
            // earlier file for the same key, and any exception reaches the caller.
            BinaryWriter br = new BinaryWriter(fs);

            br.Write(theData.ToArray());

            br.Close();
            fs.Close();
        }

        /// <summary>
        /// Reverses SaveColour(NSColor, string). With no file it returns cDefault without a
        /// message. Data that fails to unarchive or to cast to NSColor, or that unarchives to null,
        /// also gives cDefault. Other failures, such as a read error, show a message and then
        /// return cDefault.
        /// </summary>
        internal static NSColor LoadColour(String sKeyname, NSColor cDefault)
        {
            try
            {
                // read the data from the colour file and unarchive it
                if (File.Exists(ModDeclare.sColPath + sKeyname + ".ini"))
                {
                    var fs = new FileStream(ModDeclare.sColPath + sKeyname + ".ini", FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);

                    var bytes = br.ReadBytes((int)br.BaseStream.Length);
                    fs.Close();
                    NSData theData = NSData.FromArray(bytes);
                    NSColor theObj;

                    // this will throw an exception if the object wasn’t stored this way (e.g. the first launch)
                    try
                    {
                        theObj = (NSColor)NSKeyedUnarchiver.UnarchiveObject(theData);
                    }
                    catch
                    {
                        theObj = cDefault;
                    }
                    if (theObj != null)
                        return theObj;
                    else
                        return cDefault;
                }
                return cDefault;
            }
            catch (Exception err)
            {
                ModMain.ShowMessage(err.Message + " in LoadColour routine");
                return cDefault;
            }

        }


        /// <summary>
        /// Queues SaveINIFile on the main thread, which owns the windows and views it reads, so
        /// the caller is not held up.
        /// </summary>
        internal static void RunSaveINIFile()
        {
            NSApplication.SharedApplication.BeginInvokeOnMainThread(SaveINIFile);
        }

        /// <summary>
        /// Collects window layout, view sizes and many ModDeclare flags into the settings file.
        /// IniF loads the file when it is constructed, and nothing reaches disk until XmlDoc.Save
        /// at the end. An exception outside the inner try therefore loses every change made here.
        /// </summary>
        internal static void SaveINIFile()
        {
            MainWindow f = ModDeclare.mainWindowController.Window;

            IniFileReader IniF = new IniFileReader(ModDeclare.sIniFile);
            // The main window frame is stored as CGRect's ToString text.
            IniF.SetIniValue("Settings", "Main Window", f.Frame.ToString());

            // save last position in repertory
            NSOutlineView nso = f.vwBookView;
            // Repertory, MateriaMedica and Repertory Last Position are updated only when the book
            // outline has a selected row; the last position is the slider sl1's integer value.
            if (nso.SelectedRow > -1)
            {
                IniF.SetIniValue("Settings", "Repertory", ModDeclare.sLastRep);
                IniF.SetIniValue("Settings", "MateriaMedica", ModDeclare.sLastMM);
                if (!ModDeclare.bShowHier)
                {
                    IniF.SetIniValue("Settings", "Repertory Last Position", f.sl1.IntValue.ToString());
                }
                else
                {
                    IniF.SetIniValue("Settings", "Repertory Last Position", f.sl1.IntValue.ToString());
                }
            }

            // Anything thrown in this block, such as the split view having fewer than three
            // subviews, ends the block silently. The settings after the failing line are skipped,
            // but the RXComp entries and later settings are still written and saved.
            try
            {
                // Subviews 0, 1 and 2 of the content view's first subview supply the TreeWidth,
                // CBWidth and MainWidth values. The cast binds before the subtraction, so the tree
                // width is saved one point under its truncated width.
                IniF.SetIniValue("Settings", "TreeWidth", ((int)f.ContentView.Subviews[0].Subviews[0].Frame.Width-1).ToString());
                IniF.SetIniValue("Settings", "CBWidth", ((int)f.ContentView.Subviews[0].Subviews[1].Frame.Width).ToString());
                IniF.SetIniValue("Settings", "MainWidth", ((int)f.ContentView.Subviews[0].Subviews[2].Frame.Width).ToString());
                IniF.SetIniValue("Settings", "Indentation level", ModDeclare.nIndentFactor.ToString());
                IniF.SetIniValue("Settings", "Repertory Columns", ModDeclare.nRepColumns.ToString());
                // Show Hierarchic and Show Remedies are lowercased to true/false; the other flags
                // keep bool's True/False form.
                IniF.SetIniValue("Settings", "Show Hierarchic", ModDeclare.bShowHier.ToString().ToLower());
                IniF.SetIniValue("Settings", "Show remedy count Clipboard", ModDeclare.bShowRemCountClip.ToString());

                IniF.SetIniValue("Settings", "Show remedy count", ModDeclare.bShowRemCount.ToString());
                IniF.SetIniValue("Settings", "Synonym MM", ModDeclare.bSynMM.ToString());
                IniF.SetIniValue("Settings", "Stemming MM", ModDeclare.bStemMM.ToString());

                IniF.SetIniValue("Settings", "Show book clipboard", ModDeclare.bShowBkCb.ToString());
                IniF.SetIniValue("Settings", "Show chapter clipboard", ModDeclare.bShowChapCb.ToString());
                IniF.SetIniValue("Settings", "Show authors", ModDeclare.bShowAuthors.ToString());
                IniF.SetIniValue("Settings", "Show search words", ModDeclare.bShowSearchWords.ToString());
                IniF.SetIniValue("Settings", "Translate", ModDeclare.bTranslate.ToString());
                IniF.SetIniValue("Settings", "Repertory search by all", ModDeclare.bRepSearchByAll.ToString());

                IniF.SetIniValue("Settings", "Number rubrics rep chart", ModDeclare.bRubNum.ToString());
                IniF.SetIniValue("Settings", "Show book rep chart", ModDeclare.bShowBkRep.ToString());
                IniF.SetIniValue("Settings", "Show chapter rep chart", ModDeclare.bShowChapRep.ToString());
                IniF.SetIniValue("Settings", "Show remedy count rep chart", ModDeclare.bShowRemCountRep.ToString());
                IniF.SetIniValue("Settings", "Gridlines rep chart", ModDeclare.bShowRubricGridLines.ToString());
                IniF.SetIniValue("Settings", "Show empty boxes", ModDeclare.bShowEmptyBoxes.ToString());
                IniF.SetIniValue("Settings", "Show grades rep chart", ModDeclare.bGradesoff.ToString());
                IniF.SetIniValue("Settings", "Automatically repertorise charts", ModDeclare.bAutoRepert.ToString());
                IniF.SetIniValue("Settings", "Repertorisation equalisation", ModDeclare.bEqualisation.ToString());
                IniF.SetIniValue("Settings", "Cumulative filters", ModDeclare.bCumulative.ToString());

                IniF.SetIniValue("Settings", "Show grade totals", ModDeclare.bShowGradeTotals.ToString());
                IniF.SetIniValue("Settings", "Show kingdom colours", ModDeclare.bShowKingCol.ToString());

                IniF.SetIniValue("Settings", "Show book remedy compare chart", ModDeclare.bShowBkRxComp.ToString());
                IniF.SetIniValue("Settings", "Show chapter remedy compare chart", ModDeclare.bShowChapRxComp.ToString());
                IniF.SetIniValue("Settings", "Show grades", ModDeclare.bShowGrades.ToString());

                // Copies the MM view's current ZoomFactor into f.nZoom before saving it as a
                // float.
                f.nZoom = f.mmdv2.Content.ZoomFactor;
                IniF.SetIniValue("Settings", "MM Zoom", ((float)f.nZoom).ToString());
                IniF.SetIniValue("Settings", "MM Alignment", ModDeclare.nMMAlignment.ToString());
                IniF.SetIniValue("Settings", "Show Remedies", ModDeclare.bShowNoRem.ToString().ToLower());
                string strDefaultCB = "";
                // Joins the default clipboard numbers with ':', e.g. {1, 3} gives "1:3"; an empty
                // list writes an empty string.
                foreach (int i in ModDeclare.nDefaultCB)
                {
                    if (strDefaultCB.Length > 0) strDefaultCB += ":";
                    strDefaultCB += i.ToString();
                }
                IniF.SetIniValue("Settings", "Default CB", strDefaultCB);

            }
            catch
            {
            }

            // Each entry goes to its own lowercased key RXComp0, RXComp1 and so on, by its
            // position in the list.
            for (int i = 0; i < ModDeclare.asRxCompare.Count; i++)
            {
                IniF.SetIniValue("Settings", "RXComp" + i.ToString(), ModDeclare.asRxCompare[i].ToLower());
            }

            IniF.SetIniValue("Settings", "Show Unclassed Remedies in Generals Filter", ModDeclare.bShowUnclassed.ToString());
            IniF.SetIniValue("Settings", "MM Page View", ModDeclare.nRTFView.ToString());
            // The multimedia folder is written, lowercased, only when it is set and non-empty.
            if (ModDeclare.sMultiMediaPath != null && ModDeclare.sMultiMediaPath.Length > 0)
                IniF.SetIniValue("Settings", "MM Folder", ModDeclare.sMultiMediaPath.ToLower());

            IniF.XmlDoc.Save(ModDeclare.sIniFile);
        }
    }
}
