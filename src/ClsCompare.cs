/*
 * Comparers for sorting and binary searching the program's lists, each exposing IComparer. Each
 * class's explicit IComparer.Compare hands over to an internal Compare that does the work. Sorters
 * compare two elements of the same type. Finders compare a stored element (x) with a bare key (y),
 * such as a word, book number, code or prefix string, so a search only works on a list already
 * ordered by the same leading fields. Several comparers read ICodeRem: the remainder modulo 10000
 * is the remedy code looked up in ModDeclare.RemedyTable, and the quotient by 10000 is used as a
 * grade.
 */
using System;
using System.Collections;

namespace GalroVex
{
	internal class ClsCompare
	{ 
		// Compare classes for the native binary
		// search capabilities of the array class
		// SLU
		internal class SLUComparer: IComparer
		{
			/// <summary>
			/// The explicit interface member only hands over, so sort and search routines reach the
			/// ordering in the internal Compare below.
			/// </summary>
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// The first nonzero difference wins, checked in this order: word (culture-aware,
			/// ignoring case), book, chapter, section, paragraph, sentence, then word number.
			/// Example: "Heat" against "heat" ties on the word, and then book 2 against book 5
			/// returns -3.
			/// </summary>
			internal int Compare(object x,object y){
				// Custom sorter for SLU
				SearchValue tIndex = (SearchValue)x;
				SearchValue iValue = (SearchValue)y;

				// Check for ISpace
				if(string.Compare(tIndex.SWord, iValue.SWord, System.StringComparison.CurrentCultureIgnoreCase) != 0) {
                    // return the comparison for the string
                    return string.Compare(tIndex.SWord, iValue.SWord, System.StringComparison.CurrentCultureIgnoreCase);
                }
				// Check for book
				if(tIndex.NBook - iValue.NBook != 0) {
					return tIndex.NBook - iValue.NBook;
				}
				// Check for chapter
				if(tIndex.NChapter - iValue.NChapter != 0) {
					return tIndex.NChapter - iValue.NChapter;
				}
				// Check for section
				if(tIndex.NSection - iValue.NSection != 0) {
					return tIndex.NSection - iValue.NSection;
				}
				// Check for Paragraph
				if(tIndex.NPara - iValue.NPara != 0) {
					return tIndex.NPara - iValue.NPara;
				}
				// Check for Sentence
				if(tIndex.NSentence  - iValue.NSentence != 0) {
					return tIndex.NSentence - iValue.NSentence;
				}
				// On to the Word
				return tIndex.NWord.CompareTo(iValue.NWord);

			}
		}
		// SLU Book Sorter //
		internal class SLUBkSorter: IComparer{
			
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Uses the same positional order as SLUComparer but ignores the word text, so entries
			/// sort by location alone.
			/// </summary>
			internal int Compare(object x,object y){
				SearchValue tIndex = (SearchValue)x;
				SearchValue iValue = (SearchValue)y;

				// Check for book
				if(tIndex.NBook - iValue.NBook != 0) {
					return tIndex.NBook - iValue.NBook;
				}
				// Check for chapter
				if(tIndex.NChapter - iValue.NChapter != 0) {
					return tIndex.NChapter - iValue.NChapter;
				}
				// Check for section
				if(tIndex.NSection - iValue.NSection != 0) {
					return tIndex.NSection - iValue.NSection;
				}
				// Check for Paragraph
				if(tIndex.NPara - iValue.NPara != 0) {
					return tIndex.NPara - iValue.NPara;
				}
				// Check for Sentence
				if(tIndex.NSentence - iValue.NSentence != 0) {
					return tIndex.NSentence - iValue.NSentence;
				}
				// On to the Word
				return tIndex.NWord.CompareTo(iValue.NWord);
									
			}
		}

