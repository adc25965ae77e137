/*
 * Stores per-book word index entries and the two comparers used to order and search them.
 * MMIndexComparer orders MMIndex entries by word. MMIndexFinder compares an entry with any object
 * through that object's ToString text, so a sorted list can be searched with a plain word. Both
 * comparers cast their first argument to MMIndex and ignore case.
 */
using Foundation;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalroVex
{
    /// <summary>
    /// AlphaSort in MMIndex Mod.
    /// </summary>
   
    internal class MMIndex
    {
        public string wordname;
        public int nAddress;
        public int nEntries;
        public MMIndex(string s)
        { wordname = s; }

        // Default comparer: Word A-Z
        internal class MMIndexComparer : IComparer
        {
            /// <summary>
            /// The explicit interface member only forwards to the internal Compare, so both paths
            /// give the same result.
            /// </summary>
            int IComparer.Compare(Object x, Object y)
            { return Compare(x, y); }
            internal int Compare(Object x, Object y)
            {
                // Both arguments must be MMIndex instances; any other type makes these casts throw
                // InvalidCastException.
                var strName = ( (MMIndex)x).wordname;
                var strNameToCompare = ((MMIndex)y).wordname;
                return string.Compare(strName, strNameToCompare, StringComparison.CurrentCultureIgnoreCase);
            }
        }
        // Word finder in array
        internal class MMIndexFinder : IComparer
        {
            int IComparer.Compare(Object x, Object y)
            { return Compare(x, y); }
            internal int Compare(Object x, Object y)
            {
                var strName = ((MMIndex)x).wordname;
                // The second argument can be any object, typically a plain string key, and is
                // turned into text with ToString rather than cast.
                var strNameToComapare = (y).ToString();
                return string.Compare(strName.ToLower(), strNameToComapare.ToLower(), StringComparison.CurrentCultureIgnoreCase);
            }
        }

    }
    internal class MMList
    {
        public string sBook;
        public List <MMIndex> alData;
    }

}
