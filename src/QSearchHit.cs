/*
 * Holds one search hit as rubric text, chapter text and a 64-bit ID, with both texts defaulting to
 * empty strings.
 */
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
    public class QSearchHit : NSObject
    {
        internal string Rubric { get; set; } = "";
        internal string Chapter { get; set; } = "";
        internal long ID { get; set; }
        public QSearchHit() { }
        /// <summary>
        /// The arguments go rubric, chapter, ID; the parameterless constructor leaves ID at zero.
        /// </summary>
        public QSearchHit(string sRb, string sCh, long nID)
        {
            Rubric = sRb;
            Chapter = sCh;
            ID = nID;
        }
    }
}
