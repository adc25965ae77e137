// Stand-in for Xamarin.Mac (CoreGraphics): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace CoreGraphics
{
	public struct CGPoint : IEquatable<CGPoint>
	{
		public nfloat X, Y;
		public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint(double x, double y) { X = (nfloat)x; Y = (nfloat)y; }
		public static bool operator ==(CGPoint a, CGPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(CGPoint a, CGPoint b) => !(a == b);
		public bool Equals(CGPoint o) => this == o;
		public override bool Equals(object o) => o is CGPoint p && this == p;
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => "{X=" + X + ",Y=" + Y + "}";
	}

	public struct CGSize : IEquatable<CGSize>
	{
		public nfloat Width, Height;
		public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize(double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }
		public static bool operator ==(CGSize a, CGSize b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(CGSize a, CGSize b) => !(a == b);
		public bool Equals(CGSize o) => this == o;
		public override bool Equals(object o) => o is CGSize s && this == s;
		public override int GetHashCode() => HashCode.Combine(Width, Height);
		public override string ToString() => "{Width=" + Width + ",Height=" + Height + "}";
	}

	public struct CGRect : IEquatable<CGRect>
	{
		public nfloat X, Y, Width, Height;
		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { X = x; Y = y; Width = width; Height = height; }
		public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }
		public CGRect(CGPoint location, CGSize size) : this(location.X, location.Y, size.Width, size.Height) { }
		public CGPoint Location { get => new CGPoint(X, Y); set { X = value.X; Y = value.Y; } }
		public CGSize Size { get => new CGSize(Width, Height); set { Width = value.Width; Height = value.Height; } }
		public nfloat Left => X;
		public nfloat Top => Y;
		public nfloat Right => X + Width;
		public nfloat Bottom => Y + Height;
		public bool Contains(CGPoint p) => p.X >= X && p.X < X + Width && p.Y >= Y && p.Y < Y + Height;
		public static bool operator ==(CGRect a, CGRect b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(CGRect a, CGRect b) => !(a == b);
		public bool Equals(CGRect o) => this == o;
		public override bool Equals(object o) => o is CGRect r && this == r;
		public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
		public override string ToString() => "{X=" + X + ",Y=" + Y + ",Width=" + Width + ",Height=" + Height + "}";
	}

	public class CGImage
	{
		public nint Width { get; }
		public nint Height { get; }
		public CGImage(nint width, nint height) { Width = width; Height = height; }
		/// <summary>
		/// Ignores the window number and captures nothing: the result only has the size of the
		/// bounds, truncated to whole numbers, whereas Core Graphics returns the window's pixels.
		/// </summary>
		public static CGImage ScreenImage(int windowNumber, CGRect bounds) => new CGImage((nint)bounds.Width, (nint)bounds.Height);
	}
}
