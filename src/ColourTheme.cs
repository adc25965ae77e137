/*
 * Holds a named colour palette: a title plus a list of NSColor values in which each internal
 * constant gives the position of one screen element, so a colour is read as
 * Colors[ColourTheme.MainText] and similar.
 */
using System.Collections.Generic;
using AppKit;

namespace GalroVex
{
    public class ColourTheme
    {
        private string _Title;
        private List<NSColor> _Colours;
        /// <summary>
        /// The twelve slots run from 0 to 11, so a theme needs at least twelve colours before every
        /// constant can be used as an index.
        /// </summary>
        internal const int MainBackground = 0;
        internal const int MainText = 1;
        internal const int HighLight = 2;
        internal const int TreeBackground = 3;
        internal const int RepBackground = 4;
        internal const int MMBackground = 5;
        internal const int RemBackground = 6;
        internal const int DictBackground = 7;
        internal const int RepText = 8;
        internal const int MMText =9;
        internal const int TabText = 10;
        internal const int StatusText = 11;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        public List<NSColor> Colors { 
            get{return _Colours;} 
            set { _Colours = value; } 
        }
        public ColourTheme(string Title, List<NSColor> c)
        {
            this.Title = Title;
            this.Colors = new List<NSColor>();
            // The caller's colours are added to a new list, so later changes to the caller's list
            // do not reach the theme; a null list leaves the theme empty.
            if (c != null) Colors.AddRange(c);
        }
    }
}
