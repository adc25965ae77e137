// Stand-in for Xamarin.Mac (AVKit): the player view, which plays nothing.
namespace AVKit
{
    public class AVPlayerView : AppKit.NSView {}
}
