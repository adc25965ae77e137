// Stand-in for Xamarin.Mac (AppKit): colours, fonts, images, paths and text attributes, written from what GalroVex calls; they keep or measure what they are given and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSUnderlineStyle : long { None = 0, Single = 1, Thick = 2, ByWord = 0x8000 }
	public enum NSUnderlinePattern : long { Solid = 0 }
	public enum NSTextLayoutOrientation : long { Vertical = 1 }
	public enum NSImageResizingMode : long { Tile = 0 }
	[Flags]
	public enum NSFontTraitMask : ulong { Unbold = 4 }

	public class NSColor : NSObject
	{
		NSColor(nfloat r, nfloat g, nfloat b, nfloat a) { RedComponent = r; GreenComponent = g; BlueComponent = b; AlphaComponent = a; }
		public nfloat RedComponent { get; }
		public nfloat GreenComponent { get; }
		public nfloat BlueComponent { get; }
		public nfloat AlphaComponent { get; }
		public static NSColor FromRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor(red, green, blue, alpha);
		public static NSColor FromRgba(int red, int green, int blue, int alpha) => new NSColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		public static NSColor FromRgb(nfloat red, nfloat green, nfloat blue) => new NSColor(red, green, blue, 1);
		public static NSColor FromRgb(int red, int green, int blue) => FromRgba(red, green, blue, 255);
		public static NSColor Black { get; } = FromRgb(0, 0, 0);
		public static NSColor Blue { get; } = FromRgb(0, 0, 255);
		public static NSColor Brown { get; } = FromRgb(0.6f, 0.4f, 0.2f);
		public static NSColor Clear { get; } = FromRgba(0, 0, 0, 0);
		public static NSColor DarkGray { get; } = FromRgb(1 / 3f, 1 / 3f, 1 / 3f);
		public static NSColor Gray { get; } = FromRgb(0.5f, 0.5f, 0.5f);
		public static NSColor Green { get; } = FromRgb(0, 255, 0);
		public static NSColor LightGray { get; } = FromRgb(2 / 3f, 2 / 3f, 2 / 3f);
		public static NSColor Magenta { get; } = FromRgb(255, 0, 255);
		public static NSColor Orange { get; } = FromRgb(1, 0.5f, 0);
		public static NSColor Purple { get; } = FromRgb(0.5f, 0, 0.5f);
		public static NSColor Red { get; } = FromRgb(255, 0, 0);
		public static NSColor White { get; } = FromRgb(255, 255, 255);
		public static NSColor Yellow { get; } = FromRgb(255, 255, 0);
		public void SetFill() { }
		public void SetStroke() { }
		public void DrawSwatchInRect(CGRect rect) { }
		public override bool Equals(object obj) => obj is NSColor c && c.RedComponent == RedComponent && c.GreenComponent == GreenComponent && c.BlueComponent == BlueComponent && c.AlphaComponent == AlphaComponent;
		public override int GetHashCode() => HashCode.Combine(RedComponent, GreenComponent, BlueComponent, AlphaComponent);
		public override string ToString() => $"NSColor {RedComponent:0.###} {GreenComponent:0.###} {BlueComponent:0.###} {AlphaComponent:0.###}";
	}

	public class NSFont : NSObject
	{
		NSFont(string name, nfloat size) { FontName = name; PointSize = size; }
		public string FontName { get; }
		public nfloat PointSize { get; }
		/// <summary>
		/// Cap height and x height are fixed fractions of the point size here, not the font's own
		/// metrics.
		/// </summary>
		public nfloat CapHeight => PointSize * 0.7f;
		public nfloat XHeight => PointSize * 0.5f;
		/// <summary>
		/// Any name is accepted, an empty name becomes Helvetica and a size of zero or less becomes
		/// 12; AppKit returns null for a font name it does not know.
		/// </summary>
		public static NSFont FromFontName(string fontName, nfloat fontSize) => new NSFont(string.IsNullOrEmpty(fontName) ? "Helvetica" : fontName, fontSize > 0 ? fontSize : 12);
		public static NSFont SystemFontOfSize(nfloat fontSize) => FromFontName(".AppleSystemUIFont", fontSize);
		public static NSFont BoldSystemFontOfSize(nfloat fontSize) => FromFontName(".AppleSystemUIFontBold", fontSize);
		public override string ToString() => FontName + " " + PointSize + "pt";
	}

	public class NSFontManager : NSObject
	{
		static NSFontPanel panel;
		static NSFont selected;
		public static NSFontManager SharedFontManager { get; } = new NSFontManager();
		/// <summary>
		/// A fixed list, not the fonts installed on the machine.
		/// </summary>
		public string[] AvailableFonts => new[] { "Arial", "Courier", "Geneva", "Helvetica", "Helvetica-Bold", "Lucida Grande", "Times New Roman", "Verdana" };
		public NSFontPanel FontPanel(bool create) => panel ??= create ? new NSFontPanel() : null;
		public NSFont SelectedFont => selected;
		public void SetSelectedFont(NSFont fontObj, bool isMultiple) => selected = fontObj;
	}

	public class NSFontPanel : NSPanel
	{
		/// <summary>
		/// Returns the font unchanged, where AppKit applies the choices made in the font panel.
		/// </summary>
		public NSFont PanelConvertFont(NSFont fontObj) => fontObj;
	}

	public class NSBezierPath : NSObject
	{
		readonly List<CGPoint> points = new List<CGPoint>();
		public nfloat LineWidth { get; set; } = 1;
		public static void FillRect(CGRect rect) { }
		public static void StrokeRect(CGRect rect) { }
		public static void StrokeLine(CGPoint point1, CGPoint point2) { }
		public void MoveTo(CGPoint point) => points.Add(point);
		public void LineTo(CGPoint point) => points.Add(point);
		public void Append(CGPoint[] points) => this.points.AddRange(points);
		public void AppendPathWithRect(CGRect rect) => points.AddRange(new[] { rect.Location, new CGPoint(rect.Right, rect.Bottom) });
		public void AppendPathWithOvalInRect(CGRect rect) => AppendPathWithRect(rect);
		public void AppendPathWithRoundedRect(CGRect rect, nfloat xRadius, nfloat yRadius) => AppendPathWithRect(rect);
		public void RemoveAllPoints() => points.Clear();
		public CGRect Bounds
		{
			get
			{
				if (points.Count == 0)
					return new CGRect();
				double x = points.Min(p => (double)p.X), y = points.Min(p => (double)p.Y);
				return new CGRect(x, y, points.Max(p => (double)p.X) - x, points.Max(p => (double)p.Y) - y);
			}
		}
		public void Fill() { }
		public void Stroke() { }
	}

	public class NSGradient : NSObject
	{
		public NSGradient(NSColor startingColor, NSColor endingColor) { }
		public void DrawInRect(CGRect rect, nfloat angle) { }
	}

	public class NSGraphicsContext : NSObject {}

	public class NSParagraphStyle : NSObject
	{
		public NSTextAlignment Alignment { get; set; }
	}
	public class NSMutableParagraphStyle : NSParagraphStyle {}

	public class NSStringAttributes
	{
		public NSFont Font { get; set; }
		public NSColor ForegroundColor { get; set; }
		public NSColor StrokeColor { get; set; }
		public float? StrokeWidth { get; set; }
		public float? Obliqueness { get; set; }
		public NSColor UnderlineColor { get; set; }
		public NSParagraphStyle ParagraphStyle { get; set; }
		public NSTextLayoutOrientation VerticalGlyphForm { get; set; }
		public void SetUnderlineStyle(NSUnderlineStyle style, NSUnderlinePattern pattern, bool byWord) { }
	}

	public static class NSStringAttributeKey
	{
		public static NSString Font { get; } = new NSString("NSFont");
		public static NSString ForegroundColor { get; } = new NSString("NSColor");
	}

	public static class NSStringDrawing
	{
		public static CGSize StringSize(this string str, NSStringAttributes attributes) => new NSString(str).StringSize(attributes);
		public static void DrawInRect(this string str, CGRect rect, NSStringAttributes attributes) { }
	}

	public static class NSStringDrawing_NSString
	{
		public static CGSize StringSize(this NSString str, NSStringAttributes attributes) => str.StringSize(attributes);
		public static void DrawAtPoint(this NSString str, CGPoint point, NSStringAttributes attributes) { }
		public static void DrawAtPoint(this NSString str, CGPoint point, NSDictionary attributes) { }
		public static void DrawInRect(this NSString str, CGRect rect, NSStringAttributes attributes) { }
	}

	public class NSImage : NSObject
	{
		public NSImage() { }
		public NSImage(CGSize size) { Size = size; }
		public NSImage(CGImage cgImage, CGSize size) { Size = size.Width > 0 ? size : new CGSize(cgImage?.Width ?? 0, cgImage?.Height ?? 0); }
		public NSImage(string fileName)
		{
			Name = Path.GetFileNameWithoutExtension(fileName);
			if (File.Exists(fileName))
				using (FileStream s = File.OpenRead(fileName))
					Size = SizeOf(s);
		}
		public static NSImage FromStream(Stream stream) => new NSImage { Size = SizeOf(stream) };
		/// <summary>
		/// Only a PNG is measured: bytes 16 to 23 hold the big-endian width and height from its
		/// header chunk; any other data, a short stream or a missing file gives 0 by 0, while
		/// AppKit decodes the image itself.
		/// </summary>
		static CGSize SizeOf(Stream s)
		{
			var b = new byte[24];
			if (s.Read(b, 0, 24) < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G')
				return new CGSize();
			return new CGSize(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
		}
		public string Name { get; set; }
		public CGSize Size { get; set; }
		public NSImageResizingMode ResizingMode { get; set; }
		public void Draw(CGRect rect) { }
		/// <summary>
		/// Returns empty data; AppKit returns the image encoded as TIFF.
		/// </summary>
		public NSData AsTiff() => NSData.FromArray(new byte[0]);
		public NSImage Copy() => new NSImage { Name = Name, Size = Size, ResizingMode = ResizingMode };
	}
}
