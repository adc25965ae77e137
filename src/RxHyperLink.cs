/*
 * Holds a rectangle R with an index, sLongName, sCommonName, nCodeNo, nClassType and sAbb. All are
 * set together by the internal constructor and exposed through get/set properties. Only R is
 * public; the other properties are internal to the assembly.
 */
using CoreGraphics;

namespace GalroVex
{
    public class RxHyperLink
    {

        private CGRect _r;
        private int _nIndex;
        private string _sLongName;
        private string _sCommonName;
        private int _nCodeNo;
        private string _sAbb;
        private int _nClassType;


        public CGRect R
        {
            get { return _r; }
            set { _r = value; }
        }
        internal int nIndex
        {
            get { return _nIndex; }
            set { _nIndex = value; }
        }
        internal string sLongName
        {
            get { return _sLongName; }
            set { _sLongName = value; }
        }
        internal string sCommonName
        {
            get { return _sCommonName; }
            set { _sCommonName = value; }
        }
        internal int nCodeNo
        {
            get { return _nCodeNo; }
            set { _nCodeNo = value; }
        }

        internal int nClassType
        {
            get { return _nClassType; }
            set { _nClassType = value; }
        }
        internal string sAbb
        {
            get { return _sAbb; }
            set { _sAbb = value; }
        }

        /// <summary>
        /// The parameter order differs from the field order: nClassType comes before sAbb, which is
        /// last, so positional calls must follow this signature rather than the field list.
        /// </summary>
        internal RxHyperLink(CGRect rct, int nIndex, string sLongName, string sCommonName, int nCodeNo, int nClassType, string sAbb)
        {
            _r = rct;
            _nIndex = nIndex;
            _sAbb = sAbb;
            _sLongName = sLongName;
            _sCommonName = sCommonName;
            _nCodeNo = nCodeNo;
            _nClassType = nClassType;
        }
    }
}
