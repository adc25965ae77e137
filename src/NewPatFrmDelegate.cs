/*
 * Ends the application's current modal session whenever the delegated window closes, so a modal
 * run for that window returns.
 */
using AppKit;
using Foundation;
using Nevron.Nov;
using Nevron.Nov.Chart;
using UniformTypeIdentifiers;
using GalroVex;

namespace GalroVex
{
    internal class NewPatFrmDelegate : NSWindowDelegate
    {
        public override void WillClose(NSNotification notification)
        {
           
            NSApplication.SharedApplication.StopModal();
        }
    }
}
