// Stand-in for Xamarin.Mac (AppKit): menus and menu items, written from what GalroVex calls; a menu shows nothing, its items keep what is set and raise Activated when performed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem>();

		public NSMenu() { }
		public NSMenu(string title) { Title = title; }

		public string Title { get; set; } = "";
		public NSMenuItem[] Items => items.ToArray();
		public nint Count => items.Count;

		public NSMenuItem ItemAt(nint index) => index >= 0 && index < items.Count ? items[(int)index] : null;
		public NSMenuItem ItemWithTitle(string title) => items.Find(i => i.Title == title);

		public void AddItem(NSMenuItem newItem)
		{
			items.Add(newItem);
			newItem.Menu = this;
		}

		public void PerformActionForItem(nint index) => items[(int)index].Activate();

		/// <summary>
		/// Prints the visible titles and, instead of waiting for a click as AppKit does, activates
		/// the item named by the next MenuAnswers entry. With nothing queued it returns true
		/// without activating anything.
		/// </summary>
		public bool PopUpMenu(NSMenuItem item, CGPoint location, NSView view)
		{
			StandIn.Show("menu: " + string.Join(" | ", items.Where(i => !i.Hidden && !i.IsSeparatorItem).Select(i => i.Title)));
			if (StandIn.MenuAnswers.Count == 0) return true;
			NSMenu m = this;
			foreach (string t in StandIn.MenuAnswers.Dequeue().Split(" > ")) { item = m?.ItemWithTitle(t); m = item?.Submenu; }
			item?.Activate();
			return item != null;
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem() { }
		public NSMenuItem(string title) { Title = title; }

		public static NSMenuItem SeparatorItem => new NSMenuItem { IsSeparatorItem = true };

		public event EventHandler Activated;
		public string Title { get; set; } = "";
		public nint Tag { get; set; }
		public bool Hidden { get; set; }
		public bool Enabled { get; set; } = true;
		public NSCellStateValue State { get; set; }
		public string ToolTip { get; set; }
		public NSMenu Submenu { get; set; }
		public bool IsSeparatorItem { get; private set; }
		public NSMenu Menu { get; internal set; }

		public string KeyEquivalent { get; set; } = "";
		// The nib's action: without an Activated handler, the item sends this selector to its target.
		internal string Action;
		internal NSObject Target;

		internal void Activate()
		{
			if (Activated != null) Activated(this, EventArgs.Empty);
			else Target?.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == Action)?.Invoke(Target, new object[] { this });
		}
	}
}
