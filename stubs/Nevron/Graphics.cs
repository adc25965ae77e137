// Stand-in for Nevron Open Vision graphics: colours, fills, fonts, images, sizes and ranges; values are kept, nothing is drawn.
using System;
using System.Globalization;

namespace Nevron.Nov.Graphics
{
	public enum ENNamedColor { Black = 0x000000, Blue = 0x0000FF, Ivory = 0xFFFFF0, LightGray = 0xD3D3D3, Linen = 0xFAF0E6, Pink = 0xFFC0CB, Red = 0xFF0000, RoyalBlue = 0x4169E1, White = 0xFFFFFF }

	public struct NColor
	{
		public NColor(byte a, byte r, byte g, byte b) { A = a; R = r; G = g; B = b; }
		public NColor(ENNamedColor color) : this(255, (byte)((int)color >> 16), (byte)((int)color >> 8), (byte)color) { }
		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public static NColor Black => new NColor(ENNamedColor.Black);
		public static NColor Blue => new NColor(ENNamedColor.Blue);
		public static NColor Ivory => new NColor(ENNamedColor.Ivory);
		public static NColor LightGray => new NColor(ENNamedColor.LightGray);
		public static NColor Red => new NColor(ENNamedColor.Red);
		public static NColor White => new NColor(ENNamedColor.White);
		static byte Part(double v) => (byte)Math.Round(Math.Clamp(v, 0, 1) * 255);
		public static NColor FromARGB(double a, double r, double g, double b) => new NColor(Part(a), Part(r), Part(g), Part(b));
		public string ToHtmlColorString() => A == 255 ? $"#{R:X2}{G:X2}{B:X2}" : $"#{A:X2}{R:X2}{G:X2}{B:X2}";
		public static bool TryParseHtmlColor(string s, out NColor color)
		{
			color = default;
			if (Enum.TryParse(s, true, out ENNamedColor named) && !int.TryParse(s, out _)) { color = new NColor(named); return true; }
			if (s == null || !s.StartsWith("#") || (s.Length != 7 && s.Length != 9) || !uint.TryParse(s.Substring(1), NumberStyles.HexNumber, null, out uint v)) return false;
			color = new NColor(s.Length == 7 ? (byte)255 : (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}
		public override string ToString() => ToHtmlColorString();
	}

	public class NFill { }
	public class NColorFill : NFill
	{
		/// <summary>
		/// The colour is dropped here, unlike Nevron's NColorFill, which keeps it in its Color
		/// property.
		/// </summary>
		public NColorFill(NColor color) { }
		public NColorFill(ENNamedColor color) : this(new NColor(color)) { }
	}
	public class NStroke
	{
		public NStroke(double width, NColor color) { }
	}
	public class NFont
	{
		/// <summary>
		/// The name and size are ignored here; Nevron's NFont keeps them.
		/// </summary>
		public NFont(string name, double size) { }
	}
	public class NImage
	{
		public NImage(NUri uri) { }
	}
	public struct NSize
	{
		/// <summary>
		/// Width and height are dropped here; Nevron's NSize keeps them.
		/// </summary>
		public NSize(double width, double height) { }
	}
	public struct NPoint
	{
		public NPoint(double x, double y) { }
	}
	public struct NMargins
	{
		public NMargins(double leftRight, double topBottom) { }
	}
	public struct NRangeI
	{
		public NRangeI(int begin, int end) { Begin = begin; End = end; }
		public int Begin { get; }
		public int End { get; }
		public int GetLength() => End - Begin;
		public static readonly NRangeI Zero = new NRangeI(0, 0);
	}
	public enum ENCompassDirection { North, South = 2 }
	public enum ENSymbolShape { Arrow }
	public class NSymbol
	{
		public static NSymbol Create(ENSymbolShape shape, NSize size, NColor color) => new NSymbol();
	}
}
