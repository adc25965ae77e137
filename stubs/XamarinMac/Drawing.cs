// Stand-in for Xamarin.Mac (AppKit): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace AppKit
{
    public class NSColor : Foundation.NSObject {}
    public class NSFont : Foundation.NSObject {}
    public class NSFontManager : Foundation.NSObject {}
    public class NSFontPanel : NSPanel {}
    public class NSBezierPath : Foundation.NSObject {}
    public class NSGradient : Foundation.NSObject {}
    public class NSGraphicsContext : Foundation.NSObject {}
    public class NSStringAttributes {}
    public class NSParagraphStyle : Foundation.NSObject {}
    public class NSMutableParagraphStyle : NSParagraphStyle {}
    public static class NSStringAttributeKey {}
    public static class NSStringDrawing {}
}
