/*
 * Writes one chapter's rubrics and remedies as flat binary files under sDocPath/Data. Each array
 * entry becomes one fixed-size record, in array order, and any earlier file for the same chapter
 * is replaced.
 */
using System;
using System.IO;

namespace GalroVex
{
	internal partial class ModMain
	{
		// Writes chapter 38 to Data/SYM{ch}.bin in 286-byte records as GetRepertory reads them.
		internal static void Write38Data(int nChCode, Rubric[] aRubric)
		{
			Directory.CreateDirectory(ModDeclare.sDocPath + "Data");
			using (BinaryWriter bw = new BinaryWriter(new FileStream(ModDeclare.sDocPath + "Data/SYM" + nChCode.ToString("00000") + ".bin", FileMode.Create)))
			{
				for (int i = 0; i < aRubric.Length; i++)
				{
					// A null entry still takes a record, written from a default Rubric, so record
					// i always stays at index i.
					Rubric r = aRubric[i] ?? new Rubric();
					string s = r.sRubric ?? "";
					byte[] b = ModDeclare.fEncA.GetBytes(s);
					// Characters come off the end until the encoded text fits the 200-byte field;
					// each pass re-encodes, since the limit is counted in bytes, not characters.
					while (b.Length > 200)
					{
						s = s.Substring(0, s.Length - 1);
						b = ModDeclare.fEncA.GetBytes(s);
					}
					// Code = chapter × 1,000,000 + index: chapter 3805 with record 12 gives
					// 3805000012.
					bw.Write((uint)(nChCode * 1000000L + i));
					// BinaryReader.ReadString's length prefix for 200 bytes, then the NUL-padded text.
					bw.Write(new byte[] { 0xC8, 0x01 });
					bw.Write(b);
					bw.Write(new byte[200 - b.Length]);
					foreach (int n in new int[] { r.iBkPt, r.iBkSrc, r.lRemAdd, r.iNumRem, r.lCrossRef })
						bw.Write(n);
					for (int t = 0; t <= 10; t++)
						bw.Write(r.lthemes != null && t < r.lthemes.Length ? r.lthemes[t] : 0);
					foreach (int n in new int[] { r.lAudRef, r.lBmpRef, r.lVidRef, r.isrch })
						bw.Write(n);
				}
			}
		}

		// Writes chapter 38's remedies to Data/SDL{ch}.bin as 8-byte records (code, source).
		internal static void Write38Rem(int nChCode, Remedy[] aRemedy)
		{
			Directory.CreateDirectory(ModDeclare.sDocPath + "Data");
			using (BinaryWriter bw = new BinaryWriter(new FileStream(ModDeclare.sDocPath + "Data/SDL" + nChCode.ToString("00000") + ".bin", FileMode.Create)))
			{
				foreach (Remedy rx in aRemedy)
				{
					// A null remedy still takes its 8 bytes, written as -1, -1.
					bw.Write(rx == null ? -1 : rx.ICodeRem);
					bw.Write(rx == null ? -1 : rx.ICodeSrc);
				}
			}
		}
	}
}
