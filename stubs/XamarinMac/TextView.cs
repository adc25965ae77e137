// Stand-in for Xamarin.Mac (AppKit): the text view and its text system, written from what GalroVex calls; text is kept as plain text and nothing is drawn.
using System;
using System.IO;
using System.Text.RegularExpressions;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSTextStorage : NSMutableAttributedString
	{
		public NSTextStorage() { }
		public NSTextStorage(string str) : base(str) { }
		internal void SetText(string s) => text = s ?? "";
		internal nfloat FontSize => TextMetric.FontSize(attributes);
		public void AddLayoutManager(NSLayoutManager obj) => obj.TextStorage = this;
		public void AddAttribute(NSString attributeName, NSObject value, NSRange range)
		{
			// Only a font is kept, for the whole text whatever the range; AppKit applies any
			// attribute over the given range.
			if (value is NSFont f && attributeName.Equals(NSStringAttributeKey.Font))
				(attributes ??= new NSStringAttributes()).Font = f;
		}
	}

	public class NSTextContainer : NSObject
	{
		public NSTextContainer(CGSize size) { Size = size; }
		public CGSize Size { get; set; }
		public nfloat LineFragmentPadding { get; set; } = 5;
	}

	public class NSLayoutManager : NSObject
	{
		public NSTextStorage TextStorage { get; internal set; }
		public void AddTextContainer(NSTextContainer container) { }
		public CGRect GetUsedRectForTextContainer(NSTextContainer container)
		{
			nfloat w = container.Size.Width - 2 * container.LineFragmentPadding;
			CGRect r = TextMetric.Bounds(TextStorage?.Value, TextStorage?.FontSize ?? 12, w);
			return new CGRect(0, 0, r.Width, container.Size.Height > 0 ? Math.Min(r.Height, container.Size.Height) : r.Height);
		}
		/// <summary>
		/// Gives the whole text whatever the rectangle, unlike AppKit, which gives only the glyphs
		/// laid out inside it.
		/// </summary>
		public NSRange GlyphRangeForBoundingRect(CGRect bounds, NSTextContainer container) => new NSRange(0, TextStorage?.Length ?? 0);
	}

	public class NSTextViewDelegate : NSObject
	{
		public virtual void TextDidBeginEditing(NSNotification notification) { }
	}

	public class NSText : NSView
	{
		public NSText() { }
		public NSText(CGRect frameRect) : base(frameRect) { }
		public virtual NSRange SelectedRange { get; set; }
	}

	public class NSTextView : NSText
	{
		public NSTextView() { }
		public NSTextView(CGRect frameRect) : base(frameRect) { }
		public NSTextStorage TextStorage { get; } = new NSTextStorage();
		public string Value { get => TextStorage.Value; set => TextStorage.SetText(value); }
		public bool Editable { get; set; } = true;
		public bool RichText { get; set; } = true;
		public NSColor BackgroundColor { get; set; } = NSColor.White;
		public void InsertText(NSObject insertString, NSRange replacementRange)
		{
			string s = Value, add = insertString is NSAttributedString a ? a.Value : insertString?.ToString() ?? "";
			int at = (int)Math.Min(Math.Max(0, (long)replacementRange.Location), s.Length);
			int len = (int)Math.Min(Math.Max(0, (long)replacementRange.Length), s.Length - at);
			Value = s.Remove(at, len).Insert(at, add);
			SelectedRange = new NSRange(at + add.Length, 0);
		}
		public void SetNeedsDisplay(CGRect rect, bool avoidAdditionalLayout) => NeedsDisplay = true;
		/// <summary>
		/// Reads only TXT.rtf as plain text with the RTF control words stripped, so formatting and
		/// attachments that AppKit would load are lost.
		/// </summary>
		public bool FromRtfdFile(string path)
		{
			if (Directory.Exists(path))
				path = Path.Combine(path, "TXT.rtf");
			if (!File.Exists(path))
				return false;
			string s = File.ReadAllText(path);
			if (s.StartsWith("{\\rtf"))
			{
				s = Regex.Replace(s, @"\{\\(\*|fonttbl|colortbl|stylesheet|info)([^{}]|\{[^{}]*\})*\}", "");
				s = Regex.Replace(Regex.Replace(s, @"\\\r?\n", "\\par "), @"(\\[a-zA-Z]+-?\d*)\r?\n", "$1 ").Replace("\r", "").Replace("\n", "");
				s = Regex.Replace(s, @"\\(par|line)\b ?", "\n");
				s = Regex.Replace(s, @"\\tab\b ?", "\t");
				s = Regex.Replace(s, @"\\'([0-9a-fA-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
				s = Regex.Replace(s, @"\\([{}\\])|\\[a-zA-Z]+-?\d* ?|[{}]", m => m.Groups[1].Value).Trim('\n');
			}
			Value = s;
			return true;
		}
	}
}
