/*
 * Holds one position in a text as nested ordinals (book, chapter, section, paragraph, sentence,
 * word), together with a word string and an optional addition flag and number. Three constructors
 * fill different amounts of the position, and any field not passed keeps its default of zero,
 * false or null. The one-argument CompareTo orders values by book, chapter and section, while the
 * two-argument overload checks word distance inside a single sentence.
 */
using System;

namespace GalroVex
{
	class SearchValue : IComparable<SearchValue>
	{
		private int _book;
		private int _chapter;
		private int _section;
		private int _para;
		private int _sent;
		private int _word;
        private int _addition;
        private bool _add;
        private string _sword;

        #region Accessor methods
        public int NBook
		{
			get { return _book; }
			set { _book = value; }
		}
		public int NChapter
		{
			get { return _chapter; }
			set { _chapter = value; }
		}
		public int NSection
		{
			get { return _section; }
			set { _section = value; }
		}
		public int NPara
		{
			get { return _para; }
			set { _para = value; }
		}
		public int NSentence
		{
			get { return _sent; }
			set { _sent = value; }
		}
		public int NWord
		{
			get { return _word; }
			set { _word = value; }
		}
        public int NAddition
        {
            get { return _addition; }
            set { _addition = value; }
        }
        public bool BAdd
        {
            get { return _add; }
            set { _add = value; }
        }
        public string SWord
        {
            get { return _sword; }
            set { _sword = value; }
        }
		#endregion

		// constructor
        internal SearchValue(int bk, int ch, int ru, string wd)
		{
			_book = bk;
			_chapter = ch;
			_section = ru;
            _sword = wd;
		}

        /// <summary>
        /// Same position as the first constructor, with the addition flag and number also stored.
        /// </summary>
        internal SearchValue(int bk, int ch, int ru, string wd, bool bAdd, int nAddn)
        {
            _book = bk;
            _chapter = ch;
            _section = ru;
            _sword = wd;
            _add = bAdd;
            _addition = nAddn;
        }

        /// <summary>
        /// The only constructor that sets paragraph, sentence and word ordinals.
        /// </summary>
        internal SearchValue(int nbk, int nch, int nsc, int npa, int nsn, int nwd, string wd)
		{
			_book = nbk;
			_chapter = nch;
			_section = nsc;
			_para = npa;
			_sent = nsn;
			_word = nwd;
            _sword = wd;
		}

        /// <summary>
        /// Values in the same book, chapter and section compare as 0 whatever their paragraph, word
        /// or string, so sorting keeps no order within a section.
        /// </summary>
        public int CompareTo(SearchValue other)
        {
            // comparisons are only ever to a given place
            if (NBook == other.NBook) {  //BOOK
                if (NChapter == other.NChapter) {   //CHAPTER
                    return NSection.CompareTo(other.NSection);	// VERSE
                }
                else    // CHAPTER
                    return NChapter.CompareTo(other.NChapter);
            }
            else   // BOOK
                return NBook.CompareTo(other.NBook);
        }

        /// <summary>
        /// Returns 0 when this word sits exactly nDiff words before the other word in the same
        /// sentence, e.g. word 5 against word 7 with nDiff 2 gives 5.CompareTo(5) = 0.
        /// </summary>
        public int CompareTo(SearchValue other, int nDiff)
        {
            // comparisons are only ever to a given place
            // this one includes a difference between the compared values
            if (NBook == other.NBook) {  //BOOK
                if (NChapter == other.NChapter) {   //CHAPTER
                    if (NSection == other.NSection)	// VERSE
                    {
                        if (NPara == other.NPara)	// paragraph
                        {
                            if (NSentence == other.NSentence) //verse addition (sentence)
                                return NWord.CompareTo(other.NWord - nDiff);    // word ordinal
                            else
                                return -4;              //outside the range
                        }
                        else
                            return -4;  //outside the range
                    }
                    else    // VERSE
                        return -4;
                }
                else    // CHAPTER
                    return -4;
            }
            else   // BOOK
                return -4;
        }
	}
}
