// Stand-in for Nevron Open Vision text formats: RTF, HTML and plain text are read to paragraphs of plain text and written as minimal documents of that text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Nevron.Nov.Text.Formats
{
	public enum ENDocumentSaveTarget { InlineStyleSheetAndAttributes }
	public class NTextLoadSettings { }
	public class NTextSaveSettings
	{
		public ENDocumentSaveTarget DocumentTarget { get; set; }
	}

	/// <summary>
	/// These formats keep only paragraph text, unlike Nevron's formats, which also load and save
	/// fonts, styles, colours and images.
	/// </summary>
	public abstract class NTextFormat
	{
		internal abstract List<string> Parse(string text);
		internal abstract string Write(NRichTextDocument document);
		internal static NTextFormat FromFileName(string file)
		{
			string ext = System.IO.Path.GetExtension(file ?? "").ToLowerInvariant();
			return ext == ".txt" ? new NTxtTextFormat() : ext == ".htm" || ext == ".html" ? new NHtmlTextFormat() : new NRtfTextFormat();
		}
		internal static List<string> Read(byte[] data, NTextFormat format, string file)
		{
			string text;
			try { text = new UTF8Encoding(false, true).GetString(data); } catch (ArgumentException) { text = Encoding.Latin1.GetString(data); }
			text = text.TrimStart('\uFEFF');
			if (format == null)
			{
				format = FromFileName(file);
				if (text.TrimStart().StartsWith("{\\rtf")) format = new NRtfTextFormat();
				else if (format is NRtfTextFormat) format = new NTxtTextFormat();
			}
			List<string> paragraphs = format.Parse(text);
			if (paragraphs.Count > 1 && paragraphs[^1].Length == 0) paragraphs.RemoveAt(paragraphs.Count - 1);
			return paragraphs;
		}
		internal static IEnumerable<string> Paragraphs(NRichTextDocument document) => document.Paragraphs().Select(p => p.Text);
	}

	public class NTxtTextFormat : NTextFormat
	{
		internal override List<string> Parse(string text) => text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').ToList();
		internal override string Write(NRichTextDocument document) => string.Join(Environment.NewLine, Paragraphs(document));
	}

	public class NHtmlTextFormat : NTextFormat
	{
		internal override List<string> Parse(string text)
		{
			const RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			string s = Regex.Replace(text, @"<(head|script|style)\b.*?</\1\s*>", "", o);
			s = Regex.Replace(s, @"\s+", " ");
			s = Regex.Replace(s, @"<br\s*/?>|</(p|div|h[1-6]|li|tr)\s*>", "\n", o);
			s = WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", ""));
			return s.Split('\n').Select(l => l.Trim()).ToList();
		}
		internal override string Write(NRichTextDocument document) =>
			"<html><head><meta charset=\"utf-8\"></head><body>\n" + string.Concat(Paragraphs(document).Select(p => "<p>" + WebUtility.HtmlEncode(p).Replace("\n", "<br>") + "</p>\n")) + "</body></html>\n";
	}

	public class NRtfTextFormat : NTextFormat
	{
		static readonly string[] Destinations = { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "headerl", "headerr", "footerl", "footerr", "listtable", "listoverridetable", "rsidtbl", "generator", "object", "themedata", "colorschememapping", "latentstyles", "datastore", "xmlnstbl" };
		static readonly Dictionary<string, string> Symbols = new Dictionary<string, string> { { "par", "\n" }, { "line", "\u2028" }, { "tab", "\t" }, { "emdash", "\u2014" }, { "endash", "\u2013" }, { "bullet", "\u2022" }, { "lquote", "\u2018" }, { "rquote", "\u2019" }, { "ldblquote", "\u201C" }, { "rdblquote", "\u201D" } };
		static Encoding Ansi { get { try { return Encoding.GetEncoding(1252); } catch (Exception) { return Encoding.Latin1; } } }

		internal override List<string> Parse(string rtf)
		{
			if (!rtf.TrimStart().StartsWith("{\\rtf")) throw new FormatException("The file is not in RTF format.");
			StringBuilder sb = new StringBuilder();
			Stack<(bool, int)> groups = new Stack<(bool, int)>();
			bool skip = false;
			int uc = 1, pending = 0;
			for (int i = 0; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '{') { groups.Push((skip, uc)); continue; }
				if (c == '}') { if (groups.Count > 0) (skip, uc) = groups.Pop(); continue; }
				if (c == '\r' || c == '\n') continue;
				string add = c.ToString();
				if (c == '\\' && i + 1 < rtf.Length)
				{
					c = rtf[++i];
					if (c == '*') { skip = true; continue; }
					if (c == '\'' && i + 2 < rtf.Length)
					{
						add = byte.TryParse(rtf.AsSpan(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out byte b) ? Ansi.GetString(new[] { b }) : "";
						i += 2;
					}
					else if (!char.IsLetter(c)) add = c == '\r' || c == '\n' ? "\n" : c == '~' ? "\u00A0" : c.ToString();
					else
					{
						int start = i;
						while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
						string word = rtf.Substring(start, i - start);
						int ps = i;
						if (i < rtf.Length && rtf[i] == '-') i++;
						while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
						int.TryParse(rtf.Substring(ps, i - ps), out int param);
						if (i >= rtf.Length || rtf[i] != ' ') i--;
						if (Destinations.Contains(word)) skip = true;
						if (word == "uc") uc = param;
						if (skip) continue;
						if (word == "u") { sb.Append((char)(param < 0 ? param + 65536 : param)); pending = uc; continue; }
						if (!Symbols.TryGetValue(word, out add)) continue;
					}
				}
				if (skip) continue;
				if (pending > 0) { pending--; continue; }
				sb.Append(add);
			}
			return sb.ToString().Split('\n').Select(p => p.Replace('\u2028', '\n')).ToList();
		}

		internal override string Write(NRichTextDocument document)
		{
			StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 " + (document.FontName ?? "Helvetica") + ";}}\n");
			foreach (string p in Paragraphs(document))
			{
				foreach (char c in p)
					sb.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c == '\t' ? "\\tab " : c == '\n' ? "\\line " : c > 127 ? "\\u" + (short)c + "?" : c.ToString());
				sb.Append("\\par\n");
			}
			return sb.Append("}\n").ToString();
		}
	}
}
