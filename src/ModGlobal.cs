/*
 * Shared helpers for an AppKit app: input filtering driven by FilterCriteria bit flags, fitting an
 * image into an NSImageView, and SQLite access through Mono.Data.Sqlite. Filtering flows from
 * ValidateTextBox to StringFilter, which runs KeyFilter on each character and keeps only the
 * nonzero results. Most database helpers open the given connection when it is closed and close it
 * again in finally, so callers get it back closed even if it arrived open. Several instance
 * methods share oleConn, which ConnectTo builds and opens, and the schema routines add columns,
 * create lookup tables and rewrite stored text. Errors are mostly reported through
 * ModMain.ShowMessage or swallowed rather than thrown.
 */
using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov;
using Nevron.Nov.Chart;
using UniformTypeIdentifiers;
using System.Runtime.CompilerServices;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using System.Drawing;

namespace GalroVex
{
    internal class ModGlobal
    {
        //Functions specific to Vision 2 Pro

        internal SqliteConnection oleConn = null;
        public const short SizeOfID = 6;
        /// <summary>
        /// The same file name that GetConsultationsDesc and GetConsultationsAsc append to
        /// ModDeclare.sDocPath.
        /// </summary>
        internal const string defaultDatabaseName = "cases.db";
        internal const string defaultAthenaEXE = "GalroVex.exe";
        internal const string defaultImageFolder = "Cases";
        internal const string defaultRepChartImageFolder = "CaseImages";
        /// <summary>
        /// Loads the localised strings through ModLocal.LoadLocalString; a failure is reported with
        /// the function name appended and is not rethrown.
        /// </summary>
        public static void Initialise()
        {
            try
            {
                ModLocal.LoadLocalString();

            }
            catch (Exception e)
            {
                ModMain.ShowMessage(e.Message + " (in Initialise function)");
            }
        }

