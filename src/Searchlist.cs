/*
 * Groups a head word with a list of words that count as matching it, and answers whether a given
 * string is one of them.
 */
using System.Collections.Generic;

namespace GalroVex
{
    public class Searchlist
    {
        private string _word;
        private List<string> _otherwords;

        public string Word
        {
            get { return _word; }
            set { _word = value; }
        }
        public List<string> Otherwords
        {
            get { return _otherwords; }
            set { _otherwords = value; }
        }
        /// <summary>
        /// Holds uses string.Compare, which is case-sensitive and culture-aware, and it throws if
        /// Otherwords has been set to null.
        /// </summary>
        public bool Holds(string sValue)
        {
            foreach (string s in _otherwords)
            {
                if (string.Compare(sValue, s) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        public Searchlist(string sValue)
        {
            _word = sValue;
            // The word itself is the first entry, so Holds returns true for it unless Otherwords
            // is later replaced.
            _otherwords = new List<string>() { sValue };
        }
    }
}
