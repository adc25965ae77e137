/*
 * Lays out the status-bar buttons for the current tab, rebuilds the remedy list from SQLite with
 * optional family, image or audio filters, sets the list title, reacts to key and mouse events
 * from the rich-text views, and loads the database into the shared data sources. State is shared
 * through ModDeclare: the open SqliteConnection1, the reused SQLiteCommand1 and SQLiteDataAdapter1
 * fields, the tab index nTabCtlIndex, and the dsRep, dsMM, dsRx and dsDict sources behind
 * vwBookView. LoadDatabase has to run first, because it opens the connection, creates those
 * sources and fills BookDataTable before LoadMMData reads it. FilterRemMM stores its filter code
 * in IntPicSnd, and SetDisplay then uses that code to pick the title text.
 */
using System;
using Mono.Data.Sqlite;
using System.Data;

using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Dom;
using Nevron.Nov.UI;
using Nevron.Nov.Drawing;
using Nevron.Nov.Text;
using Nevron.Nov.Mac;

namespace GalroVex
{
	#region MainWindow

	public partial class MainWindow : NSWindow
	{
		#region Status Bar Controls
		/// <summary>
		/// Every button in cp is first parked at x = -50, and then only the buttons that belong to
		/// the current tab are moved back. Buttons on the left go at multiples of BtnFont's width,
		/// and buttons on the right are counted back from fullWidth.
		/// </summary>
		internal void ArrangeStatusBar()
		{
			ContentView.Subviews [1].SetFrameOrigin (new CGPoint (0, 0));
			int i;
			// Parking every subview here means that any button the switch below does not move
			// again stays outside the laid-out strip.
			for (i = 0; i < cp.Subviews.Length; i++) {
				cp.Subviews [i].SetFrameOrigin (new CGPoint (-50, 0));
			}
			i = 0;
			// The title starts just to the right of ContentView.Subviews[0].Subviews[0], at that
			// view's width.
			BVTitle.SetFrameOrigin(new CGPoint ((nfloat)ContentView.Subviews [0].Subviews [0].Frame.Width, 0));
			var btnWidth = BtnFont.Frame.Width;
			// The right-aligned groups end at this width, which is the content width minus the
			// width of ContentView.Subviews[0].Subviews[3].
			var fullWidth = ContentView.Frame.Width - (nfloat)ContentView.Subviews [0].Subviews [3].Frame.Width;
			// Cases 1 to 3 each have their own layout. Case 4 moves nothing, case 5 repeats one of
			// those layouts as chosen by srchIndex, and any other index leaves every button
			// parked.
			switch (ModDeclare.nTabCtlIndex) 
			{
			case 1:		//Readings
				BtnFont.SetFrameOrigin(new CGPoint (0, 0));
				BtnOrder.SetFrameOrigin(new CGPoint (btnWidth, 0));
				BtnClose.SetFrameOrigin(new CGPoint (btnWidth * 2, 0));
				// The eight right-hand buttons fill the slots from fullWidth - 8w up to fullWidth
				// - w. For example, with w = 30 and fullWidth = 800, Btn1Col sits at 560 and
				// BtnDisplayRx sits at 770.
				Btn1Col.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 8, 0));
				Btn2Col.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 7, 0));
				btnDecFont.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 6, 0));
				BtnIncFont.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 5, 0));
				BtnDecind.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 4, 0));
				BtnIncInd.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 3, 0));
				BtnOrderByGrade.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 2, 0));
				BtnDisplayRx.SetFrameOrigin (new CGPoint (fullWidth - btnWidth, 0));
				// Btn2Col's left edge is fullWidth - 7w, so the title ends up exactly 7w wide,
				// which is 210 when w = 30.
				BVTitle.SetFrameSize (new CGSize (fullWidth - Btn2Col.Frame.Left, BVTitle.Frame.Height));
				break;
			case 2:		//Materia Media
				BtnFont.SetFrameOrigin(new CGPoint (0, 0));
				// The four book-management buttons come back only when a row is selected and its
				// node has a null MD. In every other case they stay parked. The cast assumes that
				// each row item is a BookChap.
				if (vwBookView.SelectedRow > -1) {
					BookChap BNode = (BookChap)vwBookView.ItemAtRow (vwBookView.SelectedRow);
					if (BNode.MD == null) {
						BtnAddBook.SetFrameOrigin (new CGPoint (btnWidth, 0));
						BtnRemoveBook.SetFrameOrigin (new CGPoint (btnWidth * 2, 0));
						BtnRename.SetFrameOrigin (new CGPoint (btnWidth * 3, 0));
						BtnSort.SetFrameOrigin (new CGPoint (btnWidth * 4, 0));
					}
				}
				BtnNormal.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 4, 0));
				BtnPage.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 3, 0));
				BtnMMFont.SetFrameOrigin (new CGPoint (fullWidth - btnWidth * 2, 0));
				// BtnOriginal and BtnUserFormat share the last slot. The Hidden flags below make
				// exactly one of them visible, depending on bReformatRTF.
				BtnOriginal.SetFrameOrigin (new CGPoint (fullWidth - btnWidth, 0));
				BtnUserFormat.SetFrameOrigin (new CGPoint (fullWidth - btnWidth, 0));
				BtnOriginal.Hidden = !ModDeclare.bReformatRTF;
				BtnUserFormat.Hidden = ModDeclare.bReformatRTF;
				// The font button can only be used while reformatting is on.
				BtnMMFont.Enabled = ModDeclare.bReformatRTF;
				// BtnNormal's left edge is fullWidth - 4w, so the title width works out to 4w.
				BVTitle.SetFrameSize (new CGSize (fullWidth - BtnNormal.Frame.Left, BVTitle.Frame.Height));
				break;
			case 3:		//Remedies
				BtnFont.SetFrameOrigin(new CGPoint (0, 0));
				BtnAllRx.SetFrameOrigin(new CGPoint (btnWidth, 0));
				BtnRxImages.SetFrameOrigin(new CGPoint (btnWidth * 2, 0));
				BtnRxAudio.SetFrameOrigin(new CGPoint (btnWidth * 3, 0));
				BtnRxFam.SetFrameOrigin(new CGPoint (btnWidth * 4, 0));
				// Here the title width comes from the right edge of
				// ContentView.Subviews[0].Subviews[2] instead of from a button position.
				BVTitle.SetFrameSize (new CGSize (ContentView.Subviews [0].Subviews [2].Frame.Right, BVTitle.Frame.Height));
				break;
            case 4:     //Dictionary
                break;
            case 5:     //Search
                // The Search tab reuses the Readings, Materia Medica and Remedies layouts for
                // srchIndex values 1 to 3. Any other value leaves all buttons parked.
                switch (ModDeclare.srchIndex)
                {
                    case 1:     //Readings
                        BtnFont.SetFrameOrigin(new CGPoint(0, 0));
                        BtnOrder.SetFrameOrigin(new CGPoint(btnWidth, 0));
                        BtnClose.SetFrameOrigin(new CGPoint(btnWidth * 2, 0));
                        Btn1Col.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 8, 0));
                        Btn2Col.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 7, 0));
                        btnDecFont.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 6, 0));
                        BtnIncFont.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 5, 0));
                        BtnDecind.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 4, 0));
                        BtnIncInd.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 3, 0));
                        BtnOrderByGrade.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 2, 0));
                        BtnDisplayRx.SetFrameOrigin(new CGPoint(fullWidth - btnWidth, 0));
                        BVTitle.SetFrameSize(new CGSize(fullWidth - Btn2Col.Frame.Left, BVTitle.Frame.Height));
                        break;
                    case 2:     //Materia Media
                        BtnFont.SetFrameOrigin(new CGPoint(0, 0));
                        if (vwBookView.SelectedRow > -1)
                        {
                            BookChap BNode = (BookChap)vwBookView.ItemAtRow(vwBookView.SelectedRow);
                            if (BNode.MD == null)
                            {
                                BtnAddBook.SetFrameOrigin(new CGPoint(btnWidth, 0));
                                BtnRemoveBook.SetFrameOrigin(new CGPoint(btnWidth * 2, 0));
                                BtnRename.SetFrameOrigin(new CGPoint(btnWidth * 3, 0));
                                BtnSort.SetFrameOrigin(new CGPoint(btnWidth * 4, 0));
                            }
                        }
                        BtnNormal.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 4, 0));
                        BtnPage.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 3, 0));
                        BtnMMFont.SetFrameOrigin(new CGPoint(fullWidth - btnWidth * 2, 0));
                        BtnOriginal.SetFrameOrigin(new CGPoint(fullWidth - btnWidth, 0));
                        BtnUserFormat.SetFrameOrigin(new CGPoint(fullWidth - btnWidth, 0));
                        BtnOriginal.Hidden = !ModDeclare.bReformatRTF;
                        BtnUserFormat.Hidden = ModDeclare.bReformatRTF;
                        BtnMMFont.Enabled = ModDeclare.bReformatRTF;
                        BVTitle.SetFrameSize(new CGSize(fullWidth - BtnNormal.Frame.Left, BVTitle.Frame.Height));
                        break;
                    case 3:     //Remedies
                        BtnFont.SetFrameOrigin(new CGPoint(0, 0));
                        BtnAllRx.SetFrameOrigin(new CGPoint(btnWidth, 0));
                        BtnRxImages.SetFrameOrigin(new CGPoint(btnWidth * 2, 0));
                        BtnRxAudio.SetFrameOrigin(new CGPoint(btnWidth * 3, 0));
                        BtnRxFam.SetFrameOrigin(new CGPoint(btnWidth * 4, 0));
                        BVTitle.SetFrameSize(new CGSize(ContentView.Subviews[0].Subviews[2].Frame.Right, BVTitle.Frame.Height));
                        break;
                }
                break;
            }
        }
		#endregion

		#region Rx Filtering

		/// <summary>
		/// The filter code n follows FilterTree's NFilter cases. It is kept in IntPicSnd so that
		/// SetDisplay can title the list. Unless tab 3 is already current, the third tab (position
		/// 2) is selected. Then the list is rebuilt, titled, and its first row is selected if the
		/// list has any rows.
		/// </summary>
		public void FilterRemMM(int n){
			IntPicSnd = n;
			if (ModDeclare.nTabCtlIndex != 3)
				TabView1.SelectAt(2);

			FilterTree(3, IntPicSnd);
			SetDisplay(3);
			if (vwBookView.RowCount > 0)
				vwBookView.SelectRow (0, false);
		}
		#region Remedy Search Functions
		/// <summary>
		/// Only Index 3 has a query. It reads every remedy, empties dsRx, adds the rows that pass
		/// the NFilter test, and then reattaches vwBookView to dsRx. Any exception is caught, and
		/// the view is reattached with whatever rows were added before the failure.
		/// </summary>
		public void FilterTree(int Index, int NFilter)
		{
			string sSQL;
			string sOrder = "";
			DataTable OptionsDataTable = null;
			DataView OptionsDataView = null;
			try {
				sOrder = "";
				sSQL = "";

				if (Index == 3)
				{
					sSQL = "SELECT Abbreviation, Remedy_Number, Long_Name FROM Remedies ORDER BY upper([Abbreviation]);";
					sOrder = "Abbreviation";
				}
				ModDeclare.SQLiteCommand1 = new SqliteCommand(sSQL, ModDeclare.SQLiteConnection1);
				OptionsDataTable = new DataTable();
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(OptionsDataTable);
				OptionsDataView = new DataView(OptionsDataTable);
				OptionsDataView.RowFilter = "";
				// Rows that pass are added in this view's Abbreviation order.
				OptionsDataView.Sort = sOrder;
				// The list is cleared and the view detached before it is refilled. Both are
				// reattached after the switch, or in the catch below when the refill fails.
				ModDeclare.dsRx.BookChaps.Clear();
				vwBookView.DataSource = null;
				vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRx);
				// When Index is not 3, or the query returns no rows, dsRx stays empty.
				if (Index == 3 && OptionsDataView.Count > 0)
				{
					BookChap cBook;
					switch (NFilter)
					{
					case 3:		//Family Name
						foreach (DataRowView Row in OptionsDataView)
						{
							// String.Contains is case-sensitive, so a Long_Name matches only if it
							// has "family" in lower case.
							if (Row["Long_Name"].ToString().Contains("family"))
							{
								ModMain.UpperLower(Row["Abbreviation"].ToString());
								cBook = new BookChap(Row["Abbreviation"].ToString(), Convert.ToInt32(Row["Remedy_Number"]), Row["Long_Name"].ToString(), new BookChap());
								ModDeclare.dsRx.BookChaps.Add(cBook);
							}
						}
						break;
					case 2:		//Audio
						foreach (DataRowView Row in OptionsDataView)
						{
							ModMain.UpperLower(Row["Abbreviation"].ToString());
							// The remedy number is left-padded to 7 characters and the spaces are
							// turned into zeros, so 123 becomes "0000123". The file pattern then
							// matches names such as "x0000123.mp3" in the media folder.
							string s = Row["Remedy_Number"].ToString().PadLeft(7).Replace(" ", "0");
							// If the media folder does not exist, GetFiles throws and the catch
							// below ends the rebuild early.
							string[] saFile = System.IO.Directory.GetFiles(ModDeclare.sLibPath + "media", "*" + s + ".*");
							if (saFile != null && saFile.GetLength(0) > 0 && MMContains(saFile, "audio"))
							{
								cBook = new BookChap(Row["Abbreviation"].ToString(), Convert.ToInt32(Row["Remedy_Number"]), Row["Long_Name"].ToString(), new BookChap());
								ModDeclare.dsRx.BookChaps.Add(cBook);
							}
						}
						break;
					case 1:		//Image
						foreach (DataRowView Row in OptionsDataView)
						{
							ModMain.UpperLower(Row["Abbreviation"].ToString());
							string s = Row["Remedy_Number"].ToString().PadLeft(7).Replace(" ", "0");
							string[] saFile = System.IO.Directory.GetFiles(ModDeclare.sLibPath + "media", "*" + s + ".*");
							// MMContains keeps a remedy only if at least one of its matched files
							// has an image extension.
							if (saFile != null && saFile.GetLength(0) > 0 && MMContains(saFile, "image"))
							{
								cBook = new BookChap(Row["Abbreviation"].ToString(), Convert.ToInt32(Row["Remedy_Number"]), Row["Long_Name"].ToString(), new BookChap());
								ModDeclare.dsRx.BookChaps.Add(cBook);
							}
						}
						break;
					default:	//All
						// Only the All case rebuilds aRem. Its key is the remedy number mod 10000
						// as a string, and its value is the lower-cased abbreviation, so 10123 is
						// stored under "123". Dictionary.Add throws on a repeated key, so 10123
						// and 20123 together would stop the loop inside the catch.
						ModDeclare.aRem = new System.Collections.Generic.Dictionary<string, string>();
						foreach (DataRowView Row in OptionsDataView)
						{
							cBook = new BookChap(Row["Abbreviation"].ToString(), Convert.ToInt32(Row["Remedy_Number"]), Row["Long_Name"].ToString(), new BookChap());
							ModDeclare.dsRx.BookChaps.Add(cBook);
							ModDeclare.aRem.Add((Convert.ToInt32(Row["Remedy_Number"]) % 10000).ToString(), Row["Abbreviation"].ToString().ToLower());
						}
						break;
					}
				}
				vwBookView.DataSource = ModDeclare.dsRx;
				vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRx);
			}
			catch (Exception ex)
			{
				string sMsg = ex.Message;
				vwBookView.DataSource = ModDeclare.dsRx;
				vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRx);
			}
			finally
			{
				// The command and adapter are disposed, but the ModDeclare fields still refer to
				// them. Every caller in this class creates new ones before it uses them.
				if (OptionsDataView != null) {
					OptionsDataView.Dispose ();
				}
				if (OptionsDataTable != null) {
					OptionsDataTable.Dispose ();
				}
				if (ModDeclare.SQLiteDataAdapter1 != null) {
					ModDeclare.SQLiteDataAdapter1.Dispose ();
				}
				if (ModDeclare.SQLiteCommand1 != null) {
					ModDeclare.SQLiteCommand1.Dispose ();
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any path ends with a matching extension. "image" checks .png,
		/// .jpg and .bmp, and every other SType value checks the audio and video list. EndsWith is
		/// case-sensitive here, so ".PNG" does not match.
		/// </summary>
		bool MMContains(string[] sa, string SType)
		{
			if (SType == "image")
			{
				foreach (string s in sa)
				{
					if (s.EndsWith(".png") || s.EndsWith(".jpg") || s.EndsWith(".bmp"))
						return true;
				}
			}
			else
			{
				foreach (string s in sa)
				{
					if (s.EndsWith(".avi") || s.EndsWith(".mpg") || s.EndsWith(".mp3") || s.EndsWith(".wav") || s.EndsWith(".mov") || s.EndsWith(".mp4"))
						return true;
				}
			}
			return false;
		}
		#endregion
		#endregion

		#region BookView Controls
		/// <summary>
		/// For Index 3, the title comes from IntPicSnd through the localized strings. Values
		/// outside 0 to 3 keep the previous text, and ": " plus the selected row's Name is still
		/// appended to it. Any other Index clears the title.
		/// </summary>
		public void SetDisplay(int Index)
		{
			if (Index == 3)
			{
				switch (IntPicSnd)
				{
				case 0:
					this.BVTitle.StringValue = ModLocal.GetLocalString("Displaying all rx");
					break;
				case 1:
					this.BVTitle.StringValue = ModLocal.GetLocalString("Displaying rx with video");
					break;
				case 2:
					this.BVTitle.StringValue = ModLocal.GetLocalString("Displaying rx with sound");
					break;
				case 3:
					this.BVTitle.StringValue = ModLocal.GetLocalString("Displaying families");
					break;
				}
				if (vwBookView.SelectedRow > -1)
				{
					BookChap CurrNode = (BookChap)vwBookView.ItemAtRow(vwBookView.SelectedRow);
					// With IntPicSnd = 3 and a selected remedy, the result is the localized
					// "Displaying families" followed by ": " and the remedy's Name.
					this.BVTitle.StringValue += ": " + CurrNode.Name;
				}
			}
			else
			{
				this.BVTitle.StringValue = "";
			}
		}
		#endregion

		#region Themes Dialog
		void BtnThemes_PerformClick (object sender, EventArgs e)
		{
			// The themes sheet is attached to this window.
			ThemesSheetController ctl2 = new ThemesSheetController ();
			ctl2.ShowSheet (this);
		}
		#endregion

		#region Keyboard Monitor for rtv
		/*============Load Changed=========*/
		void Mmdv1_Changed1(NEventArgs arg)
		{
			var target = arg.CurrentTargetNode;
			var name = arg.TargetNode;
		}

		void Mmdv1_Changed4(NEventArgs arg)
		{
			var target = arg.CurrentTargetNode;
			var name = arg.TargetNode;
			// The editing flag is set only when the runtime type name of the event args contains
			// NInsertChildEventArgs. Other change events leave it alone.
			string s1 = arg.GetType().ToString();
			if (s1.ToString().Contains("NInsertChildEventArgs"))
                ModDeclare.bRTBEdit = true;
		}

		/*=========Key Monitor===========*/
		void Mmdv_KeyDown(NEventArgs arg)
		{
			var t1 = arg.CurrentTargetNode;
			var t2 = arg.TargetNode;
			var t3 = arg.Event;

			// The cast throws InvalidCastException if the handler receives anything other than
			// NKeyEventArgs.
			NKeyEventArgs argKey = (NKeyEventArgs)arg;
			// While Command is held, nothing happens. Ctrl+F opens Find, and Alt with F1, F3, F7
			// or F11 switches tab, opens themes or opens preferences. Alt with any other key does
			// nothing, and every remaining key marks the text as edited.
			if (!NKeyboard.CommandPressed)
			{
				if (NKeyboard.CtrlPressed && argKey.Key.Code == ENKeyCode.F)
				{
					ModMain2.Find(new object(), new EventArgs());
				}
				else if (NKeyboard.AltPressed)
				{
					// These shortcuts act on the window of the main window controller rather than
					// on this instance.
					var mw = ModDeclare.mainWindowController.Window;
					switch (argKey.Key.Code)
					{
					case ENKeyCode.F1:
						// The tab index is set before SelectAt, so it already matches: tab 1 is at
						// position 0 and tab 3 is at position 2.
						ModDeclare.nTabCtlIndex = 1;
						mw.TabView1.SelectAt(0);
						break;
					case ENKeyCode.F3:
						ThemesSheetController ctl2 = new ThemesSheetController();
						ctl2.ShowSheet(mw);
						break;
					case ENKeyCode.F7:
						ModDeclare.nTabCtlIndex = 3;
						mw.TabView1.SelectAt(2);
						break;
					case ENKeyCode.F11:
						ModMain2.ShowPreferences(mw);
						break;
					}
				}
				else
                    ModDeclare.bRTBEdit = true;
			}
		}

		void Mmdv1_KeyUp(NEventArgs arg)
		{
			var t1 = arg.CurrentTargetNode;
			var t2 = arg.TargetNode;

			// Every key release marks the text as edited, including Command combinations that
			// KeyDown ignores.
			ModDeclare.bRTBEdit = true;
		}

		void Mmdv_MouseUp(NMouseButtonEventArgs arg)
		{
			// A click with Command held opens the popup sheet. A plain click does nothing here.
			if (NKeyboard.CommandPressed)
			{
				MMPopupController ctl2 = new MMPopupController();
				ctl2.MW = this;
				// The popup works on mmdv1 while nhMyNote is visible and on mmdv2 otherwise.
				if (!nhMyNote.Hidden)
					ctl2.Window.rtv = mmdv1;
				else
					ctl2.Window.rtv = mmdv2;
				ctl2.ShowSheet(this);
			}
		}
		#endregion

		#region Database functions
		/// <summary>
		/// If dravirio.db is not in sLibPath, the method does nothing, and the connection and data
		/// sources keep their earlier values. Otherwise it opens the shared connection and creates
		/// the four outline sources. Next it fills BookDataTable, which LoadMMData filters, then
		/// runs the four loaders, attaches the view and builds the chapter, book and remedy-browse
		/// lookups. dsSrch is not created here.
		/// </summary>
		internal void LoadDatabase()
		{
			string MyPath = ModDeclare.sLibPath + "dravirio.db";
			if (System.IO.File.Exists(MyPath))
			{
				ModDeclare.SQLiteConnection1 = new SqliteConnection("Data Source=" + MyPath);
				ModDeclare.SQLiteConnection1.Open();

				// These sources have to exist before the loaders below, because each loader clears
				// and fills one of them.
				ModDeclare.dsRep = new BookChapOutlineDataSource();
                ModDeclare.dsMM = new BookChapOutlineDataSource();
                ModDeclare.dsRx = new BookChapOutlineDataSource();
				ModDeclare.dsDict = new BookChapOutlineDataSource();

                /* Create a new Books DataSet and assign a BookList view to it */
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Books] ORDER BY [Book Screen Display Order]", ModDeclare.SQLiteConnection1);
                ModDeclare.BookDataTable = new DataTable("Book");
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(ModDeclare.BookDataTable);
                /* Create a new Repertory DataSet and assign a BookList view to it */
                LoadRepData();
				/* Create a new Materia Medica DataSet and assign a BookList view to it */
				LoadMMData();
				/* Create a new Remedies DataSet and assign a BookList view to it */
				LoadRemData();
				/* Create a new Dictionary DataSet and assign a BookList view to it */
				LoadDictData();
				// The view is attached to the source for the current tab. An unknown index falls
				// back to the repertory source.
				switch (ModDeclare.nTabCtlIndex) {
				case 1:
					vwBookView.DataSource = ModDeclare.dsRep;
					vwBookView.Delegate = new BookChapOutlineDelegate (ModDeclare.dsRep);
					break;
				case 2:
					vwBookView.DataSource = ModDeclare.dsMM;
					vwBookView.Delegate = new BookChapOutlineDelegate (ModDeclare.dsMM);
					break;
				case 3:
					vwBookView.DataSource = ModDeclare.dsRx;
					vwBookView.Delegate = new BookChapOutlineDelegate (ModDeclare.dsRx);
					break;
				case 4:
					vwBookView.DataSource = ModDeclare.dsDict;
					vwBookView.Delegate = new BookChapOutlineDelegate (ModDeclare.dsDict);
					break;
                case 5:
                    vwBookView.DataSource = ModDeclare.dsSrch;
                    vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsSrch);
                    break;
                default:
					vwBookView.DataSource = ModDeclare.dsRep;
					vwBookView.Delegate = new BookChapOutlineDelegate (ModDeclare.dsRep);
					break;
				}

				/* Create the chapter data view */
				ModDeclare.SQLiteCommand1 = new SqliteCommand ("SELECT [Chapter Code], [Book Name], [" + (ModDeclare.sChapterName ?? "").Replace("]", "]]") + "] FROM [Chapters]", ModDeclare.SQLiteConnection1);
				DataTable ChapterTable = new DataTable("Chapters");
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill (ChapterTable);
				ModDeclare.dvChapter = new DataView (ChapterTable);
				// With this sort order, Find on dvChapter searches by chapter code.
				ModDeclare.dvChapter.Sort = "[Chapter Code]";

				/* Create the book data view */
				ModDeclare.SQLiteCommand1 = new SqliteCommand ("SELECT * FROM [Books]", ModDeclare.SQLiteConnection1);
				DataTable BookTable = new DataTable("Books");
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill (BookTable);
				ModDeclare.dvBook = new DataView (BookTable);
				// With this sort order, Find on dvBook searches by book code.
				ModDeclare.dvBook.Sort = "[Book Code]";
				ModDeclare.dsRem = new DataSet();

				// Because this is an inner join, tblRemBrowse holds only MM Browse rows whose
				// abbreviation matches a row in Remedies.
				SqliteDataAdapter SQLiteDataAdapter = new SqliteDataAdapter("SELECT Remedies.Long_Name, [MM Browse].[MM Book], [MM Browse].[MM Remedy Name] FROM [MM Browse] INNER JOIN Remedies ON [MM Browse].[MM Remedy Abbrev] = Remedies.Abbreviation;", ModDeclare.SQLiteConnection1);
				SQLiteDataAdapter.Fill(ModDeclare.dsRem, "tblRemBrowse");
			}
		}
		/// <summary>
		/// Fills dsRx and aRem with every remedy in the same way as FilterTree's All case, but
		/// without a catch. A repeated mod-10000 key makes Add throw out of this method and out of
		/// LoadDatabase. vwBookView is not touched here.
		/// </summary>
		internal void LoadRemData(){
			DataTable OptionsDataTable;
			DataView OptionsDataView;
			ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Remedies Order By upper(Abbreviation)", ModDeclare.SQLiteConnection1);
			OptionsDataTable = new DataTable("Remedies");
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(OptionsDataTable);
			OptionsDataView = new DataView(OptionsDataTable);
			ModDeclare.aRem = new System.Collections.Generic.Dictionary<string, string>();
			ModDeclare.dsRx.BookChaps.Clear();
			BookChap cBook;
			foreach (DataRowView Row in OptionsDataView)
			{
				cBook = new BookChap(Row["Abbreviation"].ToString(), Convert.ToInt32(Row["Remedy_Number"]), Row["Long_Name"].ToString(), new BookChap());
				ModDeclare.dsRx.BookChaps.Add(cBook);
				ModDeclare.aRem.Add((Convert.ToInt32(Row["Remedy_Number"]) % 10000).ToString(), Row["Abbreviation"].ToString().ToLower());
			}
		}
		/// <summary>
		/// The first entry is always My Notes, with code -1. After it come either all Materia
		/// Medica books in display order, or the books listed in asMMBook in that list's order.
		/// Books named in asMMExcl, or whose file prefix is not in gsMMType, are skipped. Each
		/// added book gets one child named "Chapter" with code -1.
		/// </summary>
		internal void LoadMMData()
		{
            DataView BookDataView;
            int n;

            BookDataView = new DataView(ModDeclare.BookDataTable);
            // Every Find and every loop below sees only rows whose Book Type is Materia Medica.
            BookDataView.RowFilter = "[Book Type]='Materia Medica'";
            BookDataView.Sort = "[Book Screen Display Order]";
            ModDeclare.dsMM.BookChaps.Clear();
            BookChap cBook = new BookChap(ModLocal.GetLocalString("My Notes"), -1);
            cBook.MD = new MMData(-1, -1, ModLocal.GetLocalString("My Notes"), -1, "", "", 0);
            ModDeclare.dsMM.BookChaps.Add(cBook);
            ModMain2.LoadMyNotes();
            if (ModDeclare.bMMOrder || ModDeclare.asMMBook.Count == 0)
            {
                string sType = "";
                foreach (DataRowView Row in BookDataView)
                {
                    //if not excluded or my notes
                    if (!ModDeclare.asMMExcl.Contains(Row["Book Name"].ToString()) &&
                        ModDeclare.gsMMType.Contains(Row["MatMedFilePrefix"].ToString()))
                    {
                        // Only this branch requires the book's file to exist under the Books
                        // folder. The asMMBook branch does not check it.
                        if (ModMain2.MMFileExists(ModDeclare.sLibPath + "Books" + System.IO.Path.DirectorySeparatorChar + Row["MatMedFilePrefix"].ToString(), ref sType))
                        {
                            cBook = new BookChap(Row["Book Name"].ToString(), Convert.ToInt32(Row["Book Code"]));
                            cBook.MD = new MMData(Convert.ToInt32(Row["Book Code"]), -1, Row["Book Name"].ToString(), Convert.ToInt32(Row["Book Screen Display Order"]), Row["MatMedFilePrefix"].ToString(), "", 0);
                            cBook.Chapters.Add(new BookChap("Chapter", -1, "", null));
                            ModDeclare.dsMM.BookChaps.Add(cBook);
                        }
                    }
                }
            }
            else
            {
                // Sorting by name lets Find look up each saved title. Find returns -1 for a title
                // that is not in the filtered table, and that title is skipped.
                BookDataView.Sort = "[Book Name]";
                foreach (string sBook in ModDeclare.asMMBook)
                {
                    n = BookDataView.Find(sBook);
                    if (n > -1 && !ModDeclare.asMMExcl.Contains(sBook) &&
                        ModDeclare.gsMMType.Contains(BookDataView[n]["MatMedFilePrefix"].ToString()))
                    {
                        cBook = new BookChap(BookDataView[n]["Book Name"].ToString(), Convert.ToInt32(BookDataView[n]["Book Code"]));
                        cBook.MD = new MMData(Convert.ToInt32(BookDataView[n]["Book Code"]), -1, BookDataView[n]["Book Name"].ToString(), Convert.ToInt32(BookDataView[n]["Book Screen Display Order"]), BookDataView[n]["MatMedFilePrefix"].ToString(), "", 0);
                        cBook.Chapters.Add(new BookChap("Chapter", -1, "", null));
                        ModDeclare.dsMM.BookChaps.Add(cBook);
                    }
                }
            }
            // The count includes the My Notes entry. With three prefixes in gsMMType and only My
            // Notes plus one book loaded, 2 < 3, so the top-up runs.
            if (ModDeclare.dsMM.BookChaps.Count < ModDeclare.gsMMType.Count)
            {
                BookDataView.Sort = "[MatMedFilePrefix]";
                foreach (string sType in ModDeclare.gsMMType)
                {
                    n = BookDataView.Find(sType);
                    // For each prefix, a book found under it is added if no book with the same
                    // name is already present. This step checks neither asMMExcl nor the file's
                    // existence, so an excluded book can come back here.
                    if (n > -1 && !ModMain2.DSContains(ModDeclare.dsMM, BookDataView[n]["Book Name"].ToString()))
                    {
                        cBook = new BookChap(BookDataView[n]["Book Name"].ToString(), Convert.ToInt32(BookDataView[n]["Book Code"]));
                        cBook.MD = new MMData(Convert.ToInt32(BookDataView[n]["Book Code"]), -1, BookDataView[n]["Book Name"].ToString(), Convert.ToInt32(BookDataView[n]["Book Screen Display Order"]), BookDataView[n]["MatMedFilePrefix"].ToString(), "", 0);
                        cBook.Chapters.Add(new BookChap("Chapter", -1, "", null));
                        ModDeclare.dsMM.BookChaps.Add(cBook);
                    }
                }
            }
		}
		#endregion

	}
	#endregion
}
