// Stand-in for Nevron Open Vision rich text: a document keeps its text as sections of paragraphs of inlines, with formatting values kept but not rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nevron.Nov.Dom;
using Nevron.Nov.Graphics;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.UI;

namespace Nevron.Nov.Text
{
	public enum ENAlign { Left, Justify = 3 }
	public enum ENTextLayout { Normal, Web, Print, WrapText, CIPLayout, Direct }
	public enum ENSearchDirection { Forward, Backward }
	public enum ENCaretMoveDirection { DocumentStart, DocumentEnd }

	public class NTextModule : NModule
	{
		public static readonly NTextModule Instance = new NTextModule();
	}

	public class NFindSettings
	{
		public string FindWhat { get; set; }
		public ENSearchDirection SearchDirection { get; set; }
	}

	public class NTextElement : NNode
	{
		public static readonly NProperty HighlightFillProperty = new NProperty("HighlightFill");
		public string FontName { get; set; }
		public double FontSize { get; set; }
		public NFill BackgroundFill { get; set; }
		/// <summary>
		/// Does nothing in this stub, so the property keeps its local value; in Nevron, clearing a
		/// local value makes the node fall back to its default or inherited value.
		/// </summary>
		public void ClearLocalValue(NProperty property) { }
	}
	public class NRangeTextElement : NTextElement { }
	public class NInline : NRangeTextElement
	{
		public string Text { get; set; } = "";
	}
	public class NTextInline : NInline
	{
		public NTextInline(string text) { Text = text ?? ""; }
	}

	public class NBlock : NRangeTextElement
	{
		public ENAlign HorizontalAlignment { get; set; }
		internal virtual IEnumerable<NRangeTextElement> Children => Enumerable.Empty<NRangeTextElement>();
		internal IEnumerable<NParagraph> Paragraphs()
		{
			foreach (NRangeTextElement child in Children)
			{
				if (child is NParagraph p) yield return p;
				else if (child is NBlock b) foreach (NParagraph q in b.Paragraphs()) yield return q;
			}
		}
		public void VisitRanges(Function<NRangeTextElement> visitor)
		{
			foreach (NRangeTextElement child in Children.ToList())
			{
				visitor(child);
				(child as NBlock)?.VisitRanges(visitor);
			}
		}
	}
	public class NParagraph : NBlock
	{
		public NParagraph() { Inlines = new NNodeCollection<NInline>(this); }
		public NParagraph(string text) : this() { if (!string.IsNullOrEmpty(text)) Inlines.Add(new NTextInline(text)); }
		public NNodeCollection<NInline> Inlines { get; private set; }
		public string Text => string.Concat(Inlines.Select(i => i.Text));
		internal override IEnumerable<NRangeTextElement> Children => Inlines;
		public override NNode DeepClone()
		{
			NParagraph c = (NParagraph)base.DeepClone();
			c.Inlines = new NNodeCollection<NInline>(c);
			c.Inlines.CopyFrom(Inlines);
			return c;
		}
	}
	public class NSection : NBlock
	{
		public NSection() { Blocks = new NNodeCollection<NBlock>(this); }
		public NNodeCollection<NBlock> Blocks { get; private set; }
		internal override IEnumerable<NRangeTextElement> Children => Blocks;
		public override NNode DeepClone()
		{
			NSection c = (NSection)base.DeepClone();
			c.Blocks = new NNodeCollection<NBlock>(c);
			c.Blocks.CopyFrom(Blocks);
			return c;
		}
	}

