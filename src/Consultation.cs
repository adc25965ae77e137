/*
 * Holds one consultation entry made of a date, a remedy, a potency and a numeric ID, with AppDate
 * defaulting to the moment of creation.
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
    public class Consultation : NSObject
    {
        internal string Remedy { get; set; } = "";
        internal string Potency { get; set; } = "";
        internal NSDate AppDate { get; set; } = NSDate.Now;
        internal int ID { get; set; }
        public Consultation() { }
        /// <summary>
        /// The arguments go date, remedy (sLN), potency (sFN), ID.
        /// </summary>
        public Consultation(NSDate d, string sLN, string sFN, int nID)
        {
            AppDate = d;
            Remedy = sLN;
            Potency = sFN;
            ID = nID;
        }
    }
}
