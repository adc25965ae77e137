// Stand-in for Xamarin.Mac (AppKit): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace AppKit
{
    public class NSWindow : NSResponder {}
    public class NSPanel : NSWindow {}
    public class NSWindowController : NSResponder {}
    public class NSWindowDelegate : Foundation.NSObject {}
    public class NSMenu : Foundation.NSObject {}
    public class NSMenuItem : Foundation.NSObject {}
    public class NSEvent : Foundation.NSObject {}
}