	public class NRichTextDocument : NBlock
	{
		bool modified;
		internal bool Loading;
		public NRichTextDocument()
		{
			Sections = new NNodeCollection<NSection>(this);
			Selection = new NSelection(this);
			Sections.Add(new NSection());
			modified = false;
		}
		public NRichTextDocument Content => this;
		public NNodeCollection<NSection> Sections { get; }
		public NSelection Selection { get; }
		public ENTextLayout Layout { get; set; }
		public double ZoomFactor { get; set; } = 1;
		public event Function<NEventArgs> ModifiedChanged;
		public bool Modified
		{
			get => modified;
			set { if (modified != value) { modified = value; ModifiedChanged?.Invoke(new NEventArgs { TargetNode = this, CurrentTargetNode = this }); } }
		}
		internal override IEnumerable<NRangeTextElement> Children => Sections;
		internal override void OnChanged(NEventArgs args)
		{
			if (Loading) return;
			Modified = true;
			base.OnChanged(args);
		}
		internal string GetText() => string.Join("\n", Paragraphs().Select(p => p.Text));
		public NRangeI Range => new NRangeI(0, GetText().Length);
		/// <summary>
		/// Ignores both arguments and scrolls nothing, unlike Nevron, which scrolls the content by
		/// the given distance in that direction.
		/// </summary>
		public void ScrollInDirection(ENCompassDirection direction, double distance) { }
		public bool FindNext(NFindSettings settings, ref NRangeI range)
		{
			string text = GetText(), what = settings.FindWhat;
			if (string.IsNullOrEmpty(what)) return false;
			int i;
			if (settings.SearchDirection == ENSearchDirection.Forward)
				i = range.End > text.Length ? -1 : text.IndexOf(what, range.End, StringComparison.OrdinalIgnoreCase);
			else
			{
				int end = range.Begin == 0 && range.End == 0 ? text.Length : range.Begin;
				i = end - what.Length < 0 ? -1 : text.LastIndexOf(what, end - 1, end, StringComparison.OrdinalIgnoreCase);
			}
			if (i < 0) return false;
			range = new NRangeI(i, i + what.Length);
			return true;
		}
		internal void SetParagraphs(IEnumerable<string> paragraphs)
		{
			Loading = true;
			Sections.Clear();
			NSection section = new NSection();
			foreach (string p in paragraphs) section.Blocks.Add(new NParagraph(p));
			if (section.Blocks.Count == 0) section.Blocks.Add(new NParagraph());
			Sections.Add(section);
			Loading = false;
			Selection.SelectRange(NRangeI.Zero);
			Modified = false;
		}
		// Each inline with its start in the text that GetText returns.
		internal List<(NInline inline, int start, NParagraph para)> Spans()
		{
			var spans = new List<(NInline, int, NParagraph)>();
			int pos = 0;
			foreach (NParagraph p in Paragraphs())
			{
				foreach (NInline i in p.Inlines) { spans.Add((i, pos, p)); pos += i.Text.Length; }
				if (p.Inlines.Count == 0) spans.Add((null, pos, p));
				pos++;
			}
			return spans;
		}
	}

