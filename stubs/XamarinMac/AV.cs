// Stand-in for Xamarin.Mac (AVFoundation): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace AVFoundation
{
    public class AVPlayer : Foundation.NSObject {}
    public class AVPlayerItem : Foundation.NSObject {}
    public class AVAsset : Foundation.NSObject {}
}
