/*
 * Draws the rubrics of the main window's rubric array as a hierarchy, one level at a time, and
 * lets the user go down into a node and back up. ddTag keeps the path: nNode is the depth, sNode
 * the names opened, and nHier the row opened at each level. DrawRect lays out rows from the slider
 * position and records each row's click areas in alHier, which MouseDown reads. Drill and Up
 * change ddTag and then scroll through Show, which moves the main window's slider.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// The rubric pane in hierarchy form: one level of ModDeclare.aHD at a time (path in ddTag).
	public class HierView : RepDisplayView
	{
		internal DrillDown ddTag;
		internal List<Hierarch> alHier = new List<Hierarch>();
		/// <summary>
		/// Area of the path line; it stays empty at the top level, where no path line is drawn.
		/// </summary>
		CGRect rUp;

		public HierView(CGRect rect) : base(rect)
		{
		}

		internal List<HierData> GetHierNodeList(DrillDown dd) => ModMain2.GetHierNodeList(dd);
		internal new int CalcWindowHeight() => (int)base.CalcWindowHeight();
		/// <summary>
		/// The slider belongs to the main window, so this view must sit in a MainWindow.
		/// </summary>
		protected override VisionSlider Sl => ((MainWindow)Window).sl2;
		protected override void Move(int v) => ((MainWindow)Window).Sliderchanged(this, v, new EventArgs());
		protected override int Last() => Nodes().Count - 1;
		protected override int Cols() => 1;
		/// <summary>
		/// Creates the DrillDown on first use and treats a null node list as empty.
		/// </summary>
		List<HierData> Nodes() => GetHierNodeList(ddTag ??= new DrillDown()) ?? new List<HierData>();

		public override void DrawRect(CGRect dirtyRect)
		{
			// Fonts are read on every draw: the font buttons change them without LoadFonts.
			LoadFonts();
			Clear();
			alHier.Clear();
			rUp = new CGRect();
			Rubric[] lr = Rubrics;
			if (lr == null || ModDeclare.aHD == null)
				return;
			List<HierData> l = Nodes();
			nfloat y = Frame.Height - 2;
			ModDeclare.nColumnOffset = 0;
			// The path line appears only below the top level; e.g. path A, B gives "A > B  ▴", and
			// clicking it goes up a level.
			if (ddTag.nNode > 0)
			{
				var f = new ModDeclare.MyFont();
				ModLoadSave.LoadFontSettings("Explorer Font", (nfloat)ModDeclare.nFontSize[1], ref f);
				var a = ModMain.SetColorFont(f);
				var s = (NSString)(string.Join(" > ", ddTag.sNode, 0, ddTag.nNode) + "  \u25b4");
				CGSize z = s.StringSize(a);
				rUp = new CGRect(4, y - z.Height, z.Width, z.Height);
				s.DrawInRect(rUp, a);
				y -= z.Height + 4;
			}
			// Drawing starts at the slider value (a negative value counts as 0) and stops when the
			// view runs out of room.
			for (int i = Math.Max(0, Sl.IntValue); i < l.Count && y > 0; i++)
			{
				HierData hd = l[i];
				// Nodes whose start index is not a valid rubric are skipped.
				if (hd.nStart < 0 || hd.nStart >= lr.Length || lr[hd.nStart] == null)
					continue;
				// nMkr is the node's index in the level, which Drill receives.
				var h = new Hierarch { nMkr = i, sOwner = lr[hd.nStart].lOrdRef };
				if (hd.aSubNode.Count > 0)
				{
					h.rDrill = new CGRect(4, y - lh, 12, lh);
					((NSString)"+").DrawInRect(h.rDrill, aPri);
				}
				// A node without a rubric of its own (nStart is then its first sub-rubric) shows only
				// its name.
				int d = 0;
				// d counts the filled node names of the rubric, up to 5; e.g. at the top level
				// (nNode 0) a rubric with two names gives d = 2 > 1, so only the node name is
				// drawn.
				while (d < 5 && !string.IsNullOrEmpty(lr[hd.nStart].sNode[d]))
					d++;
				if (d > ddTag.nNode + 1)
				{
					h.rRubric = new CGRect(18, y - lh, ((NSString)hd.sNode1).StringSize(aPri).Width, lh);
					((NSString)hd.sNode1).DrawInRect(h.rRubric, aPri);
					y -= lh;
				}
				else
				{
					y = Lay(lr[hd.nStart], hd.nStart, hd.sNode1.Length > 0 ? hd.sNode1 : hd.sDisplay, aPri, 18, Frame.Width - 4, y, true);
					h.rRubric = lc[lc.Count - 1].RLocation;
					h.rXRef = lr[hd.nStart].rXRef;
				}
				alHier.Add(h);
			}
		}

		// Opens node i of the level shown.
		void Drill(int i)
		{
			List<HierData> l = Nodes();
			// The path holds at most five levels, so no drilling happens past depth 4.
			if (ddTag.nNode > 4 || i < 0 || i >= l.Count || l[i].aSubNode.Count == 0)
				return;
			// Records the opened row so Up can scroll back to it.
			ddTag.nHier[ddTag.nNode] = i;
			ddTag.sNode[ddTag.nNode++] = l[i].sNode1;
			Show(0);
		}

		// Back to the parent level, scrolled to the node that was open.
		void Up()
		{
			if (ddTag == null || ddTag.nNode == 0)
				return;
			ddTag.sNode[--ddTag.nNode] = "";
			Show(ddTag.nHier[ddTag.nNode]);
		}

		void Show(int v)
		{
			VisionSlider s = Sl;
			// The slider range is the node count plus 10, mirrored into negative values.
			s.MaxValue = Nodes().Count + 10;
			s.sl.MinValue = -s.MaxValue;
			Move(v);
		}

		// Opens the first highlighted node with sub-nodes.
		internal void PnlExpNode_MouseDown(MainWindow mw)
		{
			// FindIndex gives -1 when no node matches, and Drill ignores that.
			Drill(Nodes().FindIndex(h => h.nStart >= 0 && h.nStart < mw.lRubric.Length && mw.lRubric[h.nStart].bHighlight && h.aSubNode.Count > 0));
		}

		public override void KeyDown(NSEvent theEvent)
		{
			// Right arrow (124) opens the highlighted node; left arrow (123) goes up a level.
			if (theEvent.KeyCode == 124)
				PnlExpNode_MouseDown((MainWindow)Window);
			else if (theEvent.KeyCode == 123)
				Up();
			else
				base.KeyDown(theEvent);
		}

		public override void MouseDown(NSEvent theEvent)
		{
			CGPoint p = Pt(theEvent);
			if (In(p, rUp))
			{
				Up();
				return;
			}
			foreach (Hierarch h in alHier)
			{
				if (In(p, h.rDrill))
				{
					Drill(h.nMkr);
					return;
				}
			}
			base.MouseDown(theEvent);
		}

		protected override void OpenMenu(CGPoint p)
		{
			var f = new RightClickHierMenu { owner = (MainWindow)Window, rb = Rubrics };
			f.PopUpMenu(f.ItemAt(0), p, this);
		}
	}
}
