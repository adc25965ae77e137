/*
 * Runs an update dialog on macOS that installs files listed in ModDeclare.lFiles into the library
 * folder ModDeclare.sLibPath. AwakeFromNib builds the buttons, label and progress box in code,
 * then either offers the update or ends the modal session at once when nothing is pending and the
 * controller's bShow flag is false. Starting the upgrade downloads every listed file from
 * ModDeclare.sURL into ModDeclare.sTmpDir, then walks that folder: zip archives are unpacked entry
 * by entry, the database file replaces the live one and is reopened, and other files are moved
 * over. Each processed item advances the progress box, and the temporary folder is deleted
 * afterwards by SpringClean. Closing the window goes through FrmVUDelegate, which stops the modal
 * loop.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Diagnostics;
using System.IO;   // Für Arbeit mit Dateien
using System.IO.Compression;
using Mono.Data.Sqlite;

namespace GalroVex
{
	/// <summary>
	/// The registered name lets the nib refer to this window class.
	/// </summary>
	[Register ("FrmVisionUpdater")]
	public class FrmVisionUpdater : NSWindow
	{
		/// <summary>
		/// Starts the upgrade; created in AwakeFromNib, not loaded from the nib.
		/// </summary>
		private NSButton button2;
		/// <summary>
		/// Postpones the upgrade by a week.
		/// </summary>
		private NSButton button3;
		private NSTextField label1;
		/// <summary>
		/// Progress indicator whose three counters are set by DownloadFiles and advanced by
		/// PerformStep.
		/// </summary>
		private VIBox progressBar1;

		#region Constructors

		// Called when created from unmanaged code
		public FrmVisionUpdater (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmVisionUpdater (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Delegate = new FrmVUDelegate ();
			// Frames are in points from the bottom-left of the content view, so the two buttons
			// and the progress box stack downwards from y=120.
			button2 = new NSButton { Frame = new CGRect (191, 120, 240, 32), Title = ModLocal.GetLocalString("Start upgrade now") };
			button2.Activated += button2_Click;
			button3 = new NSButton { Frame = new CGRect (191, 82, 240, 32), Title = ModLocal.GetLocalString("Remind me later") };
			button3.Activated += button3_Click;
			// Pinned to the top of the content view: its y is the content height minus 31, and it
			// spans the full width.
			label1 = new NSTextField { Alignment = NSTextAlignment.Center, Editable = false, Frame = new CGRect (0, ContentView.Frame.Height - 31, ContentView.Frame.Width, 32), StringValue = ModLocal.GetLocalString("") };

			progressBar1 = new VIBox (new CGRect (191, 54, 240, 32)) { Title = "" };
			//Add components
			ContentView.AddSubview (progressBar1);
			ContentView.AddSubview (button3);
			ContentView.AddSubview (button2);
			ContentView.AddSubview (label1);

			// A non-empty pending list is the only case that leaves both buttons usable.
			if (ModDeclare.lFiles != null && ModDeclare.lFiles.Count > 0)
			{
				label1.StringValue = ModLocal.GetLocalString("There are updates available");
				label1.Hidden = false;
			}
			else
			{
				// With nothing pending, bShow decides whether the dialog still appears with an
				// explanation or the modal session ends silently.
				if (!((FrmVisionUpdaterController)WindowController).bShow)      //beim Aufruf aus dem Menu anzeigen
				{
					NSApplication.SharedApplication.StopModal();
				}
				else
				{
					label1.StringValue = ModLocal.GetLocalString("There are no updates available");
					label1.Hidden = false;
					// Both buttons are disabled, so the only way out is closing the window.
					button2.Enabled = false;
					button3.Enabled = false;
				}
			}
		}

		/// <summary>
		/// The whole download and install runs synchronously inside this handler, and the window
		/// closes only after it returns.
		/// </summary>
		void button2_Click(object sender, EventArgs e)
		{
			button2.Enabled = false;
			DownloadFiles();
			button2.Enabled = true;
			this.Close();
		}

		void button3_Click(object sender, EventArgs e)
		{
			// Stores today plus seven days as an OLE Automation date number, written as a string,
			// under Settings/NextUpdate in the ini file.
			ModMain.SetStringValue("Settings", "NextUpdate", DateTime.Today.AddDays(7).ToOADate().ToString(), ModDeclare.sIniFile);
			// Deletes any partly downloaded files together with the temporary folder itself.
			SpringClean(ModDeclare.sTmpDir);
			this.Close();
		}

		/// <summary>
		/// Adds one to the progress value and wraps it to 0 once it passes the maximum. With a
		/// maximum of 3, the fourth call yields 4, which is reset to 0.
		/// </summary>
		private void PerformStep()
		{
			//Increment progress in this loop.
			progressBar1.progressValue++;
			//Check to see if we've hit max value.
			if (progressBar1.progressValue > progressBar1.progressMaximum)
			{
				progressBar1.progressValue = 0; // need to reset back to start.
			}

			//Force a redraw of the NSBox backed control.
			progressBar1.SetNeedsDisplayInRect(progressBar1.Frame);

		}

		/// <summary>
		/// Rewrites VisionUpdater.log under ModDeclare.sDocPath on every run. The work happens in
		/// two passes: every listed file is downloaded first, and then every file found in the
		/// temporary folder is installed, whether or not this run downloaded it. The temporary
		/// folder is cleared on every exit path that returns normally.
		/// </summary>
		private void DownloadFiles()
		{
			string sPath = "";
			if (System.IO.File.Exists(ModDeclare.sDocPath + "VisionUpdater.log") == true)
				System.IO.File.Delete(ModDeclare.sDocPath + "VisionUpdater.log");
			var myLog = new StreamWriter(ModDeclare.sDocPath + "VisionUpdater.log");
			try
			{
				myLog.WriteLine(DateTime.Today);

				// A null list skips all downloads; the finally block still closes the log.
				if (ModDeclare.lFiles == null)      //keine neue Daten vorhanden
				{
					this.SpringClean(ModDeclare.sTmpDir);
					return;
				}

				int i = 0;
				int intLength1 = ModDeclare.lFiles.Count;
				// The maximum is the number of listed files, but PerformStep runs once per zip
				// entry and once per other cached file, so the counter can pass it and wrap to 0.
				progressBar1.progressMaximum = intLength1;
				progressBar1.progressStep = 1;
				progressBar1.progressValue = 0;

				string sLocalTmpFile;
				string f1 = ModLocal.GetLocalString("Upgrade completed");
				if (intLength1 > 0)
				{
					using (var client = new System.Net.WebClient())
					{
						Process sqlProcess = new Process();
						foreach (string s5 in ModDeclare.lFiles)
						{
							try
							{
								// Slashes in the remote path become dashes, so "a/b.zip" is stored
								// as "a-b.zip" directly in the temporary folder.
								sLocalTmpFile = ModDeclare.sTmpDir + s5.Replace("/", "-");
								client.DownloadFile(ModDeclare.sURL + s5, sLocalTmpFile);
							}
							catch (Exception err1)
							{
								var e1 = err1.Message;
								// A failed download is logged and the loop moves on; the file is
								// then simply absent from the install pass.
								myLog.WriteLine("File " + s5 + " error " + e1);
							}
						}

						string[] filesInCache = System.IO.Directory.GetFiles(ModDeclare.sTmpDir);
						// GetUpperBound(0) is the highest index, so three cached files are logged
						// as 2.
						myLog.WriteLine("Files in " + ModDeclare.sTmpDir + " " + filesInCache.GetUpperBound(0));
						foreach (string ss5 in filesInCache)    //entpacken der Files
						{
							if (System.IO.File.Exists(ss5))    //wir entpacken die Datenfiles und kopieren DB-Files
							{
								if (ss5.EndsWith(".zip"))
								{
									using (ZipArchive archive = ZipFile.OpenRead(ss5))
									{
										string sDir = "";
										foreach (ZipArchiveEntry entry in archive.Entries)
										{
											// The target subfolder is the text between the first
											// and second dash of the full cached path. For a
											// cached "a-b.zip" in a dash-free temporary path this
											// gives "b.zip" plus a separator.
											if (ss5.Contains("-") == true)
												sDir = ss5.Split(new Char[] { '-' })[1] + System.IO.Path.DirectorySeparatorChar;
											else
												sDir = "";
											// Entries ending in .1/.2 go to Index32 and those
											// ending in .IX1/.IX2 go to Index, whatever the
											// archive name gave.
											if (entry.FullName.EndsWith(".1") || entry.FullName.EndsWith(".2"))
												sDir = "Index32" + System.IO.Path.DirectorySeparatorChar;
											else if (entry.FullName.EndsWith(".IX1") || entry.FullName.EndsWith(".IX2"))
												sDir = "Index" + System.IO.Path.DirectorySeparatorChar;
											// Entries whose resolved path would leave the library
											// folder, for example through "..", are logged,
											// counted as a step and not extracted.
											if (!IsInsideFolder(ModDeclare.sLibPath, ModDeclare.sLibPath + sDir + entry.FullName))
											{
												myLog.WriteLine(entry.FullName + ": outside of library folder, skipped");
												PerformStep();
												continue;
											}
											if (System.IO.Directory.Exists(ModDeclare.sLibPath + sDir) == false)
												System.IO.Directory.CreateDirectory(ModDeclare.sLibPath + sDir);

											//verschlüsselte Dateien umbenennen                                       
											if (((ModDeclare.sLibPath + sDir + entry.FullName).EndsWith(".enm") == true) && (System.IO.File.Exists((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".enc")) == true))
											{

												// Before a .enm entry is unpacked, the matching .enc
												// file is parked as .zzz; if that rename fails, both
												// the .enc and the .zzz are deleted.
												try
												{
													System.IO.File.Move((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".enc"), (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".zzz"));
												}
												catch
												{
													System.IO.File.Delete((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".enc"));
													System.IO.File.Delete((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".zzz"));
												}
											}
											else if (((ModDeclare.sLibPath + sDir + entry.FullName).EndsWith(".bnu") == true) && (System.IO.File.Exists((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".bin")) == true))
											{
												// The same parking step for .bnu entries and their
												// .bin counterpart.
												try
												{
													System.IO.File.Move((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".bin"), (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".zzz"));
												}
												catch
												{
													System.IO.File.Delete((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".bin"));
													System.IO.File.Delete((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".zzz"));
												}
											}
											else if ((ModDeclare.sLibPath + sDir + entry.FullName).Contains("LocData.dta"))
											{
												// Unpacking LocData.dta removes any Locdata.dat in
												// the same folder; failures are ignored.
												try
												{
													if (System.IO.File.Exists(ModDeclare.sLibPath + sDir + "Locdata.dat") == true)
														System.IO.File.Delete(ModDeclare.sLibPath + sDir + "Locdata.dat");
												}
												catch { }
											}
											// Replacing an existing file: it is moved to ".old",
											// the entry is extracted, and on any failure the
											// ".old" copy is moved back over whatever was written.
											if (System.IO.File.Exists(ModDeclare.sLibPath + sDir + entry.FullName) == true)
											{
												try
												{
													sPath = ModDeclare.sLibPath + sDir + entry.FullName + ".old";
													if (System.IO.File.Exists(sPath) == true)
														System.IO.File.Delete(sPath);
													System.IO.File.Move(ModDeclare.sLibPath + sDir + entry.FullName, sPath);
													try
													{
														entry.ExtractToFile((ModDeclare.sLibPath + sDir + entry.FullName), true);
													}
													catch (Exception errr)
													{
														string s = errr.Message;
														myLog.WriteLine(entry.FullName + ": " + s);
														// Rethrowing passes control to the outer catch,
														// which restores the ".old" file.
														throw;
													}
													i++;
												}
												catch       //alte Datei wiederherstellen
												{
													if (System.IO.File.Exists(sPath) == true)
													{
														if (System.IO.File.Exists(ModDeclare.sLibPath + sDir + entry.FullName) == true)
															System.IO.File.Delete(ModDeclare.sLibPath + sDir + entry.FullName);
														System.IO.File.Move(sPath, ModDeclare.sLibPath + sDir + entry.FullName);
													}
												}
												// Clean-up after a replace: the ".old" backup and
												// any .zzz left by the .enm or .bnu parking are
												// removed, and errors are swallowed.
												try
												{
													if (System.IO.File.Exists(sPath) == true)
														System.IO.File.Delete(sPath);
													sPath = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".zzz");
													if (sPath.Length > 0 && sPath.EndsWith("zzz") == true && System.IO.File.Exists(sPath) == true)
													{
														System.IO.File.Delete(sPath);
													}
													sPath = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".zzz");        //ausversehen entpackt
													if (sPath.Length > 0 && sPath.EndsWith("zzz") == true && System.IO.File.Exists(sPath) == true)
													{
														System.IO.File.Delete(sPath);
													}
												}
												catch (Exception err0)
												{
													string s0 = err0.Message;
												}
											}
											else
											{
												// No file exists yet at the target. sPath stays
												// empty unless a .zzz was parked, and the clean-up
												// step after extraction then deletes that .zzz.
												sPath = "";
												if ((ModDeclare.sLibPath + sDir + entry.FullName).EndsWith(".enm"))
												{
													if (System.IO.File.Exists((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".enc")) == true)
													{
														sPath = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".zzz");
														System.IO.File.Move((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".enc"), sPath);       //zur Sicherheit muss umbenannt werden, falls überschreiben nicht geht, z.B. Admin-fehlt
													}
												}
												else if ((ModDeclare.sLibPath + sDir + entry.FullName).EndsWith(".bnu") && System.IO.File.Exists((ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".zzz")) == true)
												{
													sPath = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".zzz");
												}
												try
												{
													entry.ExtractToFile((ModDeclare.sLibPath + sDir + entry.FullName), true);
												}
												catch (Exception err2)
												{
													string s = err2.Message;
													myLog.WriteLine(entry.FullName + ": " + s);
													// On a failed extraction, a parked .zzz is moved
													// back to its .enc or .bin name, overwriting any
													// file already there.
													string sOld = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".zzz").Replace(".bnu", ".zzz");
													if (sOld.EndsWith("zzz") == true && System.IO.File.Exists(sOld) == true)		//alte Datei wiederherstellen
														System.IO.File.Move(sOld, (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".enc").Replace(".bnu", ".bin"), true);
												}
												try
												{
													if (sPath.Length > 0 && System.IO.File.Exists(sPath) == true)
										   				System.IO.File.Delete(sPath);		//entfernen der zzz-Dateien
													sPath = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".enm", ".zzz");        //ausversehen entpackt
													if (sPath.Length > 0 && sPath.EndsWith("zzz") == true && System.IO.File.Exists(sPath) == true)
														System.IO.File.Delete(sPath);
													sPath = (ModDeclare.sLibPath + sDir + entry.FullName).Replace(".bnu", ".zzz");        //ausversehen entpackt
													if (sPath.Length > 0 && sPath.EndsWith("zzz") == true && System.IO.File.Exists(sPath) == true)
														System.IO.File.Delete(sPath);
												}
												catch (Exception err3)
												{
													string s = err3.Message;
												}
												i++;
											}
											myLog.WriteLine(entry.FullName);
											PerformStep();
										}
									}
								}
								else if (ss5.Contains(ModDeclare.sListFile) || ss5.Contains(".DS_Store"))     //unnötige Dateien
								{
									PerformStep();
								}
								else if (ss5.ToLower().Contains("dravirio.db"))                   //Datenbank updaten und neu zuweisn
								{
									try
									{
										// The shared connection is closed first so that the
										// database file can be moved while no connection is open
										// on it.
										ModDeclare.SQLiteConnection1.Close();
										string sName = Path.GetFileName(ss5);
										sPath = ModDeclare.sLibPath + sName + ".old";
										if (System.IO.File.Exists(sPath) == true)
											System.IO.File.Delete(sPath);
										if (System.IO.File.Exists(ModDeclare.sLibPath + sName) == true)
											System.IO.File.Move(ModDeclare.sLibPath + sName, sPath);

										// The cached file is moved, not copied, so it is gone from
										// the temporary folder afterwards.
										System.IO.File.Move(ss5, ModDeclare.sLibPath + sName);
										i++;
										// A new connection is created on the installed file and
										// the main window reloads its data through it.
										ModDeclare.SQLiteConnection1 = new SqliteConnection("Data Source=" + ModDeclare.sLibPath + "dravirio.db;Version=3;");
										ModMain2.WriteLog("Download files, Line 686, " + ModDeclare.SQLiteConnection1.ConnectionString, ModDeclare.sLibPath);
										ModDeclare.mainWindowController.Window.LoadDatabase();
										if (System.IO.File.Exists(sPath) == true)
											System.IO.File.Delete(sPath);
										myLog.WriteLine(sName);
									}
									catch       //Datei überschreiben wenn möglich
									{
										// On any failure the ".old" backup, if one was made, is
										// moved back over the new file and the error is logged.
										if (System.IO.File.Exists(sPath) == true)
										{
											if (System.IO.File.Exists(ModDeclare.sLibPath + Path.GetFileName(ss5)) == true)
												System.IO.File.Delete(ModDeclare.sLibPath + Path.GetFileName(ss5));
											System.IO.File.Move(sPath, ModDeclare.sLibPath + Path.GetFileName(ss5));
											myLog.WriteLine(ModLocal.GetLocalString("Error downloading") + " " + Path.GetFileName(ss5));
										}
									}
									PerformStep();
								}
								else                                                    //alle anderen Dateien copieren
								{
									// Any other file is swapped in the same way: the current copy
									// becomes ".old", the new one is moved in, and the backup is
									// deleted on success or restored on failure.
									try
									{
										string sName = Path.GetFileName(ss5);
										sPath = ModDeclare.sLibPath + sName + ".old";
										if (System.IO.File.Exists(sPath) == true)
											System.IO.File.Delete(sPath);
										if (System.IO.File.Exists(ModDeclare.sLibPath + sName) == true)
											System.IO.File.Move(ModDeclare.sLibPath + sName, sPath);
										System.IO.File.Move(ss5, ModDeclare.sLibPath + sName);
										i++;
										if (System.IO.File.Exists(sPath) == true)
											System.IO.File.Delete(sPath);
										myLog.WriteLine(sName);
									}
									catch      //Datei überschreiben wenn möglich
									{
										if (System.IO.File.Exists(sPath) == true)
										{
											if (System.IO.File.Exists(ModDeclare.sLibPath + Path.GetFileName(ss5)) == true)
												System.IO.File.Delete(ModDeclare.sLibPath + Path.GetFileName(ss5));
											System.IO.File.Move(sPath, ModDeclare.sLibPath + Path.GetFileName(ss5));
											myLog.WriteLine(ModLocal.GetLocalString("Error downloading") + " " + Path.GetFileName(ss5));
										}
									}
									PerformStep();
								}
							}
						}
						// The completion message is shown even when some downloads or installs
						// failed; those appear only in the log.
						ModMain.ShowMessage(f1);
					}
				}
				else
				{
					ModMain.ShowMessage(ModLocal.GetLocalString("No updates"));
				}
				myLog.Close();
			}
			catch (System.Net.WebException exc1)
			{
				ModMain.ShowMessage(exc1.Message);
			}
			finally
			{
				myLog.Close();
			}
			// Runs after the finally block unless an exception other than WebException escaped.
			this.SpringClean(ModDeclare.sTmpDir);
			ModDeclare.ta.Activate(System.Environment.UserName);
		}

		/// <summary>
		/// Resolves both paths to absolute form and checks the prefix with ordinal comparison. The
		/// trailing separator keeps "/Lib" from matching "/Library/x", and an empty or null base
		/// means the current directory.
		/// </summary>
		private static bool IsInsideFolder(string sBase, string sTarget)
		{
			string sRoot = Path.GetFullPath(string.IsNullOrEmpty(sBase) ? "." : sBase);
			if (!sRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
				sRoot += Path.DirectorySeparatorChar;
			string sFull = Path.GetFullPath(sTarget);
			return sFull.StartsWith(sRoot, StringComparison.Ordinal);
		}

		/// <summary>
		/// Depth-first: subfolders are emptied and removed before this folder's own files and the
		/// folder itself. Any exception silently ends the clean-up at the point where it occurred.
		/// </summary>
		internal void SpringClean(string sDir)
		{
			try
			{ 
				foreach (string d in System.IO.Directory.GetDirectories(sDir))
				{
					this.SpringClean(d);
				}

				foreach (string f in System.IO.Directory.GetFiles(sDir))
				{
						System.IO.File.Delete(f);
				}

				System.IO.Directory.Delete(sDir);
			}
			catch { }
			
		}

		#endregion
	}

	/// <summary>
	/// Closing the window ends the modal session in every case, including after either button's
	/// Close call.
	/// </summary>
	class FrmVUDelegate : NSWindowDelegate
	{
		public override void WillClose(NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}

	}

	/// <summary>
	/// Hand-drawn progress bar: the three public counters are set by the owner, and DrawRect paints
	/// the filled share.
	/// </summary>
	class VIBox: NSBox
	{
		public int progressMaximum;
		public int progressStep;
		public int progressValue;


		public VIBox(CGRect rect) : base(rect)
		{
			// The frame is set again after the base constructor so that the box keeps exactly the
			// requested width and height.
			SetFrameSize (new CGSize(rect.Width, rect.Height));
		}

		/// <summary>
		/// Fills a green bar from the left, as wide as value divided by maximum. With a width of
		/// 240, a value of 3 and a maximum of 12, the bar is 60 points wide.
		/// </summary>
		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);

			// Draw the progress bar.
			NSColor.Green.DrawSwatchInRect(new CGRect(0, 0, dirtyRect.Width * (nfloat)progressValue / (nfloat)progressMaximum, dirtyRect.Height));  
		}
	}

	/// <summary>
	/// Registered so that the nib can name this controller.
	/// </summary>
	[Register ("FrmVisionUpdaterController")]
	public class FrmVisionUpdaterController : NSWindowController
	{
		#region Constructors

		/// <summary>
		/// Read by the window's AwakeFromNib; true keeps the dialog open with a message even when
		/// nothing is pending.
		/// </summary>
		internal bool bShow;

		// Called when created from unmanaged code
		public FrmVisionUpdaterController (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmVisionUpdaterController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the window from the nib named FrmVisionUpdater.
		/// </summary>
		public FrmVisionUpdaterController () : base ("FrmVisionUpdater")
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		#endregion

		//strongly typed window accessor
		public new FrmVisionUpdater Window {
			// The cast holds only while the nib's window is a FrmVisionUpdater.
			get {
				return (FrmVisionUpdater)base.Window;
			}
		}
	}
}
