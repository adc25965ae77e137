/*
 * Orders SortData entries for the six rankings that FrmRepAnalyse builds with Array.Sort. Each
 * comparer puts larger values of its own field first by negating the ascending comparison, and
 * breaks ties by remedy name, compared case-insensitively and ordinally. Because of this
 * descending order, index 0 of each sorted array holds that column's maximum, which RAPanel uses
 * to scale the bars.
 */
using System;
using System.Collections.Generic;

using AppKit;
using ObjCRuntime;
using Foundation;
using CoreGraphics;
using System.Collections;

namespace GalroVex
{
    /// <summary>
    /// Equal grade totals fall back to name order, so ties list alphabetically.
    /// </summary>
    public class TotalComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            FrmRepAnalyse.SortData t1 = (FrmRepAnalyse.SortData)x;
            FrmRepAnalyse.SortData t2 = (FrmRepAnalyse.SortData)y;
            if (t1.nTot == t2.nTot)
                return string.Compare(t1.sname, t2.sname, StringComparison.OrdinalIgnoreCase);
            else
                return -t1.nTot.CompareTo(t2.nTot);
        }
    }
    public class TotalRComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            // Casts to nfloat before comparing; equal rubric counts fall back to the grade total,
            // larger first, and only then to the name.
            System.nfloat t1 = ((FrmRepAnalyse.SortData)x).nTotR;
            System.nfloat t2 = ((FrmRepAnalyse.SortData)y).nTotR;
            System.nfloat t1t = ((FrmRepAnalyse.SortData)x).nTot;
            System.nfloat t2t = ((FrmRepAnalyse.SortData)y).nTot;
            if (t1 == t2)
			{
				if (t1t == t2t)
					return string.Compare(((FrmRepAnalyse.SortData)x).sname, ((FrmRepAnalyse.SortData)y).sname, StringComparison.OrdinalIgnoreCase);
				else
					return -t1t.CompareTo(t2t);
			}
            else
                return -t1.CompareTo(t2);
        }
    }
    public class WeightComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            FrmRepAnalyse.SortData t1 = (FrmRepAnalyse.SortData)x;
            FrmRepAnalyse.SortData t2 = (FrmRepAnalyse.SortData)y;
            if (t1.nWeight == t2.nWeight)
                return string.Compare(t1.sname, t2.sname, StringComparison.OrdinalIgnoreCase);
            else
                return -t1.nWeight.CompareTo(t2.nWeight);
        }
    }

    public class IncidenceComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            FrmRepAnalyse.SortData t1 = (FrmRepAnalyse.SortData)x;
            FrmRepAnalyse.SortData t2 = (FrmRepAnalyse.SortData)y;
            // Incidence values were rounded when loaded, so remedies close in incidence can tie
            // here and fall back to name order.
            if (t1.nIncidence == t2.nIncidence)
                return string.Compare(((FrmRepAnalyse.SortData)x).sname, ((FrmRepAnalyse.SortData)y).sname, StringComparison.OrdinalIgnoreCase);
            else
                return -(t1.nIncidence.CompareTo(t2.nIncidence));
        }
    }
    public class ExpertComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            FrmRepAnalyse.SortData t1 = (FrmRepAnalyse.SortData)x;
            FrmRepAnalyse.SortData t2 = (FrmRepAnalyse.SortData)y;
            if (t1.nExpert == t2.nExpert)
            {
                // On equal expert scores, the remedy with more rubrics comes first: counts 5 and 3
                // give 3 - 5 = -2, placing the 5 ahead.
                if (t1.nCount.CompareTo(t2.nCount) != 0)
                    return (t2.nCount - t1.nCount);
                return string.Compare(t1.sname, t2.sname, StringComparison.OrdinalIgnoreCase);
            }
            else
                return -t1.nExpert.CompareTo(t2.nExpert);
        }
    }
    public class ElimComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            FrmRepAnalyse.SortData t1 = (FrmRepAnalyse.SortData)x;
            FrmRepAnalyse.SortData t2 = (FrmRepAnalyse.SortData)y;
            if (t1.nElim == t2.nElim)
                return string.Compare(t1.sname, t2.sname, StringComparison.OrdinalIgnoreCase);
            else
                return -t1.nElim.CompareTo(t2.nElim);
        }
    }
}
