// Stand-in for Nevron Open Vision widgets, input events, commands and command-bar builders; widgets keep their state, nothing is drawn.
using System;
using System.Collections.Generic;
using Nevron.Nov.DataStructures;
using Nevron.Nov.Dom;
using Nevron.Nov.Graphics;
using Nevron.Nov.Layout;

namespace Nevron.Nov.Layout
{
	public enum ENHorizontalPlacement { Left = 1 }
	public enum ENVerticalPlacement { Top = 1 }
	public enum ENHVDirection { TopToBottom = 1 }
	public class NStackPanel : UI.NWidget
	{
		public NStackPanel() { Children = new NNodeCollection<UI.NWidget>(this); }
		public NNodeCollection<UI.NWidget> Children { get; }
		public double VerticalSpacing { get; set; }
		public ENHVDirection Direction { get; set; }
		public void Add(UI.NWidget widget) => Children.Add(widget);
	}
}

namespace Nevron.Nov.UI
{
	public enum ENVisibility { Visible, Hidden, Collapsed }
	public enum ENModifierKeys { Shift = 1, Control = 2 }
	public enum ENKeyCode { Escape = 27, F1 = 112, F3 = 114, F7 = 118, F11 = 122, C = 145, F = 148, I = 151, N = 156, X = 166 }
	public enum ENSymbolContentRelation { Near }

	public struct NKey
	{
		public ENKeyCode Code { get; }
		public override string ToString() => Code.ToString();
	}
	public static class NKeyboard
	{
		public static bool CommandPressed { get; set; }
		public static bool CtrlPressed { get; set; }
		public static bool AltPressed { get; set; }
	}
	public class NKeyEventArgs : NEventArgs
	{
		public NKeyEventArgs(NKey key) { Key = key; }
		public NKey Key { get; }
	}
	public class NMouseButtonEventArgs : NEventArgs { }
	public class NMouseTargetChangeEventArgs : NEventArgs
	{
		public NNode NewTarget { get; }
	}
	public class NMouseOverChangeEventArgs : NMouseTargetChangeEventArgs { }
	public class NSelectEventArgs<T> : NEventArgs
	{
		public NSelectEventArgs(T item) { Item = item; }
		public T Item { get; }
	}

	public class NTooltip
	{
		/// <summary>
		/// The content is dropped in this stub, unlike Nevron, where the tooltip keeps it and shows
		/// it on hover.
		/// </summary>
		public NTooltip(object content) { }
	}
	public class NBorder
	{
		public NStroke OuterStroke { get; set; }
		public NStroke InnerStroke { get; set; }
	}
	public class NPrintDialog { }

	public class NWidget : NNode
	{
		public event Function<NKeyEventArgs> KeyDown;
		public event Function<NKeyEventArgs> KeyUp;
		public event Function<NMouseButtonEventArgs> MouseDown;
		public event Function<NMouseButtonEventArgs> MouseUp;
		public event Function<NMouseOverChangeEventArgs> MouseIn;
		public NFont Font { get; set; }
		public NFill BackgroundFill { get; set; }
		public NSize Size { get; set; }
		public NPoint Location { get; set; }
		public NMargins Padding { get; set; }
		public NBorder Border { get; set; }
		public ENHorizontalPlacement HorizontalPlacement { get; set; }
		public ENVerticalPlacement VerticalPlacement { get; set; }
		public ENVisibility Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool TabStop { get; set; }
		public NTooltip Tooltip { get; set; }
	}
	public class NRuler : NWidget { }
	public class NLabel : NWidget
	{
		public string Text { get; set; }
	}

	public class NButton : NWidget
	{
		public NButton() { }
		/// <summary>
		/// The text is ignored in this stub, unlike Nevron, where NButton(string) shows it as the
		/// button's label.
		/// </summary>
		public NButton(string text) { }
		public event Function<NEventArgs> Click;
		public static NButton CreateImageAndText(NImage image, string text) => new NButton(text);
	}
	public class NRibbonButton : NButton { }
	public class NSymbolBox : NWidget
	{
		public NSymbol Symbol { get; set; }
	}
	public class NSymbolButton : NButton
	{
		public NSymbolButton(string text) : base(text) { }
		public NSymbolBox SymbolBox { get; } = new NSymbolBox();
		public ENSymbolContentRelation SymbolContentRelation { get; set; }
		public double Spacing { get; set; }
	}

	public class NListBoxItem : NWidget
	{
		public NListBoxItem(string text) { Text = text; }
		public string Text { get; set; }
		public NListBox OwnerListBox => Parent as NListBox;
	}
	public class NListBoxItemCollection : NNodeCollection<NListBoxItem>
	{
		public NListBoxItemCollection(NListBox owner) : base(owner) { }
	}
	public class NListBoxSelection
	{
		readonly NListBox owner;
		NListBoxItem selected;
		internal NListBoxSelection(NListBox owner) { this.owner = owner; }
		public NListBoxItem FirstSelected => selected != null && selected.OwnerListBox == owner ? selected : null;
		public event Function<NSelectEventArgs<NListBoxItem>> Selected;
		public void SingleSelect(NListBoxItem item)
		{
			selected = item;
			if (item != null) Selected?.Invoke(new NSelectEventArgs<NListBoxItem>(item));
		}
	}
	public class NListBox : NWidget
	{
		public NListBox() { Items = new NListBoxItemCollection(this); Selection = new NListBoxSelection(this); }
		public NListBoxItemCollection Items { get; }
		public NListBoxSelection Selection { get; }
	}

