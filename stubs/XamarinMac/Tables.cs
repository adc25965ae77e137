// Stand-in for Xamarin.Mac (AppKit): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace AppKit
{
    public class NSTableView : NSControl {}
    public class NSOutlineView : NSTableView {}
    public class NSTableColumn : Foundation.NSObject {}
    public class NSTableViewDelegate : Foundation.NSObject {}
    public class NSTableViewDataSource : Foundation.NSObject {}
    public class NSOutlineViewDelegate : Foundation.NSObject {}
    public class NSOutlineViewDataSource : Foundation.NSObject {}
    public interface INSDraggingInfo {}
    public interface INSDraggingSource {}
    public class NSDraggingInfo : Foundation.NSObject {}
    public class NSDraggingSession : Foundation.NSObject {}
    public class NSDraggingItem : Foundation.NSObject {}
}
