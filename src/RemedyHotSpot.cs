/*
 * Holds a rectangle R together with a Remedy, an int nCtr and a long lOrdref. All four are set by
 * the internal constructor and can be read or replaced through matching properties; only R is
 * public.
 */
using CoreGraphics;

namespace GalroVex
{
    public class RemedyHotSpot
    {

        private CGRect _r;
        private Remedy _rRem;
        private int _nCtr;
        private long _lOrdRef;

        public CGRect R
        {
            get { return _r; }
            set { _r = value; }
        }
        internal Remedy rRem
        {
            get { return _rRem; }
            set { _rRem = value; }
        }
        internal int nCtr
        {
            get { return _nCtr; }
            set { _nCtr = value; }
        }

        internal long lOrdref
        {
            get { return _lOrdRef; }
            set { _lOrdRef = value; }
        }

        /// <summary>
        /// The lOR argument fills lOrdref.
        /// </summary>
        internal RemedyHotSpot(CGRect rct, Remedy rRem, int nCtr, long lOR)
        {
            _r = rct;
            _rRem = rRem;
            _nCtr = nCtr;
            _lOrdRef = lOR;
        }
    }
}