	public class NSelection
	{
		readonly NRichTextDocument doc;
		NRangeI range;
		internal NSelection(NRichTextDocument doc) { this.doc = doc; }
		public int Position { get; private set; }
		public NInline CaretInline
		{
			get
			{
				var spans = doc.Spans().Where(s => s.inline != null).ToList();
				return spans.LastOrDefault(s => s.start <= Position).inline ?? spans.FirstOrDefault().inline;
			}
		}
		public NRangeI SelectedRange => new NRangeI(Math.Min(range.Begin, range.End), Math.Max(range.Begin, range.End));
		public void SelectRange(NRangeI r) { range = r; Position = r.End; }
		public void SelectAll() => SelectRange(doc.Range);
		public void DeselectAll() => SelectRange(new NRangeI(Position, Position));
		public void MoveCaretTo(int position, bool extend)
		{
			Position = position;
			if (!extend) range = new NRangeI(position, position);
		}
		public void MoveCaret(ENCaretMoveDirection direction, bool extend) => MoveCaretTo(direction == ENCaretMoveDirection.DocumentStart ? 0 : doc.Range.End, extend);
		public string GetSelectedText()
		{
			string text = doc.GetText();
			int b = Math.Clamp(Math.Min(range.Begin, range.End), 0, text.Length), e = Math.Clamp(Math.Max(range.Begin, range.End), 0, text.Length);
			return text.Substring(b, e - b);
		}
		IEnumerable<NInline> SelectedInlines()
		{
			int b = Math.Min(range.Begin, range.End), e = Math.Max(range.Begin, range.End);
			return doc.Spans().Where(s => s.inline != null && s.start < e && s.start + s.inline.Text.Length > b).Select(s => s.inline).ToList();
		}
		/// <summary>
		/// Both fill setters have empty bodies, so selected inlines keep their highlight and text
		/// fill; Nevron applies the fill to each selected inline, as the font setters below do
		/// here.
		/// </summary>
		public void SetHighlightFillToSelectedInlines(NFill fill) { }
		public void SetFillToSelectedInlines(NFill fill) { }
		public void SetFontNameToSelectedInlines(string name) { foreach (NInline i in SelectedInlines()) i.FontName = name; }
		public void SetFontSizeToSelectedInlines(double size) { foreach (NInline i in SelectedInlines()) i.FontSize = size; }
		public void Copy()
		{
			AppKit.NSPasteboard.GeneralPasteboard.ClearContents();
			AppKit.NSPasteboard.GeneralPasteboard.WriteObjects(new Foundation.NSObject[] { (Foundation.NSString)GetSelectedText() });
		}
		public void Delete()
		{
			NRangeI r = SelectedRange;
			foreach (var span in doc.Spans().Where(sp => sp.inline != null))
			{
				int from = Math.Max(r.Begin, span.start) - span.start, to = Math.Min(r.End, span.start + span.inline.Text.Length) - span.start;
				if (to > from) span.inline.Text = span.inline.Text.Remove(from, to - from);
			}
			MoveCaretTo(r.Begin, false);
			doc.OnChanged(new NEventArgs());
		}
		public void Paste()
		{
			string clipboard = AppKit.NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text");
			if (string.IsNullOrEmpty(clipboard)) return;
			if (SelectedRange.End > SelectedRange.Begin) Delete();
			var span = doc.Spans().LastOrDefault(s => s.start <= Position);
			if (span.para == null) InsertBlock(new NParagraph(clipboard));
			else if (span.inline == null) span.para.Inlines.Add(new NTextInline(clipboard));
			else
			{
				int at = Math.Clamp(Position - span.start, 0, span.inline.Text.Length), index = span.para.Inlines.IndexOf(span.inline);
				if (at < span.inline.Text.Length)
				{
					NInline rest = (NInline)span.inline.DeepClone();
					rest.Text = span.inline.Text.Substring(at);
					span.inline.Text = span.inline.Text.Substring(0, at);
					span.para.Inlines.Insert(index + 1, rest);
				}
				span.para.Inlines.Insert(index + 1, new NTextInline(clipboard));
			}
			Position += clipboard.Length;
			range = new NRangeI(Position, Position);
		}
		public void InsertBlock(NBlock block)
		{
			var span = doc.Spans().LastOrDefault(s => s.start <= Position);
			NSection section = span.para?.Parent as NSection;
			if (section == null) { if (doc.Sections.Count == 0) doc.Sections.Add(new NSection()); section = doc.Sections[0]; }
			int index = span.para == null ? section.Blocks.Count : section.Blocks.IndexOf(span.para) + (Position > doc.Spans().First(sp => sp.para == span.para).start ? 1 : 0);
			section.Blocks.Insert(Math.Max(index, 0), block);
		}
	}

