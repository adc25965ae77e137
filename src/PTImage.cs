/*
 * Shows a fixed 9-by-18 grid of cells drawn over a bundled image, gives each cell a tooltip read
 * from the Period table, and lets clicks toggle selections that are stored on the owning FrmPT
 * window. The constructor loads the Period table through the shared ModDeclare SQLite connection
 * into a DataView sorted on Period Code, builds the Element grid of keys and rectangles, and adds
 * one tooltip subview per non-empty cell. MouseDown turns a click into a whole row, a whole column
 * or one cell, then adds or removes a matching PerData entry, with a label and family code, in the
 * window's lPer list. DrawRect paints the image and outlines in blue every entry in lPer, so that
 * list is the state the two methods share with the window.
 */
using System;
using System.Data;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;

namespace GalroVex
{
	/// <summary>
	/// Drawing and click handling cast Window to FrmPT, so the view has to sit in an FrmPT window;
	/// any other window makes the cast throw, and the catch blocks then end the call.
	/// </summary>
	class PTImage : AppKit.NSView
	{
		/// <summary>
		/// One grid place: nNum is the key looked up in the Period Code column, and r is the cell's
		/// rectangle in view coordinates. A place with nNum 0 and a zero-size r has no cell, and
		/// the code spots it by testing Height, Top or Left against zero.
		/// </summary>
		internal struct Elem
		{
			internal int nNum;
			internal CGRect r;
		};

		/// <summary>
		/// Row and column the click logic last settled on; they persist between clicks. Row -1
		/// stands for a whole column and col -1 for a whole row.
		/// </summary>
		int row;
		int col;

		/// <summary>
		/// Cells indexed [row, column], 9 rows by 18 columns, filled once by ElementPosn; rows 7
		/// and 8 form a separate block lower down.
		/// </summary>
		internal Elem[,] Element;
		/// <summary>
		/// Period rows sorted on Period Code, so Find can look a row up by a cell's nNum; used for
		/// tooltips here and for the family code in MouseDown.
		/// </summary>
		internal DataView dv;