		// SLU
		internal class SLUWFinder: IComparer
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// The key is any object turned into a string, and only the word is compared. Equal
			/// words at different locations all match, so BinarySearch may land on any one of them,
			/// and the list must be ordered by word first, as SLUComparer does.
			/// </summary>
			internal int Compare(object x,object y){
				// Custom sorter for SLU
				SearchValue tIndex = (SearchValue)x;
				String iValue = y.ToString();
				

				// Check for ISpace
				if(string.Compare(tIndex.SWord, iValue, System.StringComparison.CurrentCultureIgnoreCase) != 0) {
					return string.Compare(tIndex.SWord, iValue, System.StringComparison.CurrentCultureIgnoreCase);
				}
				// Reached only when the words compare equal.
				return 0;

			}
		}
	
		//SLU Book Finder
		internal class SLUBkFinder: IComparer
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// The key is converted to int, and the result is the element's book minus the key:
			/// book 3 against key 7 gives -4. The list must be ordered by book first, as
			/// SLUBkSorter does.
			/// </summary>
			internal int Compare(object x,object y){
				SearchValue tIndex = (SearchValue)x;
				int iValue = System.Convert.ToInt32(y);
				

				// Check for book
				return tIndex.NBook - iValue;
			}
		}

		// SLU
		internal class SLURepFinder: IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				return Compare(x, y);
			}
			/// <summary>
			/// Gives the same positional ordering as SLUBkSorter, without the word text.
			/// </summary>
			internal int Compare(object x,object y)
			{
				// Custom sorter for SLU
				SearchValue tIndex = (SearchValue)x;
				SearchValue iValue = (SearchValue)y;

				// Check for book
				if(tIndex.NBook - iValue.NBook != 0) {
					return tIndex.NBook - iValue.NBook;
				}
				// Check for chapter
				if(tIndex.NChapter - iValue.NChapter != 0) {
					return tIndex.NChapter - iValue.NChapter;
				}
				// Check for section
				if(tIndex.NSection - iValue.NSection != 0) {
					return tIndex.NSection - iValue.NSection;
				}
				// Check for Paragraph
				if(tIndex.NPara - iValue.NPara != 0) {
					return tIndex.NPara - iValue.NPara;
				}
				// Check for Sentence
				if(tIndex.NSentence - iValue.NSentence != 0) {
					return tIndex.NSentence - iValue.NSentence;
				}
				// On to the Word
				return tIndex.NWord.CompareTo(iValue.NWord);

			}
		}
                
       
        
		// Catalog Search
		internal class AthIndexFinder: IComparer
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Both sides are turned into strings and lowercased before a case-insensitive compare,
			/// so the whole string must match. StrSrchComparer, by contrast, matches a prefix.
			/// </summary>
			internal int Compare(object x, object y)
			{
				// Custom sorter for Catalog Search
				string tIndex = Convert.ToString(x);
				String nCAP = y.ToString();
                
				return String.Compare(tIndex.ToLower(), nCAP.ToLower(), System.StringComparison.CurrentCultureIgnoreCase);

			}
		}

		// Catalog Index Search
		internal class MMIndexFinder: IComparer
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Uses the same whole-string, case-insensitive logic as AthIndexFinder.
			/// </summary>
			internal int Compare(object x, object y)
			{
				// Custom sorter for Materia Medica
				string tIndex = Convert.ToString(x);
				String nCAP = y.ToString();

				return String.Compare(tIndex.ToLower(), nCAP.ToLower(), System.StringComparison.CurrentCultureIgnoreCase);

			}
		}

        // Rubric Comparers - for the overloaded binary search
        internal class SymptomOrdRefComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            /// <summary>
            /// x must be a Rubric, and the key is converted to Int64 and compared with lOrdRef. The
            /// Rubric list must be ordered by lOrdRef for a search to work.
            /// </summary>
            internal int Compare(object x, object y)
            {
                long a = ((Rubric)x).lOrdRef;
                long b = Convert.ToInt64(y);
                return a.CompareTo(b);
            }
        }

        internal class SymptomComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            /// <summary>
            /// Rubric text longer than the key is cut to the key's length, so "headache" against
            /// key "head" becomes "head" against "head" and gives 0. Shorter rubric text is
            /// compared whole, so "hea" against "head" is negative. The compare is ordinal after
            /// lowercasing.
            /// </summary>
            internal int Compare(object x, object y)
            {
                // we want to be a prefix match so should only check to what 
                // the prefix matches
                string a = ((Rubric)x).sRubric.ToLower();
                string b = Convert.ToString(y).ToLower();

                if (a.Length > b.Length)
                {
                    a = a.Substring(0, b.Length);
                }
                return String.Compare(a, b, System.StringComparison.Ordinal);
            }
        }

        internal class SymptomNodeComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            /// <summary>
            /// The key is split on '|' into levels, and only as many levels as both sides have are
            /// compared (d is the smaller upper bound). Each level is matched as a prefix. Example:
            /// node {"Head","Pain","Morning"} against "head|pa" compares two levels, cuts "Pain" to
            /// "Pa", and returns 0.
            /// </summary>
            internal int Compare(object x, object y)
            {
                // we want to be a prefix match so should only check to what 
                // the prefix matches
                string[] a = (string[])((Rubric)x).sNode.Clone();
                string[] b = Convert.ToString(y).Split(("|").ToCharArray());
                int i = 0;
                int d = 0;

                d = a.GetUpperBound(0);
                if (d > b.GetUpperBound(0))
                {
                    d = b.GetUpperBound(0);
                }

                for (i = 0; i <= d; i++)
                {
                    if (a[i].Length > b[i].Length)
                    {
                        // This shortens the text in a copy of the rubric's sNode array,
                        // so the stored node names stay whole after the compare.
                        a[i] = a[i].Substring(0, b[i].Length);
                    }
                    // Equality is tested culture-aware and ignoring case, but the order returned
                    // comes from an ordinal compare of the lowercased texts.
                    if (String.Compare(a[i].ToLower(), b[i].ToLower(), System.StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        return String.CompareOrdinal(a[i].ToLower(), b[i].ToLower());
                    }
                }
                return 0;
            }
        }


		// Radical Algorithm Search
		internal class DrugFinder: IComparer 
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Only the remedy part of the element is compared with the key: ICodeRem 30125 gives
			/// 125, and key 125 then returns 0.
			/// </summary>
			internal int Compare(object x,object y){
				int tIndex = (((Remedy)x).ICodeRem) % 10000;
				int iValue = Convert.ToInt32(y);
				return tIndex - iValue;

			}
		}

		// Remedy code sorter
		internal class DrugSorter: IComparer 
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Compares the full ICodeRem, including the part above 10000.
			/// </summary>
			internal int Compare(object x,object y){
				int tIndex = ((Remedy)x).ICodeRem;
				int iValue = ((Remedy)y).ICodeRem;
				return tIndex - iValue;

			}
		}
		// Catalog Selection
		internal class StrSrchComparer: IComparer
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Works like SymptomComparer: element text longer than the key is cut to the key's
			/// length. Here the compare is culture-aware and ignores case.
			/// </summary>
			internal int Compare(object x, object y)
			{
                string tIndex = x.ToString();
                string nCAP = y.ToString();
                if (tIndex.Length > nCAP.Length)
                {
                    tIndex = tIndex.Substring(0, nCAP.Length);
                }
				return String.Compare(tIndex.ToLower(), nCAP.ToLower(), System.StringComparison.CurrentCultureIgnoreCase);
			}
		}
        // Abbreviation
        internal class AbbSorter: IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            internal int Compare(object x, object y)
            {
                // Hyphens become spaces, so "a-b" and "a b" compare equal.
                String tIndex = ((RemData)x).Abbrev.Replace("-", " ");
                String iValue = ((RemData)y).Abbrev.Replace("-", " ");
                return String.Compare(tIndex, iValue, System.StringComparison.CurrentCultureIgnoreCase);
            }
        }
		// Remedy List Remedy Code sort
		internal class RLSorter: IComparer 
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// Sorts ascending by ID, which is the order RLFinder searches, and RemedyComparerAlpha
			/// and RemedyComparerGrade, rely on.
			/// </summary>
			internal int Compare(object x,object y){
				int tIndex = ((ModDeclare.RemedyList)x).ID;
				int iValue = ((ModDeclare.RemedyList)y).ID;
				return tIndex.CompareTo(iValue);

			}
		}

        // Remedy List Alpha sort 
        internal class RLSorterAlpha : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            /// <summary>
            /// Sorts by sRem ignoring case, the order RLFinderAlpha and RLFinderAlphaNoCase search.
            /// </summary>
            internal int Compare(object x, object y)
            {
                String tIndex = ((ModDeclare.RemedyList)x).sRem;
                String iValue = ((ModDeclare.RemedyList)y).sRem;
                return String.Compare(tIndex, iValue, System.StringComparison.CurrentCultureIgnoreCase);
            }
        }
        
		// Remedy List Remedy Code Find
		internal class RLFinder: IComparer 
		{
			int IComparer.Compare(object x, object y){
				// y is cast with (int), so the key must be a boxed int; a long or string key
				// throws InvalidCastException.
				return Compare((ModDeclare.RemedyList)x, (int)y);
			}
			internal int Compare(ModDeclare.RemedyList x,int y){
				int tIndex = x.ID;
				int iValue = y;
				return tIndex.CompareTo(iValue);

			}
		}
		// Remedy List Alpha Find
		internal class RLFinderAlpha: IComparer 
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			/// <summary>
			/// The key goes through ToString, so any object can be passed.
			/// </summary>
			internal int Compare(object x, object y){
				String tIndex = ((ModDeclare.RemedyList)x).sRem;
				String iValue = y.ToString();
				return String.Compare(tIndex, iValue, System.StringComparison.CurrentCultureIgnoreCase);

			}
		}
		internal class RLFinderAlphaNoCase: IComparer 
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			internal int Compare(object x, object y){
				String tIndex = ((ModDeclare.RemedyList)x).sRem;
				// The key is cast to string, so a key of another type throws InvalidCastException.
				// The comparison ignores case, just as RLFinderAlpha does.
				String iValue = (string)y;
				return String.Compare(tIndex, iValue, System.StringComparison.CurrentCultureIgnoreCase);

			}
		}
		// Remedy Alpha Sorter
		internal class RemedyComparerAlpha: IComparer {
			int IComparer.Compare(object x, object y) {
				return Compare((Remedy)x,(Remedy)y);
			}
			/// <summary>
			/// Each name is found by binary searching ModDeclare.RemedyTable for ICodeRem % 10000,
			/// which needs the table sorted by ID (RLSorter). A code with no entry gets an empty
			/// name, which sorts before any nonempty name.
			/// </summary>
			internal int Compare(Remedy x,Remedy y) {
				RLFinder oRLFind = new RLFinder();
				int tIndex = ModDeclare.RemedyTable.BinarySearch((x.ICodeRem % 10000), oRLFind);
				String tNAME = null, iNAME = null;

				if(tIndex > -1) {
					tNAME = ((ModDeclare.RemedyList)ModDeclare.RemedyTable[tIndex]).sRem;
				} else {
					tNAME = "";
				}

				// When y's code is found, the search runs again to fetch the entry.
				if(ModDeclare.RemedyTable.BinarySearch((y.ICodeRem % 10000), oRLFind) > -1) {
					 iNAME = ((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch((y.ICodeRem % 10000), oRLFind)]).sRem;
				} else {
					iNAME = "";
				}
				return String.Compare(tNAME, iNAME, System.StringComparison.CurrentCultureIgnoreCase);
			}
		}

		// Remedy Grade Sorter
		internal class RemedyComparerGrade: IComparer {
			int IComparer.Compare(object x, object y) {
				return Compare(x, y);
			}
			/// <summary>
			/// The grade is ICodeRem / 10000, and the negation puts higher grades first. Example:
			/// 30125 against 10200 gives grades 3 and 1, so the result is -1 and x comes first.
			/// Equal grades fall back to name order, with empty names for codes missing from
			/// RemedyTable, as in RemedyComparerAlpha.
			/// </summary>
			internal int Compare(object x,object y) {
				RLFinder oRLFind = new RLFinder();
				int tIndex = ((Remedy)x).ICodeRem / 10000;
				int iValue = ((Remedy)y).ICodeRem / 10000;
				try{
					if (tIndex == iValue) {
						if (ModDeclare.RemedyTable.BinarySearch((((Remedy)x).ICodeRem % 10000), oRLFind) > -1) {
							if (ModDeclare.RemedyTable.BinarySearch((((Remedy)y).ICodeRem % 10000), oRLFind) > -1) {
								return string.Compare(((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch((((Remedy)x).ICodeRem % 10000), oRLFind)]).sRem, ((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch((((Remedy)y).ICodeRem % 10000), oRLFind)]).sRem, System.StringComparison.CurrentCultureIgnoreCase);
							} else {
                                return string.Compare(((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch((((Remedy)x).ICodeRem % 10000), oRLFind)]).sRem, "", System.StringComparison.CurrentCultureIgnoreCase);
							}
						} else {
							if (ModDeclare.RemedyTable.BinarySearch((((Remedy)y).ICodeRem % 10000), oRLFind) > -1) {
                                return string.Compare("", ((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch((((Remedy)y).ICodeRem % 10000), oRLFind)]).sRem, System.StringComparison.CurrentCultureIgnoreCase);
							} else {
								return 0;
							}
						}
					} else {
						return -1 * tIndex.CompareTo(iValue);
					}
				}catch{
					return 0;
				}
			}
        }
        //Letter Sorter
        internal class LetterSort : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            internal int Compare(object x, object y)
            {
                // Each side is turned into a string and compared culture-aware, ignoring case.
                String iValue = x.ToString();
                String tIndex = y.ToString();
                return (string.Compare(iValue, tIndex, System.StringComparison.CurrentCultureIgnoreCase));
            }
        }
        // Remedy Notes Sorter
        internal class NRDSort : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            internal int Compare(object x, object y)
            {
                // Sorts by sTextDe ignoring case.
                String iValue = ((ModDeclare.NewRepData)x).sTextDe;
                String tIndex = ((ModDeclare.NewRepData)y).sTextDe;
                return (string.Compare(iValue, tIndex, System.StringComparison.CurrentCultureIgnoreCase));

            }
        }
        //Remedy NOTES Finder
        internal class NRDFind: IComparer
		{
			int IComparer.Compare(object x, object y){
				return Compare(x, y);
			}
			internal int Compare(object x, object y)
			{
				// Semicolons in the stored text become commas before comparing; the key is left as
				// given.
				string tIndex = ((ModDeclare.NewRepData)x).sTextDe.Replace(";", ",");
				string nCAP = y.ToString();
				return string.Compare(tIndex, nCAP, System.StringComparison.CurrentCultureIgnoreCase);
			}
		}
        internal class RepNotesSort : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            internal int Compare(object x, object y)
            {
                // Sorts ascending by nRubNumber, the order RepNotesFind searches.
                Int64 iValue = ((ModDeclare.RepNotes)x).nRubNumber;
                Int64 tIndex = ((ModDeclare.RepNotes)y).nRubNumber;
                return (iValue.CompareTo(tIndex));

            }
        }
        //Rep NOTES Finder
        internal class RepNotesFind : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                return Compare(x, y);
            }
            internal int Compare(object x, object y)
            {
                Int64 tIndex = ((ModDeclare.RepNotes)x).nRubNumber;
                // The key is converted to Int64 and compared with nRubNumber.
                Int64 nRub = Convert.ToInt64(y);
                return tIndex.CompareTo(nRub);
            }
        }
    }
}