        /// <summary>
        /// Passes ignoreBackspace as true, so a backspace (code 8) survives even when Criteria
        /// lacks filterInvalidChar.
        /// </summary>
        internal static byte KeyFilter(byte KeyNum, FilterCriteria Criteria)
        {
            return KeyFilter(KeyNum, Criteria, true);
        }
        /// <summary>
        /// Returns KeyNum when Criteria allows its class of character and 0 otherwise, so callers
        /// treat 0 as rejected. Classes are tested in order: digits, '.', lower case, upper case,
        /// space, '-', 196, above 127, below 32, then every other code under filterValidChar.
        /// Example with filterDigitwithDecimal (3): '7' needs bit 1 and comes back as its own
        /// value, while 'a' needs bit 4 and comes back as 0.
        /// </summary>
        internal static  byte KeyFilter(byte KeyNum, FilterCriteria Criteria, bool ignoreBackspace)
        {
            byte returnKey = 0;
            try
            {
                returnKey = KeyNum;
                if (KeyNum >= ModMain2.AsciiValue("0") && KeyNum <= ModMain2.AsciiValue("9"))
                {
                    if ((Criteria & FilterCriteria.filterdigit) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum == ModMain2.AsciiValue("."))
                {
                    if ((Criteria & FilterCriteria.filterDecimal) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum >= ModMain2.AsciiValue("a") && KeyNum <= ModMain2.AsciiValue("z"))
                {
                    if ((Criteria & FilterCriteria.filterLower) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum >= ModMain2.AsciiValue("A") && KeyNum <= ModMain2.AsciiValue("Z"))
                {
                    if ((Criteria & FilterCriteria.filterUpper) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum == ModMain2.AsciiValue(" "))
                {
                    if ((Criteria & FilterCriteria.filterspace) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum == ModMain2.AsciiValue("-"))
                {
                    // hyphens pass through unfiltered
                }
                else if (KeyNum == 196)
                {
                    if ((Criteria & FilterCriteria.filterEmail) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum > Convert.ToByte(127))
                {
                    if ((Criteria & FilterCriteria.filterInvalidChar) == 0)
                    {
                        returnKey = 0;
                    }
                }
                else if (KeyNum < 32)
                {
                    // Control codes below 32 need filterInvalidChar.
                    if ((Criteria & FilterCriteria.filterInvalidChar) == 0)
                    {
                        returnKey = 0;
                    }
                    // Backspace is restored after the check above, so with ignoreBackspace true it
                    // passes whatever Criteria holds.
                    if (KeyNum == 8 & ignoreBackspace == true)
                    {
                        returnKey = (byte)(KeyNum);
                    }
                }
                else if ((Criteria & FilterCriteria.filterValidChar) == 0)
                {
                    // What reaches here is a code from 33 to 127 not matched by any earlier class,
                    // such as punctuation other than '.' and '-', and it needs filterValidChar.
                    returnKey = 0;
                }
                return returnKey;
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message + " (in KeyFilter function)");
            }
            return returnKey;
        }

        /// <summary>
        /// Filters with backspace kept, like the two-argument KeyFilter overload.
        /// </summary>
        internal static  string StringFilter(string inString, FilterCriteria Criteria)
        {
            return StringFilter(inString, Criteria, true);
        }
        /// <summary>
        /// Builds a new string from the characters whose KeyFilter result is nonzero, keeping their
        /// order. Example with filterDigitwithDecimal (3): "a1 ." keeps '1' and '.', dropping the
        /// letter (bit 4) and the space (bit 16), so the result is "1.". A null inString fails on
        /// Length, is reported, and "" is returned.
        /// </summary>
        internal static  string StringFilter(string inString, FilterCriteria Criteria, bool ignoreBacspace)

        {
            string returnString = null;
            short lngCounter = 0;
            byte KeyNum = 0;
            try
            {
                returnString = "";
                // The counter is 1-based and a short; past 32767 characters it overflows, an
                // exception follows, and the text built so far is returned after the message.
                for (lngCounter = 1; lngCounter <= inString.Length; lngCounter++)
                {

                    // Each one-character substring is turned into a byte through
                    // ModMain2.AsciiValue and filtered with the same backspace setting.
                    KeyNum = KeyFilter((byte)(ModMain2.AsciiValue(inString.Substring(lngCounter - 1, 1))), Criteria, ignoreBacspace);
                    if (KeyNum > 0)
                    {
                        returnString = returnString + ModMain2.ChrValue(KeyNum);
                    }
                }
                return returnString;
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message + " (in StringFilter function)");
            }
            return returnString;
        }

        /// <summary>
        /// Filters a text view's contents in place and then places the caret at the same distance
        /// from the end of the text as before, with an empty selection.
        /// </summary>
        internal static  void ValidateTextBox(NSTextView txtBox, FilterCriteria Criteria)
        {
            int selectionStart = 0; // Integer 
            try
            {
                if (((NSView)txtBox).Tag.ToString() == "ValidateMode")
                {
                    return;
                }

                // Caret location minus the current length gives the caret's offset from the end,
                // normally zero or negative.
                selectionStart = System.Convert.ToInt32((long)(txtBox.SelectedRange.Location - txtBox.Value.Length));
                txtBox.Value = ModGlobal.StringFilter(txtBox.Value, Criteria);

                // Adding the filtered length turns that offset back into a position. Example:
                // "a1bc" with the caret at 2 and filteralpha gives 2 - 4 = -2, then -2 + 3 = 1,
                // just after "a". Convert.ToInt16 throws beyond the short range, which lands in
                // the catch.
                selectionStart = System.Convert.ToInt16(selectionStart + txtBox.Value.Length);
                // Results outside 0 to length are clamped to the start or the end of the text.
                if (selectionStart < 0)
                {
                    txtBox.SelectedRange = new Foundation.NSRange(0, 0);
                }
                else if (selectionStart > txtBox.Value.Length)
                {
                    txtBox.SelectedRange = new Foundation.NSRange(txtBox.Value.Length, 0);
                }
                else
                {
                    txtBox.SelectedRange = new Foundation.NSRange(selectionStart, 0);
                }
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message + " (in ValidateTextBox function)");
            }
        }
        /// <summary>
        /// Filters an NSTextField's StringValue in place; unlike the NSTextView overload it sets no
        /// selection afterwards.
        /// </summary>
        internal static  void ValidateTextBox(NSTextField txtBox, FilterCriteria Criteria)
        {
            int selectionStart = 0; // Integer 
            try
            {
                if (((NSControl)txtBox).Tag.ToString() == "ValidateMode")
                {
                    return;
                }

                ((NSControl)txtBox).StringValue = ModGlobal.StringFilter(((NSControl)txtBox).StringValue, Criteria);

                selectionStart = System.Convert.ToInt16(selectionStart + ((NSControl)txtBox).StringValue.Length);

            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message + " (in ValidateTextBox function)");
            }
        }

        /// <summary>
        /// Shows the image file in img, resizing and moving img's own frame so the picture keeps
        /// its aspect ratio: the longer side fills img's current height or width and the other is
        /// centred. A temporary NSImageView, back, is used only to measure the picture's natural
        /// size. Because img.Frame is both read and rewritten, each call starts from the frame the
        /// previous call left. Any exception is swallowed, and img may then be left with no image,
        /// since it is cleared first.
        /// </summary>
        public static void DisplayImage(NSImageView img, string filename)
        {
            NSImageView back = new NSImageView();
            try
            {
                img.Image = null;
                back.Image = new NSImage(filename);

                //FIRST STEP IS TO MAKE RATIO CALCULATIONS

                back.SizeToFit();
                back.SetFrameSize(back.Image.Size); //MAKE BACKGROUND THE SAME WIDTH AND HEIGHT AS PICTURE SO INSTEAD OF STRETCHING A PIC TO FIT; USING ITS OWN IMAGE AS BACKGROUND

                nfloat image_height = back.Frame.Height;
                nfloat image_width = back.Frame.Width;
                nfloat ratio = 0;
                nfloat new_height = 0;
                nfloat new_width = 0;
                nfloat new_x = 0;
                nfloat new_y = 0;

                // A height below 1 is raised to 1, and in that case a width below 1 as well, so an
                // empty image gives ratio 1.
                if (image_height < 1)
                {
                    image_height = 1;
                    if (image_width < 1)
                    {
                        image_width = 1;
                    }
                }
                // ratio is height over width, so a value above 1 means portrait.
                ratio = image_height / image_width;

                //SECOND STEP IS TO CHECK IF RESIZE IS NEEDED

                if (image_height > image_width)
                {
                    new_x = 0; //CENTRE PIC WHEN : USE WHEN SMAALER
                    // Portrait: the height fills img's frame height and the width follows from
                    // ratio. Here new_y holds the horizontal offset, because the origin below is
                    // built as (new_y, new_x). Example: a 400x800 picture in a 200x100 frame gives
                    // ratio 2, a size of 50x100 and an offset of (200 - 50) / 2 = 75.
                    image_height = img.Frame.Height;
                    image_width = img.Frame.Height / ratio;
                    new_y = (img.Frame.Width - image_width) / 2;
                }
                else if (image_height < image_width)
                {
                    new_y = 0;
                    // Landscape: the width fills img's frame width, and new_x, used as the
                    // vertical offset, centres the height. Example: an 800x400 picture in a
                    // 200x100 frame gives ratio 0.5, a size of 200x100 and an offset of (100 -
                    // 100) / 2 = 0.
                    image_width = img.Frame.Width;
                    image_height = img.Frame.Width * ratio;
                    new_x = (img.Frame.Height - image_height) / 2;

                }
                else if (image_height > img.Frame.Height)
                {
                    // Square pictures become a square of img's frame height whether they are
                    // larger or smaller than it; only an exact height match keeps the frame's own
                    // width and height. All square cases use a zero offset.
                    new_y = 0;
                    new_x = 0;
                    image_height = img.Frame.Height;
                    image_width = img.Frame.Height;
                }
                else if (image_height < img.Frame.Height)
                {
                    new_y = 0;
                    new_x = 0;
                    image_height = img.Frame.Height;
                    image_width = img.Frame.Height;
                }
                else
                {
                    new_y = 0;
                    new_x = 0;
                    image_height = img.Frame.Height;
                    image_width = img.Frame.Width;
                }

                //NEXT BACKGROUND PICTURE IS INITIALIZED AND PUT TO FACE THE IMAGE
                back.Image = null;
                ((NSObject)back).Dispose();

                img.Image = new NSImage(filename); //COZ GONNA USE BACK AS FRONT TOO;; 
                // CGPoint takes x then y, so new_y supplies x and new_x supplies y. Offsets and
                // size are rounded to whole points by Convert.ToInt32, and SetFrameOrigin places
                // img in its superview's coordinates.
                img.SetFrameOrigin(new CoreGraphics.CGPoint(Convert.ToInt32(new_y), Convert.ToInt32(new_x)));
                img.SetFrameSize(new CoreGraphics.CGSize(Convert.ToInt32(image_width), Convert.ToInt32(image_height)));

            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }


        /// <summary>
        /// Returns the full frame of the first entry in NSScreen.Screens, the primary screen,
        /// including the menu bar and Dock areas; indexing throws when no screen is listed.
        /// </summary>
        public CGRect GetScreenResolution()
        {
            return NSScreen.Screens[0].Frame;
        }

        ///</summary>
        ///<param name="sql"> 
        ///<preconditions Name="sql">sql needs to be a valid sql statement</preconditions></param>
        ///<param name="cnn"> 
        ///<preconditions Name="cnn">cnn should be a valid connection to a database</preconditions></param>
        ///<summary>
        ///Fills a dataview with the result set from the sql statment running against the specified database
        ///</summary>
        ///<postconditions>
        ///<postcondition Name="ReturningIfAnyRecordsWereRetrieved">Returns dataview.count</postcondition>
        ///</postconditions>       
        public static DataView FillDataView(string sql, SqliteConnection cnn)
        {
            DataTable dataTable = new DataTable();
            SqliteCommand cmd = null;
            SqliteDataAdapter dataAdapter = null;

            try
            {
                // Opens cnn only if needed, but the finally block always closes it, so a caller
                // that passed an open connection gets it back closed.
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }
                cmd = new SqliteCommand(sql, cnn);
                dataAdapter = new SqliteDataAdapter(cmd);
                dataAdapter.Fill(dataTable);

            }
            catch (Exception exc)
            {
                // On failure the message and any inner message are reported together, and the view
                // built below wraps the table as far as it was filled, often empty, so a failed
                // query yields an empty view rather than null.
                string sErrMsg = exc.Message;
                if (exc.InnerException != null)
                    sErrMsg = sErrMsg + System.Environment.NewLine + exc.InnerException.Message;

                ModMain.ShowMessage(sErrMsg, "Filling Dataview");
            }
            finally
            {
                cnn.Close();
                if (cmd != null)
                    cmd.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }
            return new DataView(dataTable);
        }

        /// <summary>
        /// Builds oleConn for an existing database file and opens it, leaving it open for the other
        /// instance methods. When the file is missing, the first message appears and oleConn keeps
        /// its earlier value; if that is still null, Open throws and the catch reports a second
        /// message.
        /// </summary>
        public void ConnectTo(string sDBName)
        {
            if (System.IO.File.Exists(sDBName))
            {
                oleConn = new SqliteConnection();
                oleConn.ConnectionString = "Data Source = '" + sDBName + "'; Version = 3";
            }
            else
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Unable to connect to") + " " + sDBName, ModLocal.GetLocalString("Cases And Visits"));
            }
            try
            {
                oleConn.Open();
            }
            catch
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("There is a problem connecting to") + " " + sDBName, ModLocal.GetLocalString("Cases and Visits"));
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows and gives the affected-row count, or -1 when it
        /// fails. The error and any inner error are reported as separate messages, and cnn is
        /// always closed afterwards.
        /// </summary>
        public static int ExecuteNonQuery(string strSQL, SqliteConnection cnn)
        {
            int ExecuteNonQuery = -1;
            try
            {
                if (cnn.State != ConnectionState.Open)
                    cnn.Open();

                SqliteCommand cmd = new SqliteCommand(strSQL, cnn);
                ExecuteNonQuery = cmd.ExecuteNonQuery();

            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message, "Saving record");

                if (exc.InnerException != null)
                    ModMain.ShowMessage(exc.InnerException.Message, "Saving record");
            }
            finally
            {
                cnn.Close();
            }
            return ExecuteNonQuery;
        }

