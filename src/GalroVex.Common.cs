/*
 * Supplies orderings and small lookup records for remedy lists and book indexes. Each of the five
 * RCRemedy comparers sorts by a numeric key in descending order and breaks ties by remedy name in
 * ascending, culture-aware, case-insensitive order, so any of them can be passed to List.Sort or
 * Array.Sort to change how a remedy list is laid out. RepIndex and RepList pair an index word with
 * an address and an entry count, grouped per book. XRefList records a named screen rectangle that
 * mouse coordinates are tested against.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace GalroVex
{
    // For Clipboards - overrides normal repertory sorts to give Grade sort as well

    internal class RCRemRubricGradeSorter : IComparer<RCRemedy>
    {
        /// <summary>
        /// Sorts by Count descending, then SumGrade descending, then SRem ascending. Comparing y
        /// against x, rather than x against y, is what makes the first two keys descend: with
        /// x.Count 3 and y.Count 5, 5.CompareTo(3) returns 1, so y sorts before x.
        /// </summary>
        public int Compare(RCRemedy x, RCRemedy y)
        {

            int xKey = x.Count;
            int yKey = y.Count;

            if (yKey.CompareTo(xKey) == 0)
            {
                if (y.SumGrade.CompareTo(x.SumGrade)==0)
                {
                    var strName = x.SRem;
                    var strNameToCompare = y.SRem;
                    return string.Compare(strName, strNameToCompare, StringComparison.CurrentCultureIgnoreCase);

                }
                else return y.SumGrade.CompareTo(x.SumGrade);
            }
            else
                return yKey.CompareTo(xKey);
        }
    }

    internal class RCRemAlphaSorter : IComparer<RCRemedy>
    {
        /// <summary>
        /// Sorts by name only, with no numeric key. x and y are compared in their own order, so
        /// names ascend, and names that differ only in case compare equal.
        /// </summary>
        public int Compare(RCRemedy x, RCRemedy y)
        {
            var strName = x.SRem;
            var strNameToCompare = y.SRem;
            return string.Compare(strName, strNameToCompare, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    internal class RCRemRubricAlphaSorter : IComparer<RCRemedy>
    {
        /// <summary>
        /// Sorts by Count descending, then by name ascending, without the grade step that
        /// RCRemRubricGradeSorter places between the two.
        /// </summary>
        public int Compare(RCRemedy x, RCRemedy y)
        {
            int xKey = x.Count;
            int yKey = y.Count;

            if (yKey.CompareTo(xKey) == 0)
            {

                var strName = x.SRem;
                var strNameToCompare = y.SRem;
                return string.Compare(strName, strNameToCompare, StringComparison.CurrentCultureIgnoreCase);
            }
            else
                return yKey.CompareTo(xKey);
        }
    }
    internal class RCRemPolAlphaSorter : IComparer<RCRemedy>
    {
        /// <summary>
        /// Ranks by Pol descending, then by name, so a remedy with Pol 2 comes before one with Pol
        /// 1 whatever their names.
        /// </summary>
        public int Compare(RCRemedy x, RCRemedy y)
        {
            int xKey = x.Pol;
            int yKey = y.Pol;

            if (yKey.CompareTo(xKey) == 0)
            {

                var strName = x.SRem;
                var strNameToCompare = y.SRem;
                return string.Compare(strName, strNameToCompare, StringComparison.CurrentCultureIgnoreCase);
            }
            else
                return yKey.CompareTo(xKey);
        }
    }
    internal class RCRemGradeAlphaSorter : IComparer<RCRemedy>
    {

        /// <summary>
        /// Uses the same keys as RCRemRubricGradeSorter in a different priority: the grade total
        /// leads, Count only decides between equal grade totals, and the name comes last.
        /// </summary>
        public int Compare(RCRemedy x, RCRemedy y)
        {
           
            int xKey = x.SumGrade;
            int yKey = y.SumGrade;
            
            if (yKey.CompareTo(xKey) == 0)
            {
                if (y.Count.CompareTo(x.Count)!=0) return y.Count.CompareTo(x.Count);
                else return string.Compare(x.SRem, y.SRem, StringComparison.CurrentCultureIgnoreCase);
                
            }
            else return yKey.CompareTo(xKey);
        }

    }


    // Book Indexes = Logically replaces Global Chapter Indexes --> A BookChapIndex = all three integer values.

    internal class RepIndex : IComparable<RepIndex>
    {
        string _word;
        int _address;
        int _entries;

        public string SWord { get => _word; set => _word = value; }
        public int Naddress { get => _address; set => _address = value; }
        public int Nentries { get => _entries; set => _entries = value; }

        internal RepIndex(string wd,int add, int ent)
        {
            _word = wd;
            _address = add;
            _entries = ent;
        }
        /// <summary>
        /// A RepIndex built from a word alone leaves Naddress and Nentries at 0, so it carries
        /// nothing but the word that CompareTo uses.
        /// </summary>
        internal RepIndex(string wd)
        {
            _word = wd;
        }

        /// <summary>
        /// Orders solely by SWord, ignoring case. Address and entry count play no part, so two
        /// entries for the same word in different case compare equal.
        /// </summary>
        public int CompareTo(RepIndex other)
        {
            return string.Compare(SWord, other.SWord, StringComparison.CurrentCultureIgnoreCase);
        }
        public int CompareTo(string sword)
        {
            return string.Compare(SWord, sword, StringComparison.CurrentCultureIgnoreCase);
        }
        public int Compare(string sword)
        {
            return string.Compare(SWord, sword, StringComparison.CurrentCultureIgnoreCase);
        }
    }
    internal class RepList
    {
        string _book;
        /// <summary>
        /// List of BOOK Indexes - with Markers - as local aphabetical and Global offset as for Index
        /// </summary>
        List<RepIndex> _lData;

        public string SBook { get => _book; set => _book = value; }
        public List<RepIndex> LData { get => _lData; set => _lData = value; }

        internal RepList(string bk, List<RepIndex> RI)
        {
            SBook = bk;
            LData = RI;
        }
    }

    internal class XRefList
    {
        string _sName;
        CGRect _rPosn;
        int _nIndex;
        int _nCount;
        long _lOrdRef;

        internal string SName { get => _sName; set => _sName = value; }
        internal CGRect RPosn { get => _rPosn; set => _rPosn = value; }
        internal int NIndex { get => _nIndex; set => _nIndex = value; }
        internal int NCount { get => _nCount; set => _nCount = value; }
        internal long LOrdRef { get => _lOrdRef; set => _lOrdRef = value; }

        internal bool IsIn(int mseX, int mseY)
        {
            // Bounds are strict, so a point exactly on an edge counts as outside. For a rectangle
            // with Left 10 and Right 30, X values from 11 to 29 hit, while 10 and 30 do not.
            return mseX > RPosn.Left && mseX < RPosn.Right && mseY > RPosn.Top && mseY < RPosn.Bottom;
        }
        internal bool IsIn(float mseX, float mseY)
        {
            return mseX > RPosn.Left && mseX < RPosn.Right && mseY > RPosn.Top && mseY < RPosn.Bottom;
        }
    }
}
