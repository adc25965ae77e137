// Stand-in for Xamarin.Mac (AVFoundation): written from what GalroVex calls; a player that keeps what it is given and plays nothing.
using System;
using Foundation;

namespace AVFoundation
{
	public class AVAsset : NSObject
	{
		public NSUrl Url { get; private set; }
		public static AVAsset FromUrl(NSUrl url) => new AVAsset { Url = url };
	}

	public class AVPlayerItem : NSObject
	{
		public AVPlayerItem(AVAsset asset) { Asset = asset; }
		public AVAsset Asset { get; }
	}

	public class AVPlayer : NSObject
	{
		public AVPlayer(AVPlayerItem item) { CurrentItem = item; }
		public AVPlayerItem CurrentItem { get; }
		public float Rate { get; private set; }
		public void Play() => Rate = 1;
		public void Pause() => Rate = 0;
	}
}
