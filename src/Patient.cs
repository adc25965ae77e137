/*
 * Holds a patient's last name, first name and numeric ID, with both names defaulting to empty
 * strings.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using Nevron.Nov.Graphics;
using Nevron.Nov.Host;
using Nevron.Nov.Chart.Dom;
using Mono.Data.Sqlite;
using Nevron.Nov.Graphics.Imaging;

namespace GalroVex
{
    public class Patient : NSObject
    {
        internal string LastName { get; set; } = "";
        internal string FirstName { get; set; } = "";
        internal int ID { get; set; }
        public Patient() { }
        /// <summary>
        /// The arguments go last name, first name, ID.
        /// </summary>
        public Patient(string sLN, string sFN, int nID)
        {
            LastName = sLN;
            FirstName = sFN;
            ID = nID;
        }
    }
}
