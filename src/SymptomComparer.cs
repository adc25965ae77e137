/*
 * Two IComparer types for searching rubrics: one matches rubric text against a search string by
 * case-insensitive prefix, the other compares a rubric's lOrdRef with a number.
 */
using System;
using System.Collections;
 

namespace GalroVex
{
	internal class SymptomComparer: IComparer
	{
		#region IComparer Members

		/// <summary>
		/// x must be a Rubric, and y is turned into a string. The rubric text is cut to the search
		/// length, so "Head pain" against "head" gives 0; otherwise ordinal order of the lowercased
		/// strings decides.
		/// </summary>
		public int Compare(object x, object y)
		{
			//you always want to compare these with lower case version of each other
			string c1 = ((Rubric)x).sRubric.ToLower();
			string c2 = Convert.ToString(y).ToLower();

			if( c1.Length > c2.Length)
			{
				c1 = c1.Substring(0, c2.Length);
			}

            if (string.Compare(c1, c2, StringComparison.Ordinal) == 0)
            {
                return 0;
            }
            else
            {
                return string.Compare(c1, c2, StringComparison.Ordinal);
            }

        }

		#endregion
	}

    internal class SymptomIDComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            long c1 = ((Rubric)x).lOrdRef;
            // y goes through Convert.ToInt64, so any value that converts to a number can be
            // passed.
            long c2 = Convert.ToInt64(y);

            return c1.CompareTo(c2);

        }

        #endregion
    }
}
