// Stand-in for Xamarin.Mac (AVKit): the player view, which plays nothing.
using System;
using CoreGraphics;

namespace AVKit
{
	public class AVPlayerView : AppKit.NSView
	{
		public AVPlayerView() { }
		public AVPlayerView(CGRect frameRect) : base(frameRect) { }
		public AVPlayerView(IntPtr handle) : base(handle) { }
		public AVFoundation.AVPlayer Player { get; set; }
	}
}