        /// <summary>
        /// Same as the string overload but takes a prepared command, which lets Amenddatabase pass
        /// parameter values; disposing cmd is left to the caller.
        /// </summary>
        private static int ExecuteNonQuery(SqliteCommand cmd, SqliteConnection cnn)
        {
            int rowsAffected = -1;
            try
            {
                if (cnn.State != ConnectionState.Open)
                    cnn.Open();

                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message, "Saving record");

                if (exc.InnerException != null)
                    ModMain.ShowMessage(exc.InnerException.Message, "Saving record");
            }
            finally
            {
                cnn.Close();
            }
            return rowsAffected;
        }

        ///<summary>
        ///Returns the translation of the Searched String
        ///</summary>
        public string GetUKString(string Searched)
        {
            //If we have a blank string then there is nothing to search, simply return
            int intCount = 0;
            int irow = 0;
            int rowval = 0;

            try
            {
                if (Searched.Length == 0)
                {
                    return Searched;
                }
                if (Searched == "-")
                { //trap to catch those fields that cannot be translated
                    return Searched;
                }

                rowval = -1;
                // Looks for the first ModDeclare.asLocValue row whose column nLangNum - 1 matches
                // Searched case-insensitively, and returns that row's column 0. Each row is cast
                // to string[]; a row that fails the cast or is too short for nLangNum is skipped
                // by the inner catch.
                for (irow = 0; irow <= ModDeclare.asLocValue.Count - 1; irow++)
                {
                    try
                    {
                        if (string.Compare(((string[])ModDeclare.asLocValue[irow])[ModDeclare.nLangNum - 1], Searched, true) == 0)
                            break;
                    }
                    catch { }
                }
                // With no match the loop ends with irow equal to Count, which fails the range test
                // below, so Searched is returned unchanged. Example: with nLangNum 2 and a row
                // {"A", "B"}, searching "b" returns "A".
                rowval = irow;
                if ((rowval) >= 0 && (rowval) <= ModDeclare.asLocValue.Count - 1)
                {
                    intCount = ModDeclare.nLangNum;
                    return ((string[])ModDeclare.asLocValue[rowval])[0];
                }
                else
                {
                    return Searched;
                }

            }
            catch 
            {
                // A null Searched throws on Length and lands here, returning null.
                return Searched;
            }



        }

