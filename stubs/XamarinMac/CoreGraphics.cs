// Stand-in for Xamarin.Mac (CoreGraphics): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace CoreGraphics
{
    public struct CGRect {}
    public struct CGPoint {}
    public struct CGSize {}
    public class CGImage {}
}
