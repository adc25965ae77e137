using System;
using System.Collections;
using System.Collections.Generic;

namespace GalroVex
{
	internal static class ModSort
	{
		// Sorts a[n..] by comparer c; empty rubrics (null or no text) move to the end.
		static void SortFrom(Rubric[] a, int n, IComparer c)
		{
			if (a == null || a.Length - n < 2)
			{
				return;
			}
			Array.Sort(a, n, a.Length - n, Comparer<Rubric>.Create((x, y) =>
			{
				bool bx = x == null || string.IsNullOrEmpty(x.sRubric);
				bool by = y == null || string.IsNullOrEmpty(y.sRubric);
				return bx || by ? bx.CompareTo(by) : c.Compare(x, y);
			}));
		}

		// Search hits in repertory order (chapter, then place in the chapter).
		internal static void MoveToEndRub(Rubric[] a, int n)
		{
			SortFrom(a, n, new OrdRefSorter());
		}

		// My Repertory rubrics in alphabetical order; n = 1 leaves the file's placeholder record 0 first.
		internal static void MoveToEndRub2(Rubric[] a, int n)
		{
			SortFrom(a, n, new SymptomSorter());
		}
	}
}
