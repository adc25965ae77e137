// Stand-in for Xamarin.Mac (AppKit): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace AppKit
{
    public class NSApplication : NSResponder {}
    public class NSApplicationDelegate : Foundation.NSObject {}
    public enum NSApplicationTerminateReply { Cancel = 0, Now = 1, Later = 2 }
    public class NSScreen : Foundation.NSObject {}
    public class NSWorkspace : Foundation.NSObject {}
    public class NSPasteboard : Foundation.NSObject {}
    public class NSAlert : Foundation.NSObject {}
    public enum NSAlertButtonReturn { First = 1000, Second = 1001, Third = 1002 }
    public enum NSModalResponse { Cancel = 0, OK = 1, Stop = -1000, Abort = -1001, Continue = -1002 }
    public class NSSavePanel : NSPanel {}
    public class NSOpenPanel : NSSavePanel {}
    public class NSPrintInfo : Foundation.NSObject {}
    public class NSPrintOperation : Foundation.NSObject {}
    public class NSPrinter : Foundation.NSObject {}
    public class NSPageLayout : Foundation.NSObject {}
    public enum NSPrintingOrientation { Portrait = 0, Landscape = 1 }
}
