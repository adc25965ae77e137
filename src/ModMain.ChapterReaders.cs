using System;
using System.Collections.Generic;
using System.IO;

namespace GalroVex
{
	internal partial class ModMain
	{
		// Element i is GetRepertory(i + 1); chapter 38's document copy is read from its record 0
		// (the placeholder) on. No file gives an empty array.
		internal static void RepReader(int nChCode, ref Rubric[] aRubric)
		{
			string sName = "Data/SYM" + nChCode.ToString("00000");
			int nFirst = 1;
			FileInfo fi = new FileInfo(ModDeclare.sLibPath + sName + ".bnu");
			if (nChCode == 38 && File.Exists(ModDeclare.sDocPath + sName + ".bin"))
			{
				fi = new FileInfo(ModDeclare.sDocPath + sName + ".bin");
				nFirst = 0;
			}
			else if (!fi.Exists)
				fi = new FileInfo(ModDeclare.sLibPath + sName + ".bin");
			int n = fi.Exists ? (int)(fi.Length / (fi.Extension == ".bnu" ? 486 : 286)) : 0;
			aRubric = new Rubric[n];
			for (int i = 0; i < n; i++)
				aRubric[i] = GetRepertory(i + nFirst, nChCode, false);
		}

		// Every record of the SDL file in order (files and layouts as GetRemedies reads them), so a
		// rubric's remedies start at element iNumRem / RemedyFileSize. bUser reads the document
		// copy, which chapter 38 always prefers.
		internal static void RemReader(int nChCode, ref Remedy[] aRemedy, bool bUser)
		{
			string sName = "Data/SDL" + nChCode.ToString("00000");
			string sFile = ModDeclare.sDocPath + sName + ".bin";
			bool bV2 = false;
			if (!((bUser || nChCode == 38) && File.Exists(sFile)))
			{
				string sExt = File.Exists(ModDeclare.sLibPath + sName + ".bnu") ? ".bnu" : ".bin";
				sFile = ModDeclare.sLibPath + sName + sExt;
				bV2 = nChCode == 2600 || File.Exists(ModDeclare.sLibPath + "Data/SDA" + nChCode.ToString("00000") + sExt);
			}
			aRemedy = new Remedy[0];
			ModDeclare.RemedyFileSize = 8;
			ModDeclare.bVersion2 = false;
			if (!File.Exists(sFile))
				return;
			using (BinaryReader br = new BinaryReader(new FileStream(sFile, FileMode.Open, FileAccess.Read)))
			{
				long nLen = br.BaseStream.Length;
				if (bV2)
					bV2 = nLen >= 8 && br.ReadInt32() == -1 && br.ReadInt32() == 2;
				int nSize = bV2 || nChCode == 2600 ? 20 : 8;
				aRemedy = new Remedy[nLen / nSize];
				for (int i = 0; i < aRemedy.Length; i++)
				{
					br.BaseStream.Position = (long)i * nSize;
					int nCode = br.ReadInt32();
					if (nCode < 10000 && nCode > -1)
						nCode += 10000;
					if (bV2)
						aRemedy[i] = new Remedy(nCode, -1, br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32());
					else
						aRemedy[i] = new Remedy(nCode, br.ReadInt32());
				}
				ModDeclare.RemedyFileSize = nSize;
				ModDeclare.bVersion2 = bV2;
			}
		}

		// The .nma file is text, one chapter title per line; line n is piece n of the book text
		// (split on <END>). Blank lines add no chapter. The third argument is false at every caller.
		internal static void ReadChapters(string sFile, BookChap bcBook, bool bUnused)
		{
			if (!File.Exists(sFile))
				return;
			string[] asLine = File.ReadAllLines(sFile);
			for (int i = 0; i < asLine.Length; i++)
			{
				if (asLine[i].Trim().Length == 0)
					continue;
				bcBook.Chapters.Add(new BookChap(asLine[i].Trim(), i, bcBook.Name, bcBook)
				{
					MD = new MMData(bcBook.MD.BookCode, i, bcBook.MD.SBook, bcBook.MD.BSDO, bcBook.MD.MMFP, "", 0)
				});
			}
		}

		// Data/XRF{book:00000}.bin: one reference per record of five Int32 in XRefData order:
		// target chapter code and 0-based rubric index, reference number, the source rubric's
		// lOrdRef % 100000000, and the source's count of references.
		internal static void LoadXRef(int nBook, ref List<ModDeclare.XRefData> lXRef)
		{
			lXRef = new List<ModDeclare.XRefData>();
			string sFile = ModDeclare.sLibPath + "Data/XRF" + nBook.ToString("00000") + ".bin";
			if (!File.Exists(sFile))
				return;
			using (BinaryReader br = new BinaryReader(new FileStream(sFile, FileMode.Open, FileAccess.Read)))
			{
				while (br.BaseStream.Position + 20 <= br.BaseStream.Length)
				{
					lXRef.Add(new ModDeclare.XRefData { nChapter = br.ReadInt32(), nSymRef = br.ReadInt32(), nRefNo = br.ReadInt32(), nRecNo = br.ReadInt32(), nEntries = br.ReadInt32() });
				}
			}
		}

		// Fills aXRefPtr with the reference numbers of rubric lOrdRef (at most nEntries when above 0).
		internal static int GetXRef(long lOrdRef, int nEntries, ref List<ModDeclare.XRefData> lRubXRef)
		{
			List<ModDeclare.XRefData> lBook = null;
			LoadXRef((int)(lOrdRef / 100000000L), ref lBook);
			ModDeclare.aXRefPtr.Clear();
			foreach (ModDeclare.XRefData x in lBook)
			{
				if (x.nRecNo == lOrdRef % 100000000L && (nEntries <= 0 || ModDeclare.aXRefPtr.Count < nEntries))
					ModDeclare.aXRefPtr.Add(x.nRefNo);
			}
			return ModDeclare.aXRefPtr.Count;
		}

		// A rubric's sNode levels join the last node of each list when the names match, else add
		// one. nStart/sDisplay: the node's own rubric (else the first under it, and the level
		// name); nCount: rubrics at and under the node.
		internal static void LoadHierarchicdata(Rubric[] aRub)
		{
			ModDeclare.aHD = new List<HierData>();
			HashSet<HierData> hsOwn = new HashSet<HierData>();
			for (int i = 0; aRub != null && i < aRub.Length; i++)
			{
				if (aRub[i] == null || aRub[i].sNode == null)
					continue;
				int nDepth = 0;
				while (nDepth < 5 && nDepth < aRub[i].sNode.Length && !string.IsNullOrEmpty(aRub[i].sNode[nDepth]))
					nDepth++;
				List<HierData> l = ModDeclare.aHD;
				for (int n = 0; n < nDepth; n++)
				{
					string s = aRub[i].sNode[n];
					HierData h = l.Count > 0 && string.Compare(l[l.Count - 1].sNode1, s, true) == 0 ? l[l.Count - 1] : null;
					if (h == null)
					{
						h = new HierData { sNode1 = s, sDisplay = s, nStart = i };
						l.Add(h);
					}
					if (n == nDepth - 1 && hsOwn.Add(h))
					{
						h.nStart = i;
						h.sDisplay = aRub[i].sRubric;
					}
					h.nCount++;
					l = h.aSubNode;
				}
			}
		}
	}
}
