using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	internal partial class ModMain
	{
		// True when no rubric of the list has r's lOrdRef and lOrdRefAdd.
		internal static bool NewRubric(Rubric r, Rubric[] aList)
		{
			return aList == null || !Array.Exists(aList, x => x != null && x.lOrdRef == r.lOrdRef && x.lOrdRefAdd == r.lOrdRefAdd);
		}

		// Registers clipboard index (0-9) in cClipform, using c when it has none yet, and shows it.
		internal static void ActivateClipboard(int index, ref FrmClipController c)
		{
			if (index < 0 || index > 9)
				return;
			if (ModDeclare.cClipform.ContainsKey(index))
				c = ModDeclare.cClipform[index];
			else
				ModDeclare.cClipform.Add(index, c ??= new FrmClipController(index));
			if (!string.IsNullOrEmpty(ModDeclare.gaCBSet[index].Username))
				c.Window.Title = ModDeclare.gaCBSet[index].Username;
			c.ShowWindow(ModDeclare.mainWindowController.Window);
		}

		// Rebuilds the list of rubrics that are on some clipboard (the ticks) from the clipboards.
		internal static void CheckTickedRubrics()
		{
			ModDeclare.anRubrictoClip.Clear();
			foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
				foreach (CBRubric r in kv.Value.aRubric ?? new CBRubric[0])
					if (r != null && !ModMain2.RubricOnClipboard(r))
						ModDeclare.anRubrictoClip.Add(new CBNums(r));
		}

		// Multiplies the grades 1-4 in rems by 4 / their highest (rounded), so the top grade becomes 4;
		// other grades stay. The program gives no rule for the scale: 4 is an assumption. Changed
		// entries are replaced by new Remedy objects in the list; false when nothing changed.
		internal static bool RepEqualisation(CBRubric r, ref List<Remedy> rems)
		{
			int top = 0;
			foreach (Remedy m in rems)
				if (GetGradeValue(m.ICodeRem) <= 4)
					top = Math.Max(top, GetGradeValue(m.ICodeRem));
			if (top == 0 || top == 4)
				return false;
			for (int i = 0; i < rems.Count; i++)
			{
				Remedy m = rems[i];
				int g = GetGradeValue(m.ICodeRem);
				if (g >= 1 && g <= 4)
					rems[i] = new Remedy(m.ICodeRem % 10000 + (int)Math.Round(g * 4.0 / top) * 10000, m.ICodeSrc, m.IAuNum, m.IAuCt, m.ILibNum, m.ILibCt);
			}
			return true;
		}

		// The "on a clipboard" tick, about 10 points square, from (x, y) up.
		internal static void Drawtick(NSColor c, int x, int y)
		{
			c.SetStroke();
			NSBezierPath p = new NSBezierPath() { LineWidth = 2 };
			p.MoveTo(new CGPoint(x, y + 5));
			p.LineTo(new CGPoint(x + 3, y + 2));
			p.LineTo(new CGPoint(x + 9, y + 10));
			p.Stroke();
		}

		// Reads a case file as MainWindow.SaveCase writes it; an unreadable file leaves the open case.
		internal static void LoadFile(string sFile)
		{
			Dictionary<int, FrmClipController> clips = new Dictionary<int, FrmClipController>();
			List<CBRubric> comb = new List<CBRubric>();
			try
			{
				using (BinaryReader rd = new BinaryReader(new FileStream(sFile, FileMode.Open, FileAccess.Read), ModDeclare.fEnc))
				{
					if (rd.ReadString() != "Draleza v4.2")
						throw new InvalidDataException();
					int[] idx = new int[rd.ReadInt32()];
					for (int i = 0; i < idx.Length; i++)
						idx[i] = rd.ReadInt32();
					foreach (int n in idx)
					{
						FrmClipController c = new FrmClipController(n);
						int ub = rd.ReadInt32();
						c.aRubric = ub == -2 ? null : new CBRubric[ub + 1];
						for (int j = 0; j <= ub; j++)
							c.aRubric[j] = ReadCBRubric(rd);
						clips.Add(n, c);
					}
					for (int i = rd.ReadInt32(); i > 0; i--)
						comb.Add(ReadCBRubric(rd));
				}
			}
			catch (Exception ex)
			{
				ShowMessage(ModLocal.GetLocalString("Unable to load file:") + " " + sFile + Environment.NewLine + ex.Message);
				return;
			}
			foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
				kv.Value.Close();
			ModDeclare.cClipform.Clear();
			foreach (KeyValuePair<int, FrmClipController> kv in clips)
				ModDeclare.cClipform.Add(kv.Key, kv.Value);
			ModDeclare.aCombinedSymp = comb;
			CheckTickedRubrics();
			// A case restored from the autosave file is unsaved work.
			ModDeclare.bChangedClipboards = Path.GetExtension(sFile).ToLower() == ".tmp";
		}

		static CBRubric ReadCBRubric(BinaryReader rd)
		{
			CBRubric r = new CBRubric();
			r.lOrdRef = rd.ReadInt64();
			r.sRubric = rd.ReadString();
			r.iBkPt = rd.ReadInt32();
			r.iBkSrc = rd.ReadInt32();
			r.lRemAdd = rd.ReadInt32();
			r.iNumRem = rd.ReadInt32();
			r.lCrossRef = rd.ReadInt32();
			for (int k = 0; k <= 10; k++)
				r.lthemes[k] = rd.ReadInt32();
			r.lAudRef = rd.ReadInt32();
			r.lBmpRef = rd.ReadInt32();
			r.lVidRef = rd.ReadInt32();
			r.isrch = rd.ReadInt32();
			r.bHighlight = rd.ReadBoolean();
			r.combine = rd.ReadString();
			for (int k = 0; k <= 4; k++)
				r.lPosn[k] = rd.ReadInt32();
			r.Counter = rd.ReadInt32();
			r.Book = rd.ReadString();
			r.Chapter = rd.ReadString();
			r.Weight = rd.ReadInt32();
			r.Elim = rd.ReadBoolean();
			r.Caus = rd.ReadBoolean();
			r.RuleOut = rd.ReadBoolean();
			r.Y = rd.ReadSingle();
			for (int i = rd.ReadInt32(); i > 0; i--)
			{
				int auCt = rd.ReadInt32(), auNum = rd.ReadInt32(), codeRem = rd.ReadInt32(), codeSrc = rd.ReadInt32(), libCt = rd.ReadInt32(), libNum = rd.ReadInt32();
				r.oRem.Add(new Remedy(codeRem, codeSrc, auNum, auCt, libNum, libCt));
			}
			return r;
		}

		// The save panel; the chosen path with the extension, or "" when cancelled.
		internal static string SaveFile(string sExt, string sTitle, string sName, string sDir)
		{
			NSSavePanel dlg = new NSSavePanel() { Title = sTitle, NameFieldStringValue = sName, AllowedFileTypes = new string[] { sExt } };
			if (Directory.Exists(sDir))
				dlg.DirectoryUrl = new NSUrl(sDir, true);
			if (dlg.RunModal() != (int)NSModalResponse.OK)
				return "";
			string s = dlg.Url.Path;
			return Path.GetExtension(s).Length == 0 ? s + "." + sExt : s;
		}

		// After a case is opened or saved: the next save starts in its folder, and the clipboard
		// windows and the main window show the case.
		internal static void UpdateCaseFile()
		{
			string sDir = Path.GetDirectoryName(ModDeclare.SaveFileName ?? "");
			if (!string.IsNullOrEmpty(sDir))
				ModDeclare.SaveDir = sDir + Path.DirectorySeparatorChar;
			foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
			{
				frmClip w = kv.Value.Window;
				if (!string.IsNullOrEmpty(ModDeclare.gaCBSet[kv.Key].Username))
					w.Title = ModDeclare.gaCBSet[kv.Key].Username;
				w.sl1.MinValue = -Math.Max((kv.Value.aRubric ?? new CBRubric[0]).GetUpperBound(0), 0);
				w.cbdv.SetNeedsDisplayInRect(w.cbdv.Frame);
				w.cv.SetNeedsDisplayInRect(w.cv.Frame);
			}
			MainWindow mw = ModDeclare.mainWindowController.Window;
			mw.cv.SetNeedsDisplayInRect(mw.cv.Frame);
			mw.rdv.SetNeedsDisplayInRect(mw.rdv.Frame);
			mw.rhv.SetNeedsDisplayInRect(mw.rhv.Frame);
		}
	}
}