        /// <summary>
        /// Reads every Potency row and inserts "3c" and "MT" when they are absent, so a later run
        /// adds nothing. Errors are swallowed and cnn is closed in finally.
        /// </summary>
        private void Addtodatabase(SqliteConnection cnn)
        {
            String sqlString = null;
            DataTable myDataTable = null;
            DataView myDataView = null;

            sqlString = "select * from Potency;";
            try
            {
                if (cnn.State != ConnectionState.Open)
                    cnn.Open();

                SqliteCommand myCommand = new SqliteCommand(sqlString, cnn);
                SqliteDataAdapter myDataAdapter = new SqliteDataAdapter(myCommand);

                myDataTable = new DataTable();
                myDataAdapter.Fill(myDataTable);
                myDataView = new DataView(myDataTable);
                // DataView.Find searches the sort key, so Sort must name the Potency column before
                // Find is called. The match follows the table's case rules, which are
                // case-insensitive by default.
                myDataView.Sort = "Potency";
                if (myDataView.Find("3c") < 0)
                {
                    sqlString = "INSERT INTO [Potency] ([Potency]) Values(\"3c\")";
                    myCommand = new SqliteCommand(sqlString, oleConn);
                    myCommand.ExecuteNonQuery();
                }
                if (myDataView.Find("MT") < 0)
                {
                    sqlString = "INSERT INTO [Potency] ([Potency]) Values(\"MT\")";
                    myCommand = new SqliteCommand(sqlString, oleConn);
                    myCommand.ExecuteNonQuery();
                }
                return;
            }
            catch (Exception exc)
            {
                var msg = exc.Message;
            }
            finally
            {
                cnn.Close();
            }
        }

