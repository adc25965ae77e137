/*
 * Window controller for the chart window loaded from the "frmChart" nib, plus a window delegate
 * that, when the window closes, saves its frame to the ini file under "Settings"/"Chart window"
 * and then disposes itself.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;


namespace GalroVex
{
    partial class frmChartController
    {
        internal string header = "";

        #region Constructors

        // Called when created from unmanaged code
        public frmChartController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public frmChartController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public frmChartController() : base("frmChart")
        {
        }

        #endregion

        //strongly typed window accessor
        public new FrmChart Window
        {
            // The cast throws InvalidCastException if the underlying window is not a FrmChart.
            get { return (FrmChart)base.Window; }
        }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public override void Close()
        {
            base.Close();
        }
    }

    internal class ChartDelegate : NSWindowDelegate
    {
        public override void WillBeginSheet(Foundation.NSNotification notification)
        {
            base.WillBeginSheet(notification);
        }

        public override bool WindowShouldClose(NSObject sender)
        {
            // Returning true lets every close request go ahead.
            return true;
        }

        public override  void WillClose(Foundation.NSNotification notification)
        {
            // The closing window arrives as the notification's object.
            FrmChart fch = (FrmChart)notification.Object;
            // The frame is read and stored while the window still exists.
            ModMain.SetRectValue("Settings", "Chart window", fch.Frame, ModDeclare.sIniFile);
            // Releases this delegate, not the window.
            Dispose();
        }        
    }

}