	public class NRichTextView : NWidget
	{
		public NRichTextView()
		{
			Content = new NRichTextDocument { Parent = this };
			Content.Sections[0].Blocks.Add(new NParagraph());
			Content.Modified = false;
			Commander.Add(new ViewCommandAction(PrintCommand, Print));
		}
		class ViewCommandAction : NCommandAction
		{
			readonly NCommand command; readonly Action action;
			public ViewCommandAction(NCommand command, Action action) { this.command = command; this.action = action; }
			public override NCommand GetCommand() => command;
			public override void Execute(NNode target, object parameter) => action();
		}
		public NRichTextDocument Content { get; }
		public NRichTextDocument Document => Content;
		public NRichTextDocument EditingRoot => Content;
		public NSelection Selection => Content.Selection;
		public NRuler HRuler { get; } = new NRuler();
		public NRuler VRuler { get; } = new NRuler();
		public NCommander Commander { get; } = new NCommander();
		public bool ReadOnly { get; set; }
		public NFill ContentBackgroundFill { get; set; }
		public NFill TextFill { get; set; }
		/// <summary>
		/// Empty in this stub; Nevron scrolls the view so that the caret can be seen.
		/// </summary>
		public void EnsureCaretVisible() { }
		/// <summary>
		/// Prints nothing: it only adds a line naming the view's type to a shared list under a
		/// lock, and the overload taking a dialog does nothing at all, while Nevron prints the
		/// document.
		/// </summary>
		public void Print() { lock (AppKit.StandIn.Shown) AppKit.StandIn.Shown.Add("print: " + GetType().Name); }
		public void Print(NPrintDialog dialog) { }
		public void LoadNewDocument() => Content.SetParagraphs(new string[0]);
		public void LoadFromFile() => LoadNewDocument();
		public void LoadFromFile(string file) => LoadFromFile(file, null, (NTextLoadSettings)null);
		public void LoadFromFile(string file, bool notUsed) => LoadFromFile(file, null, (NTextLoadSettings)null);
		public void LoadFromFile(string file, NTextFormat format, bool notUsed) => LoadFromFile(file, format, (NTextLoadSettings)null);
		/// <summary>
		/// The settings argument is ignored, and SetParagraphs takes only strings, so any
		/// formatting in the file is lost; Nevron loads the file with its formatting.
		/// </summary>
		public void LoadFromFile(string file, NTextFormat format, NTextLoadSettings settings) => Content.SetParagraphs(NTextFormat.Read(File.ReadAllBytes(file), format, file));
		public void SaveToFile(string file) => SaveToFile(file, null, null);
		public void SaveToFile(string file, NTextFormat format) => SaveToFile(file, format, null);
		public void SaveToFile(string file, NTextFormat format, NTextSaveSettings settings) => File.WriteAllText(file, (format ?? NTextFormat.FromFileName(file)).Write(Content));

		static NCommand Cmd(string name) => NCommand.Create(typeof(NButton), name, name);
		public static readonly NCommand CopyCommand = Cmd("Copy"), PasteCommand = Cmd("Paste"), FindCommand = Cmd("Find"), PrintCommand = Cmd("Print"), SaveCommand = Cmd("Save");
		public static readonly NCommand FontFamilyCommand = Cmd("FontFamily"), FontSizeCommand = Cmd("FontSize"), ToggleBoldCommand = Cmd("ToggleBold"), ToggleItalicCommand = Cmd("ToggleItalic");
		public static readonly NCommand InsertImageCommand = Cmd("InsertImage"), ParagraphAlignLeftCommand = Cmd("ParagraphAlignLeft"), ParagraphAlignJustifyCommand = Cmd("ParagraphAlignJustify");
		public static readonly NCommand TextBackgroundFillCommand = Cmd("TextBackgroundFill"), TextForegroundFillCommand = Cmd("TextForegroundFill"), ZoomInCommand = Cmd("ZoomIn"), ZoomOutCommand = Cmd("ZoomOut");
	}
}

namespace Nevron.Nov.Text.Commands
{
	public abstract class NTextCommandAction : NCommandAction
	{
		protected static readonly NSchema NTextCommandActionSchema = NSchema.Create(typeof(NTextCommandAction), null);
	}
}

namespace Nevron.Nov.Text.UI
{
	public class NRichTextCommandBarBuilder
	{
		public NRichTextCommandBarBuilder()
		{
			foreach (string name in new[] { "File", "Edit", "View", "Insert", "Format", "Table" }) MenuDropDownBuilders.Add(new NMenuDropDownBuilder(name));
			foreach (string name in new[] { "Standard", "Font", "Paragraph", "Insert", "Block", "Table", "Mail Merge" }) ToolBarBuilders.Add(new NToolBarBuilder(name));
		}
		public NCommandBarBuilderCollection<NMenuDropDownBuilder> MenuDropDownBuilders { get; } = new NCommandBarBuilderCollection<NMenuDropDownBuilder>();
		public NCommandBarBuilderCollection<NToolBarBuilder> ToolBarBuilders { get; } = new NCommandBarBuilderCollection<NToolBarBuilder>();
		/// <summary>
		/// Only the tool bar builders are used and the menu drop-down builders are ignored, whereas
		/// Nevron also builds a menu bar from them.
		/// </summary>
		public NWidget CreateUI(NRichTextView view)
		{
			Layout.NStackPanel ui = new Layout.NStackPanel { Direction = Layout.ENHVDirection.TopToBottom };
			foreach (NToolBarBuilder builder in ToolBarBuilders) ui.Add(builder.CreateToolBar());
			ui.Add(view);
			return ui;
		}
	}
}