		/// <summary>
		/// ModDeclare.SQLiteConnection1 must be ready before the view is created; this replaces the
		/// shared SQLiteCommand1 and SQLiteDataAdapter1 on ModDeclare with ones for this query.
		/// </summary>
		public PTImage(CGRect rect) : base(rect)
		{
			DataTable m_Table = new DataTable();

			ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Period;", ModDeclare.SQLiteConnection1);
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			// An error while loading is not caught here and fails construction.
			ModDeclare.SQLiteDataAdapter1.Fill(m_Table);

			dv = new DataView(m_Table);
			// DataView.Find searches on the sort key and throws without one, so this must be set
			// before any Find call; the brackets allow the space in the column name.
			dv.Sort = "[Period Code]";

			// The grid has to exist before the tooltip loop below walks it.
			ElementPosn();

			col = -1;
			row = -1;

			string s = "";
			FrmPT f = (FrmPT)this.Window;
			for (int i = 0; i < Element.GetLength(0); i++)
			{
				for (int j = 0; j < Element.GetLength(1); j++)
				{
					// Zero-height rects are empty places and get no subview.
					if (Element[i, j].r.Height > 0)
					{
						s = "";

						// Find returns the matching row index or -1; with -1 the tooltip stays
						// empty.
						int k = dv.Find(Element[i, j].nNum);
						if (k > -1)
						{
							if (s.Length > 0)
							{
								s += Environment.NewLine;
							}
							// The tooltip text is the column named by ModDeclare.sPeriodDesc in
							// the matched row, passed through ModMain.NulltoBlank.
							s += ModMain.NulltoBlank(dv[k][ModDeclare.sPeriodDesc]);
						}

						// A plain NSView draws nothing by default, so this child only carries the
						// tooltip over the cell's area; AppKit shows it while the pointer rests
						// there.
						AppKit.NSView l = new AppKit.NSView()
						{
							Frame = Element[i, j].r,
							ToolTip = s
						};

						AddSubview(l);
					}
				}
			}



		}
		/// <summary>
		/// Cells are 44.5 points square; columns step about 50.5 points right and rows 50.6 points
		/// down from y 442.5. The view does not override IsFlipped, so larger y is higher and row 0
		/// is the top row. A wider gap follows column 1 (116.2 to 188.2), and rows 7 and 8 sit
		/// below row 6 with a larger gap (138 to 66.4).
		/// </summary>
		void ElementPosn()
		{

			short nCol = 0;

			// Every place below is set explicitly, the empty ones with nNum 0 and a zero rect.
			Element = new Elem[9, 18];

			nCol = 0;
			// Column 0 has cells in rows 0 to 6 and none in rows 7 and 8.
			Element[0, nCol].nNum = 1;
			Element[0, nCol].r = new CGRect(65.7, 442.5, 44.5, 44.5);
			Element[1, nCol].nNum = 3;
			Element[1, nCol].r = new CGRect(65.7, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 11;
			Element[2, nCol].r = new CGRect(65.7, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 19;
			Element[3, nCol].r = new CGRect(65.7, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 37;
			Element[4, nCol].r = new CGRect(65.7, 240.10000000000002, 44.5, 44.5);
			Element[5, nCol].nNum = 55;
			Element[5, nCol].r = new CGRect(65.7, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 87;
			Element[6, nCol].r = new CGRect(65.7, 138, 44.5, 44.5);
			Element[7, nCol].nNum = 0;
			Element[7, nCol].r = new CGRect(0, 0, 0, 0);
			Element[8, nCol].nNum = 0;
			Element[8, nCol].r = new CGRect(0, 0, 0, 0);

			nCol = 1;
			// Column 1 starts at row 1; row 0 is empty.
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 4;
			Element[1, nCol].r = new CGRect(116.2, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 12;
			Element[2, nCol].r = new CGRect(116.2, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 20;
			Element[3, nCol].r = new CGRect(116.2, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 38;
			Element[4, nCol].r = new CGRect(116.2, 240.10000000000002, 44.5, 44.5);
			Element[5, nCol].nNum = 56;
			Element[5, nCol].r = new CGRect(116.2, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 88;
			Element[6, nCol].r = new CGRect(116.2, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 0;
			Element[7, nCol].r = new CGRect(0, 0, 0, 0);
			Element[8, nCol].nNum = 0;
			Element[8, nCol].r = new CGRect(0, 0, 0, 0);

			nCol = 2;
			// Columns 2 to 11 have no cells in rows 0 to 2; columns 2 to 15 are the only ones with
			// cells in rows 7 and 8.
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 21;
			Element[3, nCol].r = new CGRect(188.2, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 39;
			Element[4, nCol].r = new CGRect(188.2, 240.10000000000002, 44.5, 44.5);
			Element[5, nCol].nNum = 71;
			Element[5, nCol].r = new CGRect(188.2, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 103;
			Element[6, nCol].r = new CGRect(188.2, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 57;
			// Row 7 sits at y 66.4, about 71.6 below row 6 instead of the usual 50.6, which
			// separates the lower block.
			Element[7, nCol].r = new CGRect(188.2, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 89;
			Element[8, nCol].r = new CGRect(188.2, 15.800000000000011, 44.5, 44.5);

			nCol = 3;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 22;
			Element[3, nCol].r = new CGRect(238.7, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 40;
			Element[4, nCol].r = new CGRect(238.7, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 72;
			Element[5, nCol].r = new CGRect(238.7, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 104;
			Element[6, nCol].r = new CGRect(238.7, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 58;
			Element[7, nCol].r = new CGRect(238.7, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 90;
			Element[8, nCol].r = new CGRect(238.7, 15.800000000000011, 44.5, 44.5);

			nCol = 4;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 23;
			Element[3, nCol].r = new CGRect(289.2, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 41;
			Element[4, nCol].r = new CGRect(289.2, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 73;
			Element[5, nCol].r = new CGRect(289.2, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 105;
			Element[6, nCol].r = new CGRect(289.2, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 59;
			Element[7, nCol].r = new CGRect(289.2, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 91;
			Element[8, nCol].r = new CGRect(289.2, 15.800000000000011, 44.5, 44.5);

			nCol = 5;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 24;
			Element[3, nCol].r = new CGRect(339.6, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 42;
			Element[4, nCol].r = new CGRect(339.6, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 74;
			Element[5, nCol].r = new CGRect(339.6, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 106;
			Element[6, nCol].r = new CGRect(339.6, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 60;
			Element[7, nCol].r = new CGRect(339.6, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 92;
			Element[8, nCol].r = new CGRect(339.6, 15.800000000000011, 44.5, 44.5);

			nCol = 6;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 25;
			Element[3, nCol].r = new CGRect(390, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 43;
			Element[4, nCol].r = new CGRect(390, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 75;
			Element[5, nCol].r = new CGRect(390, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 107;
			Element[6, nCol].r = new CGRect(390, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 61;
			Element[7, nCol].r = new CGRect(390, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 93;
			Element[8, nCol].r = new CGRect(390, 15.800000000000011, 44.5, 44.5);

			nCol = 7;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 26;
			Element[3, nCol].r = new CGRect(440.6, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 44;
			Element[4, nCol].r = new CGRect(440.6, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 76;
			Element[5, nCol].r = new CGRect(440.6, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 108;
			Element[6, nCol].r = new CGRect(440.6, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 62;
			Element[7, nCol].r = new CGRect(440.6, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 94;
			Element[8, nCol].r = new CGRect(440.6, 15.800000000000011, 44.5, 44.5);

			nCol = 8;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 27;
			Element[3, nCol].r = new CGRect(491.2, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 45;
			Element[4, nCol].r = new CGRect(491.2, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 77;
			Element[5, nCol].r = new CGRect(491.2, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 109;
			Element[6, nCol].r = new CGRect(491.2, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 63;
			Element[7, nCol].r = new CGRect(491.2, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 95;
			Element[8, nCol].r = new CGRect(491.2, 15.800000000000011, 44.5, 44.5);

			nCol = 9;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 28;
			Element[3, nCol].r = new CGRect(541.8, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 46;
			Element[4, nCol].r = new CGRect(541.8, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 78;
			Element[5, nCol].r = new CGRect(541.8, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 110;
			Element[6, nCol].r = new CGRect(541.8, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 64;
			Element[7, nCol].r = new CGRect(541.8, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 96;
			Element[8, nCol].r = new CGRect(541.8, 15.800000000000011, 44.5, 44.5);

			nCol = 10;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 29;
			Element[3, nCol].r = new CGRect(592.4, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 47;
			Element[4, nCol].r = new CGRect(592.4, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 79;
			Element[5, nCol].r = new CGRect(592.4, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 111;
			Element[6, nCol].r = new CGRect(592.4, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 65;
			Element[7, nCol].r = new CGRect(592.4, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 97;
			Element[8, nCol].r = new CGRect(592.4, 15.800000000000011, 44.5, 44.5);

			nCol = 11;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 0;
			Element[1, nCol].r = new CGRect(0, 0, 0, 0);
			Element[2, nCol].nNum = 0;
			Element[2, nCol].r = new CGRect(0, 0, 0, 0);
			Element[3, nCol].nNum = 30;
			Element[3, nCol].r = new CGRect(643, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 48;
			Element[4, nCol].r = new CGRect(643, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 80;
			Element[5, nCol].r = new CGRect(643, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 112;
			Element[6, nCol].r = new CGRect(643, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 66;
			Element[7, nCol].r = new CGRect(643, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 98;
			Element[8, nCol].r = new CGRect(643, 15.800000000000011, 44.5, 44.5);

			nCol = 12;
			// Columns 12 to 16 start at row 1.
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 5;
			Element[1, nCol].r = new CGRect(693.8, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 13;
			Element[2, nCol].r = new CGRect(693.8, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 31;
			Element[3, nCol].r = new CGRect(693.8, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 49;
			Element[4, nCol].r = new CGRect(693.8, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 81;
			Element[5, nCol].r = new CGRect(693.8, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 113;
			Element[6, nCol].r = new CGRect(693.8, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 67;
			Element[7, nCol].r = new CGRect(693.8, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 99;
			Element[8, nCol].r = new CGRect(693.8, 15.800000000000011, 44.5, 44.5);

			nCol = 13;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 6;
			Element[1, nCol].r = new CGRect(744.4, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 14;
			Element[2, nCol].r = new CGRect(744.4, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 32;
			Element[3, nCol].r = new CGRect(744.4, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 50;
			Element[4, nCol].r = new CGRect(744.4, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 82;
			Element[5, nCol].r = new CGRect(744.4, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 114;
			Element[6, nCol].r = new CGRect(744.4, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 68;
			Element[7, nCol].r = new CGRect(744.4, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 100;
			Element[8, nCol].r = new CGRect(744.4, 15.800000000000011, 44.5, 44.5);

			nCol = 14;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 7;
			Element[1, nCol].r = new CGRect(795, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 15;
			Element[2, nCol].r = new CGRect(795, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 33;
			Element[3, nCol].r = new CGRect(795, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 51;
			Element[4, nCol].r = new CGRect(795, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 83;
			Element[5, nCol].r = new CGRect(795, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 115;
			Element[6, nCol].r = new CGRect(795, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 69;
			Element[7, nCol].r = new CGRect(795, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 101;
			Element[8, nCol].r = new CGRect(795, 15.800000000000011, 44.5, 44.5);

			nCol = 15;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 8;
			Element[1, nCol].r = new CGRect(845.6, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 16;
			Element[2, nCol].r = new CGRect(845.6, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 34;
			Element[3, nCol].r = new CGRect(845.6, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 52;
			Element[4, nCol].r = new CGRect(845.6, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 84;
			Element[5, nCol].r = new CGRect(845.6, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 116;
			Element[6, nCol].r = new CGRect(845.6, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 70;
			Element[7, nCol].r = new CGRect(845.6, 66.39999999999998, 44.5, 44.5);
			Element[8, nCol].nNum = 102;
			Element[8, nCol].r = new CGRect(845.6, 15.800000000000011, 44.5, 44.5);

			nCol = 16;
			Element[0, nCol].nNum = 0;
			Element[0, nCol].r = new CGRect(0, 0, 0, 0);
			Element[1, nCol].nNum = 9;
			Element[1, nCol].r = new CGRect(896.2, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 17;
			Element[2, nCol].r = new CGRect(896.2, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 35;
			Element[3, nCol].r = new CGRect(896.2, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 53;
			Element[4, nCol].r = new CGRect(896.2, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 85;
			Element[5, nCol].r = new CGRect(896.2, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 117;
			Element[6, nCol].r = new CGRect(896.2, 137.89999999999998, 44.5, 44.5);
			// Column 16 has no cells in rows 7 and 8.
			Element[7, nCol].nNum = 0;
			Element[7, nCol].r = new CGRect(0, 0, 0, 0);
			Element[8, nCol].nNum = 0;
			Element[8, nCol].r = new CGRect(0, 0, 0, 0);

			nCol = 17;
			// Column 17 is the only column besides column 0 with a cell in row 0.
			Element[0, nCol].nNum = 2;
			Element[0, nCol].r = new CGRect(944.7, 442.5, 44.5, 44.5);
			Element[1, nCol].nNum = 10;
			Element[1, nCol].r = new CGRect(944.7, 391.9, 44.5, 44.5);
			Element[2, nCol].nNum = 18;
			Element[2, nCol].r = new CGRect(944.7, 341.3, 44.5, 44.5);
			Element[3, nCol].nNum = 36;
			Element[3, nCol].r = new CGRect(944.7, 290.7, 44.5, 44.5);
			Element[4, nCol].nNum = 54;
			Element[4, nCol].r = new CGRect(944.7, 240.39999999999998, 44.5, 44.5);
			Element[5, nCol].nNum = 86;
			Element[5, nCol].r = new CGRect(944.7, 188.89999999999998, 44.5, 44.5);
			Element[6, nCol].nNum = 118;
			Element[6, nCol].r = new CGRect(944.7, 137.89999999999998, 44.5, 44.5);
			Element[7, nCol].nNum = 0;
			Element[7, nCol].r = new CGRect(0, 0, 0, 0);
			Element[8, nCol].nNum = 0;
			Element[8, nCol].r = new CGRect(0, 0, 0, 0);
		}
		/// <summary>
		/// Used when the view is loaded from an archive; this path runs neither the query nor
		/// ElementPosn, so dv and Element stay null unless set elsewhere.
		/// </summary>
		public PTImage(NSCoder code) : base(code) { }
		/// <summary>
		/// Returning true lets the click that activates the window also reach MouseDown, so that
		/// first click already toggles a selection.
		/// </summary>
		public override bool AcceptsFirstMouse(AppKit.NSEvent theEvent)
		{
			return true;
		}
		/// <summary>
		/// Each entry in lPer is read as X = row, Y = column: Y below 0 outlines a full-width row
		/// band, X below 0 a full-height column band, and both non-negative the single cell.
		/// </summary>
		public override void DrawRect(CGRect dirtyRect)
		{
			try
			{
				base.DrawRect(dirtyRect);

				AppKit.NSImage per;

				// The image is reloaded from the bundle's Resources/images folder on every draw
				// and drawn into Frame.
				per = new AppKit.NSImage(NSBundle.MainBundle.BundlePath + "/Contents/Resources/images/wikipedia.periodic.png");
				if (per != null)
				{
					per.Draw(Frame);
				}

				CGRect rPart = new CGRect();
				FrmPT f = (FrmPT)this.Window;
				// With no list only the image is drawn.
				if (f.lPer != null)
				{
					AppKit.NSColor.Blue.SetStroke();

					AppKit.NSBezierPath nBPath = new AppKit.NSBezierPath();

					foreach (ModDeclare.PerData v in f.lPer)
					{
						// Entries with both values negative are skipped; this check also means the
						// Y < 0 branch always has X >= 0 and the X < 0 branch Y >= 0, so neither
						// indexes Element with -1.
						if (v.Y >= 0 || v.X >= 0)
						{
							if (v.Y < 0)
							{
								// Whole row: walk across row X to the first cell with a non-zero
								// Top and use its y. For X = 3 that is column 0 at y 290.7, giving
								// the band (0, 290.7, Frame.Width, 48), a little taller than the
								// 44.5 cell.
								int i = 0;
								rPart = Element[v.X, i].r;
								while (rPart.Top == 0)
								{
									i += 1;
									if (i > Element.GetUpperBound(1))
									{
										break;
									}
									rPart = Element[v.X, i].r;
								}
								rPart = new CGRect(0, rPart.Top, Frame.Width, 48);
								// The same path object is reused, so old points are cleared before
								// each outline.
								nBPath.RemoveAllPoints();
								nBPath.AppendPathWithRect(rPart);
								nBPath.Stroke();
							}
							else if (v.X < 0)
							{
								// Whole column: walk down column Y to the first cell with a
								// non-zero Left. For Y = 2 rows 0 to 2 are empty, so row 3 gives
								// Left 188.2 and the band (188.2, 0, 48, Frame.Height).
								int i = 0;
								rPart = Element[i, v.Y].r;
								while (rPart.Left == 0)
								{
									i += 1;
									if (i > Element.GetUpperBound(0))
									{
										break;
									}
									rPart = Element[i, v.Y].r;
								}
								rPart = new CGRect(rPart.Left, 0, 48, Frame.Height);
								nBPath.RemoveAllPoints();
								nBPath.AppendPathWithRect(rPart);
								nBPath.Stroke();
							}
							else
							{
								rPart = new CGRect((v.Y * 53.5) + 68, Frame.Height - (v.X * 53.5) - 108, 48, 48);
								nBPath.RemoveAllPoints();
								// Single cell: the outline is the cell's stored rect, the same
								// area its tooltip child covers.
								nBPath.AppendPathWithRect(Element[v.X, v.Y].r);
								nBPath.Stroke();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, such as a window that is not an FrmPT or an index outside
				// Element, ends this pass without propagating.
				string str = ex.Message;
			}
		}
		/// <summary>
		/// Only defers to the base class; this method adds no tracking areas.
		/// </summary>
		public override void UpdateTrackingAreas()
		{
			base.UpdateTrackingAreas();
		}
		/// <summary>
		/// A first estimate from fixed offsets can yield -1 for a click left of or above the grid,
		/// meaning a whole row or column; an exact hit test against the cell rects then overrides
		/// it whenever the click lands inside a cell.
		/// </summary>
		public override void MouseDown(AppKit.NSEvent theEvent)
		{
			base.MouseDown(theEvent);

			try
			{
				nfloat x;
				nfloat y;
				nfloat yBoost;

				// The estimate works top-down: 65 is taken off x for the left margin, and y is
				// flipped from AppKit's bottom-up window coordinates and moved down by 53.5.
				x = theEvent.LocationInWindow.X - 65;
				y = Frame.Height - theEvent.LocationInWindow.Y - 53.5f;

				string s = "";

				nfloat rowht = 50.6f;
				nfloat colht = 50.6f;

				// Below y 330 the row is floor(y / 50.6), so y 120 gives 2; from 364 on, 21 is
				// taken off first to skip the gap before the lower block, so y 400 gives floor(379
				// / 50.6) = 7. Between 330 and 364 row keeps its value from the previous click.
				if (y < 330f)
				{
					if (row != Math.Floor(y / rowht))
					{
						this.row = (int)Math.Floor(y / rowht);
					}
				}
				else if (y >= 364f)
				{
					y = y - 21f;
					if (this.row != Math.Floor(y / rowht))
					{
						row = (int)Math.Floor(y / rowht);
					}
				}
				// Just above the grid y can be as low as -53.5, which floors to -2; it is folded
				// into -1, the whole-column marker.
				if (row == -2)
				{
					row = -1;
				}

				//Column is A to R but there's a blank
				//between C and D, so we read up to there,
				//subtract 25 and carry on
				if (x <= 110)
				{
					if (col != Math.Floor(x / colht))
					{
						this.col = (int)Math.Floor(x / colht);
					}
				}
				else
				{
					// For a window x of 200: 200 - 65 = 135, minus 25 is 110, and floor(110 /
					// 50.6) gives column 2. rowht and colht both hold 50.6, so either divisor
					// gives the same step.
					x = x - 25f;
					if (col != Math.Floor(x / rowht))
					{
						this.col = (int)Math.Floor(x / rowht);
					}
				}
				// At the far left x can be as low as -65, which floors to -2 and becomes -1, the
				// whole-row marker.
				if (col == -2)
				{
					col = -1;
				}

				// The exact test compares the raw window position with each cell rect.
				x = theEvent.LocationInWindow.X;
				y = theEvent.LocationInWindow.Y;

				bool bPointFound = false;

				// The first cell whose rect contains the point replaces the estimate; IsIn is
				// strict, so zero-size rects never match and empty places keep the estimate.
				for (int i = 0; i < Element.GetLength(0); i++)
				{
					for (int j = 0; j < Element.GetLength(1); j++)
					{
						if (IsIn(Element[i, j].r, x, y))
						{
							row = i;
							col = j;
							bPointFound = true;
							break;
						}
					}
					if (bPointFound)
					{
						break;
					}
				}



				// Only too-large indices are rejected; -1 passes on to mean a whole row or column.
				if (row > Element.GetUpperBound(0) || col > Element.GetUpperBound(1))
				{
					return;
				}

				FrmPT f = (FrmPT)this.Window;
				// A click on something already selected removes it; the return right after Remove
				// ends the foreach before it would continue over the changed list.
				foreach (ModDeclare.PerData v in f.lPer)
				{
					if (v.X == row && v.Y == col)
					{
						f.lPer.Remove(v);
						SetNeedsDisplayInRect(Frame);
						return;
					}
				}

				ModDeclare.PerData pTemp = new ModDeclare.PerData()
				{
					X = row,
					Y = col
				};

				if (row == 800)
				{
					s = "6b";
				}
				else
				{
					// Rows are labelled 1-based, so row 3 shows as 4.
					s = (row + 1).ToString();
				}
				// Row -1 names only the column and col -1 only the row; with both set, row 3 and
				// column 0 give GetLocalString("Stage") + " 1: Series 4" when nLangNum is not 2.
				if (row < 0)
				{
					pTemp.Str = ModLocal.GetLocalString("Stage") + " " + (col + 1).ToString();
				}
				else if (col < 0)
				{
					// With nLangNum 2 the number comes first, as "4. " followed by the localized
					// "Series" text; otherwise the English word is used.
					if (ModDeclare.nLangNum == 2)
					{
						pTemp.Str = s + ". " + ModLocal.GetLocalString("Series");
					}
					else
					{
						pTemp.Str = "Series " + s;
					}
				}
				else
				{
					if (ModDeclare.nLangNum == 2)
					{
						pTemp.Str = ModLocal.GetLocalString("Stage") + " " + (col + 1).ToString() + ": " + s + ". " + ModLocal.GetLocalString("Series");
					}
					else
					{
						pTemp.Str = ModLocal.GetLocalString("Stage") + " " + (col + 1).ToString() + ": Series " + s;
					}
				}

				try
				{
					// For a whole row or column one index is -1, so this indexing throws and the
					// catch sets family code -1; a missing key, a blank or "0" value, and text
					// Convert.ToInt32 cannot parse also end at -1.
					int nRow = dv.Find(Element[row, col].nNum);
					if (nRow > -1)
					{
						string sTest = ModMain.NulltoBlank(dv[nRow]["Family Code"]);
						if (sTest.Length == 0 || sTest == "0")
						{
							pTemp.nFamilyCode = -1;
						}
						else
						{
							pTemp.nFamilyCode = Convert.ToInt32(sTest);
						}
					}
					else
					{
						pTemp.nFamilyCode = -1;
					}
				}
				catch
				{
					pTemp.nFamilyCode = -1;
				}

				// The new entry is appended and the frame marked for redraw so DrawRect outlines
				// it.
				f.lPer.Add(pTemp);
				SetNeedsDisplayInRect(Frame);
			}
			catch (Exception ex)

			{
				// Errors anywhere in the handler end it without propagating.
				string str = ex.Message;
			}
		}
		/// <summary>
		/// True only when the point lies strictly between the rect's Left and Right and between its
		/// Top and Bottom; a point on an edge, or any point for a zero-size rect, is outside.
		/// </summary>
		private bool IsIn(CGRect r, nfloat x, nfloat y)
		{
			return (x > r.Left && x < r.Right && y > r.Top && y < r.Bottom);
		}

		/// <summary>
		/// Only defers to the base class.
		/// </summary>
		public override bool IsMouseInRect(CGPoint aPoint, CGRect aRect)
		{
			return base.IsMouseInRect(aPoint, aRect);
		}
	}

}
