// Stand-in for Xamarin.Mac (AVKit): the player view, which plays nothing.
using System;
using CoreGraphics;

namespace AVKit
{
	public class AVPlayerView : AppKit.NSView
	{
		public AVPlayerView() { }
		public AVFoundation.AVPlayer Player { get; set; }
	}
}
