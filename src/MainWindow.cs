/*
 * Prepares the main window when it is loaded from the nib. AwakeFromNib restores the saved frame,
 * opens the SQLite library database, loads configuration and fonts, builds the form, applies
 * localisation, and offers to recover a temporary save file left in the temp save directory. The
 * InLiveResize getter also lays out the content subviews each time it is read, except during
 * loading. The internal fields hold views, panels, fonts and scroll state that other code reaches
 * through this window.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mono.Data.Sqlite;
using AppKit;
using Foundation;
using CoreGraphics;
using Nevron.Nov.Text;
using Nevron.Nov.Mac;
using Nevron.Nov.Chart;
using System.IO.Compression;

namespace GalroVex
{
	[Register ("MainWindow")]
	public partial class MainWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		private MainWindow (IntPtr handle) : base (handle)
		{
		}
		#endregion

		internal NSColor Forecolour = NSColor.DarkGray;

		static string[] table1;
		static string[] table2;

		internal BookListView vwBookView;
		internal NSTextField BVTitle;
		internal ColorPanel cp;
		internal ClipBdView cv;
		internal CVPanel tb;
		internal RepDisplayView rdv;
		internal QRepView pnlQRep;
		internal RemedyView rxdv;
		internal RemInfoView RIView;
		internal NSStringAttributes[] fRxFont = new NSStringAttributes [6];
		internal NSStringAttributes[] fRxFont1 = new NSStringAttributes [6];
		internal NSStringAttributes[] fRxFont2 = new NSStringAttributes [6];
		internal HierView rhv;
		internal VisionSlider sl1;
		internal VisionSlider sl2;
		internal int nHierarchCount = 10;
		internal int[] nHierScroll = new int [4];
		internal int[] nHScrValue = new int [4];
		internal int nBigMove = 10;
		internal Rubric[] lRubric;
		internal ModDeclare.MyFont fntExplorer;
		internal ModDeclare.MyFont fntMM;
		internal ModDeclare.MyFont fntRx;
		internal double nZoom;
		internal NRichTextView mmdv1;
		internal NRichTextView mmdv2;
		internal NNovWidgetHost nhMyNote;
		internal NNovWidgetHost nhMM;


		private NSButton BtnFont;
		private NSButton BtnOrder;
		private NSButton BtnClose;
		private NSButton BtnAddBook;
		private NSButton BtnRemoveBook;
		private NSButton BtnRename;
		private NSButton BtnSort;
		private NSButton BtnAllRx;
		private NSButton BtnRxImages;
		private NSButton BtnRxAudio;
		private NSButton BtnRxFam;
		internal NSButton Btn1Col;
		internal NSButton Btn2Col;
		internal NSButton btnDecFont;
		internal NSButton BtnIncFont;
		internal NSButton BtnDecind;
		internal NSButton BtnIncInd;
		internal NSButton BtnOrderByGrade;
		internal NSButton BtnDisplayRx;
		internal NSButton BtnNormal;
		internal NSButton BtnPage;
		internal NSButton BtnMMFont;
		internal NSButton BtnOriginal;
		internal NSButton BtnUserFormat;

 		private int IntPicSnd;

		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// The getter lays out the content view before returning. Subview 1 is pinned to the
		/// origin, and subview 0 gets the full width and the height left after subviews 1 and 2.
		/// For example, 800 − 30 − 40 gives 730. It is skipped while ModDeclare.bLoading is set.
		/// </summary>
		public override bool InLiveResize { 
			get {
				if (!ModDeclare.bLoading) {
					ContentView.Subviews [1].SetFrameOrigin (new CGPoint (0, 0));
					ContentView.Subviews [0].SetFrameSize (new CGSize (ContentView.Frame.Width, ContentView.Frame.Height - ContentView.Subviews [1].Frame.Height - ContentView.Subviews [2].Frame.Height));
				}
				return base.InLiveResize;
			}
		}

		public override void AwakeFromNib ()
		{
			ModMain2.WriteLog ("Main window, Line 1", "AwakefromNib");
			base.AwakeFromNib ();

			// A WDelegate is attached before anything else, so it receives window events from this
			// point on.
			base.Delegate = new WDelegate ();
			try {
				// The saved rectangle is read under the key "Main Window", with the screen frame
				// string as its default.
				CGRect r = ModMain.GetRectValue ("Main Window", Screen.Frame.ToString ());
				// If the saved frame overflows the screen or has a negative origin, it is centred
				// at its saved size. For example, a 1600×800 frame on a 1440×900 screen goes to X
				// = (1440 − 1600) / 2 = −80 and Y = 50. Any exception leaves the nib frame as it
				// is.
				if (r.Width + r.Left > Screen.Frame.Width || r.Height + r.Top > Screen.Frame.Height || r.X < 0 || r.Y < 0) {
					r = new CGRect ((Screen.Frame.Width - r.Width) / 2, (Screen.Frame.Height - r.Height) / 2, r.Width, r.Height);
				}
				SetFrame (r, true);
			} catch {
			}
			try {
				ModDeclare.sResPath = Foundation.NSBundle.MainBundle.BundlePath + "/Contents/Resources/";
				// The connection is opened only when the database file exists; otherwise
				// SQLiteConnection1 is left untouched.
				string fn = ModDeclare.sLibPath + "dravirio.db";
				if (File.Exists (fn)) {
					ModDeclare.SQLiteConnection1 = new SqliteConnection ("Data Source=" + fn + ";Version=3;");
					ModDeclare.SQLiteConnection1.Open ();
				}
			} catch (Exception ex) {
				// The inner exception message is appended so that the log keeps both levels of the
				// error.
				string s = ex.Message;
				if (ex.InnerException != null) {
					s += Environment.NewLine + ex.InnerException.Message;
				}
				ModMain2.WriteLog (s, "Error creating database connection");
			}

			// Configuration is loaded before the fonts. The MM Header and Remedy panel fonts both
			// take their size from nFontSize[1].
			ModMain.LoadConfiguration ();
			ModLoadSave.LoadFontSettings ("Explorer Font", (nfloat)ModDeclare.nFontSize [0], ref fntExplorer);
			ModLoadSave.LoadFontSettings ("MM Header", (nfloat)ModDeclare.nFontSize [1], ref fntMM);
			ModLoadSave.LoadFontSettings ("Remedy panel", (nfloat)ModDeclare.nFontSize [1], ref fntRx);
			LoadMainForm ();
			ModMain2.ResizeWindow ();
			ModMain2.WriteLog ("Main window, Line 3", "load localisation");
			ModMain.LoadInternationalStr ();
			// If the root of the temp save path does not exist, the temp directory falls back to
			// SaveDir. A failure to create the directory falls back the same way.
			if (!Directory.Exists (Path.GetPathRoot (ModDeclare.TempSaveDir))) {
				ModDeclare.TempSaveDir = ModDeclare.SaveDir;
			}
			try {
				if (!Directory.Exists (ModDeclare.TempSaveDir)) {
					Directory.CreateDirectory (ModDeclare.TempSaveDir);
				}
			} catch {
				ModDeclare.TempSaveDir = ModDeclare.SaveDir;
			}
			// check for tempsave file
			string[] fileEntries = Directory.GetFiles (ModDeclare.TempSaveDir, "DRAVIRIOSave*.tmp");
			// Only the first matching file is offered. It is loaded if the first button is chosen,
			// and deleted otherwise.
			if (fileEntries.GetLength (0) > 0) {
				try {
					if (ModMain.AskYN (ModLocal.LocGetStr (ModLocal.ELocGuruStringID.Hardcode114_str)) == (int)NSAlertButtonReturn.First) {
						ModMain.LoadFile (fileEntries [0]);
						// anRubrictoClip is rebuilt from the rubrics of every clip form, adding
						// only entries the list does not already contain.
						foreach (KeyValuePair<int,FrmClipController> kvp in ModDeclare.cClipform) {
							foreach (CBRubric cbrs in kvp.Value.aRubric) {
								CBNums cbn = new CBNums ((Rubric)cbrs);
								if (!ModDeclare.anRubrictoClip.Contains (cbn)) {
									ModDeclare.anRubrictoClip.Add (cbn);
								}
							}
						}
						ModDeclare.SaveFileName = ModMain.GetStringValue ("Current case");
						// A case name containing any of these characters is cleared, so the window
						// title keeps its default.
						char[] a = ",?<>:\"*'".ToCharArray ();
						if (Path.GetFileName (ModDeclare.SaveFileName).IndexOfAny (a) > -1) {
							ModDeclare.SaveFileName = "";
						}
						if (ModDeclare.SaveFileName.Length > 0) {
							ModDeclare.mainWindowController.Window.Title = ModLocal.GetLocalString ("Main") + " - " + Path.GetFileNameWithoutExtension (ModDeclare.SaveFileName);
						}
						ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.cv.Frame);
						// The save check flag is set after recovery.
						ModDeclare.bSaveCheck = true;
					} else {
						File.Delete (fileEntries [0]);
					}
				} catch (Exception ex) {
					// Any failure during recovery is both shown to the user and written to the
					// log.
					ModMain.ShowMessage (ex.Message, "Accessing last case");
					ModMain2.WriteLog ("Main window, Error", "load last case");
				}
			}
			ModMain2.WriteLog ("Main window, Line 4", "load complete");
			ModMain.SetLocalText (this);
		}
	}
}