	public class NComboBoxItem : NWidget
	{
		public NComboBoxItem(string text) { Text = text; }
		public string Text { get; set; }
	}
	public class NFontNameComboBox : NWidget
	{
		public NFontNameComboBox()
		{
			// This stub uses a fixed list of seven names, unlike Nevron, which fills the box from
			// the installed fonts.
			foreach (string name in new[] { "Arial", "Courier New", "Georgia", "Helvetica", "Lucida Grande", "Times New Roman", "Verdana" }) Items.Add(new NComboBoxItem(name));
		}
		public NList<NComboBoxItem> Items { get; } = new NList<NComboBoxItem>();
		public int SelectedIndex { get; set; } = -1;
		public string FontName
		{
			get => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex].Text : null;
			set
			{
				SelectedIndex = Items.FindIndex(i => i.Text == value);
				if (SelectedIndex < 0 && !string.IsNullOrEmpty(value)) { Items.Add(new NComboBoxItem(value)); SelectedIndex = Items.Count - 1; }
			}
		}
	}
	public class NFontNameThumbnailComboBox : NFontNameComboBox { }
	public class NColorBox : NWidget
	{
		public NColor SelectedColor { get; set; }
	}
	public class NCalendar : NWidget
	{
		DateTime selected = DateTime.Today;
		public DateTime CurrentDate => selected;
		public event Function<NValueChangeEventArgs> SelectedDateChanged;
		// What a click on a day sets: the selected date, which raises SelectedDateChanged.
		public DateTime SelectedDate
		{
			get => selected;
			set
			{
				object old = selected;
				selected = value;
				SelectedDateChanged?.Invoke(new NValueChangeEventArgs(old, value));
			}
		}
	}

	public class NShortcut
	{
		/// <summary>
		/// Key, modifiers and the global flag are all ignored here, so no shortcut ever fires.
		/// </summary>
		public NShortcut(ENKeyCode key, ENModifierKeys modifiers, bool global = false) { }
	}
	public class NCommand
	{
		/// <summary>
		/// Every argument is ignored and each call makes a new, empty command, so commands match
		/// only by reference; in Nevron a command keeps its name, text and shortcut.
		/// </summary>
		public static NCommand Create(Type widgetType, string name, string text, NShortcut shortcut = null) => new NCommand();
		public static readonly NCommand UndoCommand = Create(typeof(NButton), "Undo", "Undo");
		public static readonly NCommand RedoCommand = Create(typeof(NButton), "Redo", "Redo");
	}
	public abstract class NCommandAction : NNode
	{
		public abstract NCommand GetCommand();
		public abstract void Execute(NNode target, object parameter);
	}
	public class NCommander
	{
		readonly List<NCommandAction> actions = new List<NCommandAction>();
		public void Add(NCommandAction action) => actions.Add(action);
		public bool Remove(NCommandAction action) => actions.Remove(action);
		public NCommandAction GetCommandAction(NCommand command) => actions.Find(a => a.GetCommand() == command);
	}

	public class NCommandBarItemCollection : NNodeCollection<NWidget>
	{
		public NCommandBarItemCollection(NNode owner) : base(owner) { }
	}
	public class NToolBar : NWidget
	{
		public NToolBar(string text) { Items = new NCommandBarItemCollection(this); }
		public NCommandBarItemCollection Items { get; }
	}
	public abstract class NCommandBarBuilder
	{
		protected NCommandBarBuilder(string name) { Name = name; }
		public string Name { get; }
	}
	public class NMenuDropDownBuilder : NCommandBarBuilder
	{
		public NMenuDropDownBuilder(string name) : base(name) { }
	}
	public class NToolBarBuilder : NCommandBarBuilder
	{
		public NToolBarBuilder(string name) : base(name) { }
		protected virtual void AddItems(NCommandBarItemCollection items) { }
		/// <summary>
		/// Image and command are ignored in this stub, unlike Nevron, whose builder makes a button
		/// bound to the command and showing the image.
		/// </summary>
		protected virtual NButton CreateButton(NImage image, NCommand command) => new NButton();
		protected virtual NWidget CreateCommandBarSeparator() => new NWidget();
		protected virtual NWidget CreateFontNameComboBox(NCommand command) => new NFontNameComboBox();
		protected virtual NWidget CreateFontSizeComboBox(NCommand command) => new NWidget();
		public NToolBar CreateToolBar()
		{
			NToolBar bar = new NToolBar(Name);
			AddItems(bar.Items);
			return bar;
		}
	}
	public class NCommandBarBuilderCollection<T> : List<T> where T : NCommandBarBuilder
	{
		public void Remove(string name) => RemoveAll(b => b.Name == name);
	}
}
