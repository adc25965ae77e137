/*
 * IComparer implementations for sorting Rubric arrays: SymptomSorter orders by rubric text
 * ignoring case under the current culture, and OrdRefSorter orders by lOrdRef, breaking ties with
 * lOrdRefAdd, so (5,2) comes before (5,3), which comes before (6,0).
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.IO.Compression;

namespace GalroVex
{
    class SymptomSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            var s1 = ((Rubric)x).sRubric.ToLower();
            var s2 = ((Rubric)y).sRubric.ToLower();
            return System.String.Compare(s1, s2, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }

    class OrdRefSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            var r1 = ((Rubric)x).lOrdRef;
            var r2 = ((Rubric)y).lOrdRef;
            var c = r1.CompareTo(r2);
            if (c != 0) return c;
            return ((Rubric)x).lOrdRefAdd.CompareTo(((Rubric)y).lOrdRefAdd);
        }
    }
}
