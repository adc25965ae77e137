// Stand-in for Xamarin.Mac (AVFoundation): written from what GalroVex calls; a player that plays nothing.
using System;
using Foundation;

namespace AVFoundation
{
	public class AVAsset : NSObject
	{
		public static AVAsset FromUrl(NSUrl url) => new AVAsset();
	}

	public class AVPlayerItem : NSObject
	{
		public AVPlayerItem(AVAsset asset) { }
	}

	public class AVPlayer : NSObject
	{
		public AVPlayer(AVPlayerItem item) { }
		public void Play() { }
		public void Pause() { }
	}
}