        /// <summary>
        /// Rewrites every Outcomes value containing "Detioration" to use "Deterioration", updating
        /// all rows that hold the same text at once. Rows are loaded first and cnn is closed; each
        /// update then opens and closes it again through the private ExecuteNonQuery. Errors are
        /// swallowed.
        /// </summary>
        private void Amenddatabase(SqliteConnection cnn)
        {
            SqliteCommand cmd = null;
            SqliteDataAdapter dataAdapter = null;
            DataTable myDataTable = null;
            DataView myDataView = null;
            // SQLite matches table names case-insensitively, so "outcomes" here and "Outcomes" in
            // the update name the same table.
            String sqlString = "select * from outcomes;";
            try
            {
                if (cnn.State != ConnectionState.Open)
                    cnn.Open();

                cmd = new SqliteCommand(sqlString, cnn);
                dataAdapter = new SqliteDataAdapter(cmd);
                myDataTable = new DataTable();
                dataAdapter.Fill(myDataTable);
                myDataView = new DataView(myDataTable);
                cnn.Close();
                int i = 0;
                for (i = 0; i < myDataView.Count; i++)
                {
                    // The culture-aware IndexOf match is case-sensitive, as is Replace, so a
                    // lower-case "detioration" is left alone. Example: "Detioration noted" becomes
                    // "Deterioration noted".
                    if (Convert.ToString(myDataView[i]["Outcome"]).IndexOf("Detioration", System.StringComparison.CurrentCulture) > -1)
                    {
                        // Values go in as parameters, so quotes inside an outcome need no
                        // escaping. When several rows share one outcome, the later updates match
                        // nothing, since the first already rewrote them all.
                        sqlString = "UPDATE Outcomes SET [Outcome]=@newOutcome WHERE Outcome=@oldOutcome";
                        using (SqliteCommand updateCmd = new SqliteCommand(sqlString, cnn))
                        {
                            updateCmd.Parameters.AddWithValue("@newOutcome", Convert.ToString(myDataView[i]["Outcome"]).Replace("Detioration", "Deterioration"));
                            updateCmd.Parameters.AddWithValue("@oldOutcome", Convert.ToString(myDataView[i]["Outcome"]));
                            ExecuteNonQuery(updateCmd, cnn);
                        }
                    }
                }
                return;
            }
            catch (Exception exc)
            {
                var msg = exc.Message;
            }
            finally
            {
                cnn.Close();
                // If the query failed before the view was built, myDataView is null here, so
                // each object is disposed only when it was created.
                if (myDataView != null)
                    myDataView.Dispose();
                if (myDataTable != null)
                    myDataTable.Dispose();
                if (cmd != null)
                    cmd.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }
        }

        public void LoadXMLSettings()
        {
        }

