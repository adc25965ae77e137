using System.Collections;

namespace GalroVex
{
	// Compares two SearchValues on book, chapter, section, paragraph, sentence and word, down to
	// the given depth, so that hits in the same place (e.g. the same paragraph) count as equal.
	internal class SearchValueFinder : IComparer
	{
		readonly int nDepth;

		protected SearchValueFinder(int depth)
		{
			nDepth = depth;
		}

		public int Compare(object x, object y)
		{
			SearchValue a = (SearchValue)x, b = (SearchValue)y;
			int[] an = { a.NBook, a.NChapter, a.NSection, a.NPara, a.NSentence, a.NWord };
			int[] bn = { b.NBook, b.NChapter, b.NSection, b.NPara, b.NSentence, b.NWord };
			for (int i = 0; i < nDepth; i++)
			{
				if (an[i] != bn[i])
				{
					return an[i].CompareTo(bn[i]);
				}
			}
			return 0;
		}
	}

	internal class SearchValueFinderSection : SearchValueFinder
	{
		public SearchValueFinderSection() : base(3) { }
	}

	internal class SearchValueFinderParagraph : SearchValueFinder
	{
		public SearchValueFinderParagraph() : base(4) { }
	}

	internal class SearchValueFinderSentence : SearchValueFinder
	{
		public SearchValueFinderSentence() : base(5) { }
	}

	internal class SearchValueFinderFull : SearchValueFinder
	{
		public SearchValueFinderFull() : base(6) { }
	}
}
