/*
 * Models one node in a tree of named, numbered entries, where each node keeps its children in
 * Chapters. A child also records its parent by name and by reference, and may carry RepData,
 * MMData, a tag object and a text colour.
 */
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using Nevron.Nov.Graphics;
using Nevron.Nov.Host;
using Nevron.Nov.Chart.Dom;
using Mono.Data.Sqlite;
using Nevron.Nov.Graphics.Imaging;
using Nevron.Nov.DataFormats;
using Nevron.Nov.Dom;
using Nevron.Nov.Text;
using Nevron.Nov.Table;
using Nevron.Nov.Editors;
using Nevron.Nov.Adornments;

namespace GalroVex
{
    public class BookChap : NSObject
    {
        internal string Name { get; set; } = "";
        internal string SParent { get; set; } = "";
        internal int ChapCode { get; set; }
        internal BookChap bcParent;
        internal RepData RD;
        internal MMData MD;
        internal NSObject Tag;
        internal NSColor Forecolour;
        /// <summary>
        /// This is true as soon as the node has at least one child, whatever else it holds.
        /// </summary>
        internal bool IsProductGroup
        {
            get { return Chapters.Count > 0; }
        }

        public List<BookChap> Chapters = new List<BookChap>();
        public BookChap() { }
        /// <summary>
        /// Builds a node with no parent: SParent stays empty and bcParent stays null.
        /// </summary>
        public BookChap(string sName, int nBook)
        {
            Name = sName;
            ChapCode = nBook;
            Chapters = new List<BookChap>();
        }
        /// <summary>
        /// The parent is given both as a name and as a reference, but this constructor does not add
        /// the node to bc.Chapters, so the caller must do that.
        /// </summary>
        public BookChap(string sName, int nChap, string bcName, BookChap bc)
        {
            Name = sName;
            ChapCode = nChap;
            Chapters = new List<BookChap>();
            SParent = bcName;
            bcParent = bc;
        }
    }
}