        /// <summary>
        /// Renames a column by copying: it adds newfield as varchar(255), copies every row's
        /// oldfield into it as text keyed by UID, then drops oldfield. If the add fails, for
        /// example because newfield already exists, the message is shown and the copy still runs.
        /// The drop runs only after every row is updated, so any failure during the copy leaves
        /// both columns in place.
        /// </summary>
        public void AmendTableStructure(string table_name, string oldfield, string newfield, string UID, SqliteConnection cnn)
        {
            SqliteCommand cmd = null;
            try
            {
                if (cnn.State != ConnectionState.Open)
                    cnn.Open();
                cmd = new SqliteCommand("ALTER TABLE [" + table_name + "] ADD [" + newfield + "] varchar(255) NULL", cnn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message, "Amending structure");
            }
            int i = 0;
            SqliteDataAdapter dataAdapter = null;
            DataTable myDataTable = null;
            try
            {
            // All rows are read into memory before any update runs.
            cmd = new SqliteCommand("SELECT * FROM [" + table_name + "];", cnn);
            dataAdapter = new SqliteDataAdapter(cmd);
            myDataTable = new DataTable();
            dataAdapter.Fill(myDataTable);
            DataView myDataView = new DataView(myDataTable);
            for (i = 0; i < myDataView.Count; i++)
            {
                cmd = new SqliteCommand("UPDATE [" + table_name + "] SET [" + newfield + "] = @value WHERE([" + UID + "] = @uid)", cnn);
                // Convert.ToString turns a NULL oldfield into an empty string, so NULLs become ""
                // in newfield.
                cmd.Parameters.AddWithValue("@value", Convert.ToString(myDataView[i][oldfield]));
                cmd.Parameters.AddWithValue("@uid", myDataView[i][UID]);
                cmd.ExecuteNonQuery();
            }
                cmd = new SqliteCommand("ALTER TABLE [" + table_name + "] DROP Column [" + oldfield + "]", cnn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message, "Amending structure");
            }
            finally
            {
                cnn.Close();
                cmd.Dispose();
                if (myDataTable != null)
                    myDataTable.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }
        }

        /// <summary>
        /// Upgrades the schema once: if Patient already has an SSID column it returns; otherwise it
        /// adds Patient and Consultation columns, then creates and fills the Confidence and Hering
        /// lookup tables.
        /// </summary>
        public void AmendDBStructure(SqliteConnection cnn)
        {
            DataTable myDataTable = new DataTable();
            SqliteCommand cmd = null;
            SqliteDataAdapter dataAdapter = null;
            try
            {
                if (cnn.State != ConnectionState.Open)
                    cnn.Open();
                cmd = new SqliteCommand("Select * from Patient;", oleConn);
                dataAdapter = new SqliteDataAdapter(cmd);
                dataAdapter.Fill(myDataTable);
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message, "Filling Datatable");
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }

