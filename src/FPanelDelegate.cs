/*
 * Stops the running modal session when its window closes; the key-value change override only
 * passes through to the base.
 */
using Foundation;
using AppKit;

namespace GalroVex
{
    class FPanelDelegate : NSWindowDelegate
    {
        public override void WillClose(NSNotification notification)
        {
            NSApplication.SharedApplication.StopModal();
        }
        public override void DidChangeValue(string forKey)
        {
            base.DidChangeValue(forKey);
        }
    }
}
