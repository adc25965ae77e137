/*
 * Orders objects as strings with culture-sensitive string.Compare(x, y), ascending; a null sorts
 * first and a non-string argument throws InvalidCastException.
 */
using System.Collections;
namespace GalroVex
{
    internal class LComparer : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            return Compare(x, y);
        }
        internal int Compare(object x, object y)
        {
            string y_str = ((string)(x));
            string x_str = ((string)(y));
            return string.Compare(y_str, x_str);
        }
    }
}
