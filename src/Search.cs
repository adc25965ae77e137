/*
 * Defines three plain data holders. MMData carries book and chapter codes, a book name, full text,
 * BSDO, MMFP, an FCVal number and a list of SearchValue hits. RepData carries book and chapter
 * codes with BSDO, and RemData pairs a number with an abbreviation.
 */
namespace GalroVex
{
    internal class MMData
    {
        int _book;
        public int BookCode
        {
            get { return _book; }
            set { _book = value; }
        }
        int _chapter;
        public int NChapter
        {
            get { return _chapter; }
            set { _chapter = value; }
        }
        string _FullText;
        public string SFullText
        {
            get { return _FullText; }
            set { _FullText = value; }
        }
                
        string _sBook;
        public string SBook
		{
			get { return _sBook; }
			set { _sBook = value; }
		}
        int _BSDO;
        public int BSDO
		{
			get { return _BSDO; }
			set { _BSDO = value; }
		}
        string _MMFP;
        public string MMFP
		{
			get { return _MMFP; }
			set { _MMFP = value; }
		}

        int _FCVal;
        public int FCVal
		{
			get { return _FCVal; }
			set { _FCVal = value; }
		}
        System.Collections.Generic.List<SearchValue> _alHits;
        public System.Collections.Generic.List<SearchValue> AlHits
		{
			get { return _alHits; }
			set { _alHits = value; }
		}
        /// <summary>
        /// The arguments go book code, chapter, book name, BSDO, MMFP (a string despite its
        /// prefix), full text, FCVal.
        /// </summary>
        internal MMData(int nbk, int nch, string sBk, int nBSDO, string nMMFP, string sFullText, int FCVal)
        {
            _book = nbk;
            _chapter = nch;
            _sBook = sBk;
            _BSDO = nBSDO;
            _MMFP = nMMFP;
            _FullText = sFullText;
            _FCVal = FCVal;
            // AlHits starts as an empty list, not null, so hits can be added at once; the setter
            // can still replace it or set it to null.
            _alHits = new System.Collections.Generic.List<SearchValue>();
        }
    }
    internal class RepData
    {
        int _book;
        public int Bookcode
        {
            get { return _book; }
            set { _book = value; }
        }
        int _chapter;
        public int ChapterCode
        {
            get { return _chapter; }
            set { _chapter = value; }
        }
        int _BSDO;
        public int BSDO
		{
			get { return _BSDO; }
			set { _BSDO = value; }
		}
        /// <summary>
        /// The arguments go book code, chapter code, BSDO.
        /// </summary>
        internal RepData(int nbk, int nch,int nBSDO)
        {
            _book = nbk;
            _chapter = nch;
            _BSDO = nBSDO;
        }
    }
    internal class RemData
    {
        int _RxNo;
        public int RxNo
        {
            get { return _RxNo; }
            set { _RxNo = value; }
        }
        string _Abbrev;
        public string Abbrev
		{
			get { return _Abbrev; }
			set { _Abbrev = value; }
		}
        /// <summary>
        /// The arguments go number, abbreviation.
        /// </summary>
        internal RemData(int nRx, string sAbbrev)
        {
            _RxNo = nRx;
            _Abbrev = sAbbrev;
        }
    }

}