            // An unreadable Patient table leaves myDataTable without columns, so the upgrade is
            // still attempted. SSID is the second column added below, so a failure after it makes
            // later calls return here without retrying the remaining steps.
            if (myDataTable.Columns.IndexOf("SSID") > -1) return;
            //COULD NOT ADD DEFAULT CONSTRAINTS TO THE COLS
            try
            {
                // SQLite adds one column per ALTER TABLE statement. If any step throws, none of
                // the later steps run, because they share one try block.
                cmd = new SqliteCommand("ALTER TABLE [Patient] ADD [Occupation] varchar(50) NULL", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("ALTER TABLE [Patient] ADD [SSID] varchar(20) NULL", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("ALTER TABLE [Patient] ADD [Diagnosis1] memo", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("ALTER TABLE [Patient] ADD [Diagnosis2] memo", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("ALTER TABLE [Patient] ADD [Diagnosis3] memo", cnn);
                cmd.ExecuteNonQuery();

                cmd = new SqliteCommand("ALTER TABLE [Consultation] ADD [Confidence] varchar(20) NULL", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("ALTER TABLE [Consultation] ADD [RepCImage] varchar(255)", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("ALTER TABLE [Consultation] ADD [Hering] INT", cnn);
                cmd.ExecuteNonQuery();

                cmd = new SqliteCommand("CREATE TABLE [Confidence] ([Confidence] varchar(20) NULL)", cnn);
                cmd.ExecuteNonQuery();

                // The Confidence list gets five rows: a blank entry first, then Low, Fair, Good
                // and High. SQLite reads these double-quoted values as string literals because
                // they name no column.
                cmd = new SqliteCommand("INSERT INTO [Confidence] ([Confidence]) Values(\" \")", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("INSERT INTO [Confidence] ([Confidence]) Values(\"Low\")", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("INSERT INTO [Confidence] ([Confidence]) Values(\"Fair\")", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("INSERT INTO [Confidence] ([Confidence]) Values(\"Good\")", cnn);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("INSERT INTO [Confidence] ([Confidence]) Values(\"High\")", cnn);
                cmd.ExecuteNonQuery();

                // Each Hering row pairs an integer ID with a text label, filled from the list
                // below.
                cmd = new SqliteCommand("CREATE TABLE [Hering] ([ID] INT, [Hering] varchar(50) NULL)", cnn);
                cmd.ExecuteNonQuery();

                var sb = new System.Text.StringBuilder();
                sb.Append("0_ |");
                sb.Append("1_L1 Ectoderm - Excretion / Psora|");
                sb.Append("2_L1 Ectoderm - Inflammation / Psora|");
                sb.Append("3_L1 Ectoderm - Deposition / Sycotic|");
                sb.Append("4_L1 Ectoderm - Impregnation / Sycotic|");
                sb.Append("5_L1 Ectoderm - Degeneration / Syphiltic|");
                sb.Append("6_L1 Ectoderm - Dedifferentiation / Syphiltic|");
                sb.Append("7_L2 Endoderm - Excretion / Psora|");
                sb.Append("8_L2 Endoderm - Inflammation / Psora|");
                sb.Append("9_L2 Endoderm - Deposition / Sycotic|");
                sb.Append("10_L2 Endoderm - Impregnation / Sycotic|");
                sb.Append("11_L2 Endoderm - Degeneration / Syphiltic|");
                sb.Append("12_L2 Endoderm - Dedifferentiation / Syphiltic|");
                sb.Append("13_L3 Mesenchyme - Excretion / Psora|");
                sb.Append("14_L3 Mesenchyme - Inflammation / Psora|");
                sb.Append("15_L3 Mesenchyme - Deposition / Sycotic|");
                sb.Append("16_L3 Mesenchyme - Impregnation / Sycotic|");
                sb.Append("17_L3 Mesenchyme - Degeneration / Syphiltic|");
                sb.Append("18_L3 Mesenchyme - Dedifferentiation / Syphiltic|");
                sb.Append("19_L4 Mesothilium - Excretion / Psora|");
                sb.Append("20_L4 Mesothilium - Inflammation / Psora|");
                sb.Append("21_L4 Mesothilium - Deposition / Sycotic|");
                sb.Append("22_L4 Mesothilium - Impregnation / Sycotic|");
                sb.Append("23_L4 Mesothilium - Degeneration / Syphiltic|");
                sb.Append("24_L4 Mesothilium - Dedifferentiation / Syphiltic|");
                sb.Append("25_L5 APU - Excretion / Psora|");
                sb.Append("26_L5 APU - Inflammation / Psora|");
                sb.Append("27_L5 APU - Deposition / Sycotic|");
                sb.Append("28_L5 APU - Impregnation / Sycotic|");
                sb.Append("29_L5 APU - Degeneration / Syphiltic|");
                sb.Append("30_L5 APU - Dedifferentiation / Syphiltic|");
                sb.Append("31_L6 Neural - Excretion / Psora|");
                sb.Append("32_L6 Neural - Inflammation / Psora|");
                sb.Append("33_L6 Neural - Deposition / Sycotic|");
                sb.Append("34_L6 Neural - Impregnation / Sycotic|");
                sb.Append("35_L6 Neural - Degeneration / Syphiltic|");
                sb.Append("36_L6 Neural - Dedifferentiation / Syphiltic|");
                sb.Append("37_L7 Celleular - Excretion / Psora|");
                sb.Append("38_L7 Celleular - Inflammation / Psora|");
                sb.Append("39_L7 Celleular - Deposition / Sycotic|");
                sb.Append("40_L7 Celleular - Impregnation / Sycotic|");
                sb.Append("41_L7 Celleular - Degeneration / Syphiltic|");
                sb.Append("42_L7 Celleular - Dedifferentiation / Syphiltic");
                // Entries are separated by '|', and within each entry the ID and text are
                // separated by '_'. The last entry has no trailing '|', so the split yields
                // exactly 43 entries, IDs 0 to 42, with entry 0 holding a single space.
                string[] IDhery = sb.ToString().Split("|".ToCharArray());
                int i = 0;

                for (i = 0; i <= IDhery.GetUpperBound(0); i++)
                {
                    // Only the first two '_' parts are used, so a label containing '_' would be
                    // cut there; the ID is inserted unquoted as a number.
                    cmd = new SqliteCommand("INSERT INTO [Hering] ([ID], [Hering]) Values(" + IDhery[i].Split("_".ToCharArray())[0] + ", \"" + IDhery[i].Split("_".ToCharArray())[1] + "\")", cnn);
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message, "Amending table structure");
            }
            finally
            {
                cnn.Close();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns whether the Consultation column named sField reports a ColumnSize equal to nSize
        /// in the schema of a reader over oleConn. Single quotes in sField are doubled for the
        /// DataTable.Select filter. Any failure, including an unknown column where Select finds no
        /// rows, gives false.
        /// </summary>
        public bool CheckFieldSize(string sField, short nSize)
        {
            DataTable dt = new DataTable();
            SqliteDataReader dr = null;
            try
            {
                if (oleConn.State != ConnectionState.Open)
                    oleConn.Open();
                SqliteCommand cmd = new SqliteCommand("select * from Consultation", oleConn);
                dr = cmd.ExecuteReader();
                dt = dr.GetSchemaTable();
                cmd.Dispose();
                dr.Close();
                oleConn.Close();
                return Convert.ToInt16(dt.Select("ColumnName='" + sField.Replace("'", "''") + "'")[0]["ColumnSize"]) == nSize;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Formats zero as currency in the current culture, then strips '.', '0', ',' and
        /// surrounding whitespace, leaving the symbol. Example: "$0.00" becomes "$", and "0,00 €"
        /// becomes "€".
        /// </summary>
        public string GetCurrencySymbol()
        {
            return 0.ToString("C").Replace(".", "").Replace("0", "").Replace(",", "").Trim();

        }
        /// <summary>
        /// Bit flags combined with | and tested with &amp; by KeyFilter; the composite members are
        /// sums of single bits. filterAll (127) sets every bit except filterHyphen, which KeyFilter
        /// never tests because '-' always passes.
        /// </summary>
        internal enum FilterCriteria
        {
            filterdigit = 1,
            filterDecimal = 2,
            filterLower = 4,
            filterUpper = 8,
            filterspace = 16,
            filterValidChar = 32,
            filterInvalidChar = 64,
            filterHyphen = 128,
            filterNone = 0,
            /// <summary>
            /// 3 is digits plus '.', 12 is both letter cases, 13 adds digits to them, 28 is letters
            /// plus space, 145 is digit, space and hyphen, and 63 is every bit up to
            /// filterValidChar.
            /// </summary>
            filterDigitwithDecimal = 3,
            filteralpha = 12,
            filterDigitwithAlpha = 13,
            filterAlphawithSpace = 28,
            filterDigitwithSpacewithHyphen = 145,
            filterAllValidChar = 63,
            filterAll = 127,
            /// <summary>
            /// 47 is 1 + 2 + 4 + 8 + 32: digits, '.', both cases and filterValidChar. KeyFilter
            /// also tests it for the 196 key.
            /// </summary>
            filterEmail = 47
        }
        
       

        /// <summary>
        /// Lists a patient's consultations, newest first, through a fresh connection to cases.db
        /// under ModDeclare.sDocPath, which FillDataView opens and closes. Failures inside
        /// FillDataView come back as an empty view, so null appears only if building the query or
        /// the connection throws.
        /// </summary>
        internal static DataView GetConsultationsDesc(int nID)
        {
            try
            {
                // Date is split at its first '-' into yr and md, and md again into mt and d.
                // SQLite's substr from position 0 returns one character fewer than the length
                // given, so each prefix stops before the '-'. Example: "2021-3-5" gives yr "2021",
                // mt "3" and d "5". Casting to int makes 10 sort after 9, and nID is an int, so
                // the patient filter is always numeric.
                string strSQL = "select [unique id] as ID, Date, Time, [Rx prescribed] as Remedy, Potency, yr, md, substr([md],0, instr([md], \"-\")) as mt, substr([md], instr([md], \"-\") +1 ) as d, * from (select [unique id], Date, Time, [Rx prescribed], Potency, substr([Date], 0, instr([Date], \"-\")) as yr, substr([date], instr([Date], \"-\") +1) as md from Consultation, [athena active patient] where Consultation.[unique id]=[athena active patient].[consultation id]  and [patient id]=" + nID.ToString() + ") order by cast(yr as int) desc, cast(mt as int) desc, cast(d as int) desc";
                SqliteConnection cnn = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
                return ModGlobal.FillDataView(strSQL, cnn);
            }
            catch (Exception exc)
            {
               var msg = exc.Message;
                return null;
            }
        }
        /// <summary>
        /// Same query and date split as GetConsultationsDesc, ordered oldest first.
        /// </summary>
        internal static DataView GetConsultationsAsc(int nID)
        {
            try
            {
                string strSQL = "select [unique id] as ID, Date, Time, [Rx prescribed] as Remedy, Potency, yr, md, substr([md],0, instr([md], \"-\")) as mt, substr([md], instr([md], \"-\") +1 ) as d, * from (select [unique id], Date, Time, [Rx prescribed], Potency, substr([Date], 0, instr([Date], \"-\")) as yr, substr([date], instr([Date], \"-\") +1) as md from Consultation, [athena active patient] where Consultation.[unique id]=[athena active patient].[consultation id]  and [patient id]=" + nID.ToString() + ") order by cast(yr as int) asc, cast(mt as int) asc, cast(d as int) asc";
                SqliteConnection cnn = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
                return ModGlobal.FillDataView(strSQL, cnn);
            }
            catch (Exception exc)
            {
                var msg = exc.Message;
                return null;
            }
        }



    }
}
