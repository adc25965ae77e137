// Stand-in for Nevron Open Vision: application set-up, licence, nodes, events, collections and data binding, written from what GalroVex calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Nevron.Nov.Dom;

namespace Nevron.Nov
{
	public delegate void Function<T>(T arg);
	public abstract class NModule { }
	public static class NApplication
	{
		public static Globalization.NCultureInfo CurrentUICulture { get; set; }
		internal static readonly List<NModule> Modules = new List<NModule>();
	}
	public class NLicense
	{
		public NLicense(string key) { }
	}
	public class NLicenseManager
	{
		public static readonly NLicenseManager Instance = new NLicenseManager();
		/// <summary>
		/// The licence is ignored here, while Nevron's SetLicense applies it.
		/// </summary>
		public void SetLicense(NLicense license) { }
	}
	public class NUri
	{
		public NUri(string uri) { }
	}
}

namespace Nevron.Nov.Globalization
{
	public class NCultureInfo
	{
		/// <summary>
		/// The culture name is ignored, so every name gives the same empty culture.
		/// </summary>
		public static NCultureInfo GetCultureInfo(string name) => new NCultureInfo();
	}
	public class NLocalizationDictionary
	{
		public static readonly NLocalizationDictionary Instance = new NLocalizationDictionary();
		/// <summary>
		/// This stub reads nothing from the stream, unlike Nevron, which loads the dictionary's
		/// translations from it.
		/// </summary>
		public void LoadFromStream(Stream stream) { }
	}
}

namespace Nevron.Nov.IO
{
	public static class NFile
	{
		public static Stream OpenRead(string path) => File.OpenRead(path);
	}
}

namespace Nevron.Nov.Mac
{
	public static class NNovApplicationInstaller
	{
		/// <summary>
		/// This stub only records the modules, while Nevron's installer also sets up the Mac
		/// application to run Nevron widgets.
		/// </summary>
		public static void Install(NModule[] modules) { NApplication.Modules.AddRange(modules); }
	}
	public class NNovWidgetHost : AppKit.NSView
	{
		/// <summary>
		/// The widget is only stored here; Nevron's host also displays it.
		/// </summary>
		public NNovWidgetHost(UI.NWidget widget) { Widget = widget; }
		public UI.NWidget Widget { get; }
	}
}

namespace Nevron.Nov.DataStructures
{
	public class NList<T> : List<T> { }
}

namespace Nevron.Nov.Dom
{
	public class NNode
	{
		public NNode Parent { get; internal set; }
		internal object BoundItem;
		public event Function<NEventArgs> Changed;
		internal virtual void OnChanged(NEventArgs args)
		{
			args.TargetNode ??= this;
			args.CurrentTargetNode = this;
			Changed?.Invoke(args);
			Parent?.OnChanged(args);
		}
		public virtual NNode DeepClone()
		{
			NNode clone = (NNode)MemberwiseClone();
			clone.Parent = null;
			clone.Changed = null;
			return clone;
		}
	}

	public class NNodeCollection<T> : IEnumerable<T> where T : NNode
	{
		readonly List<T> items = new List<T>();
		readonly NNode owner;
		public NNodeCollection(NNode owner) { this.owner = owner; }
		public int Count => items.Count;
		public T this[int index] => items[index];
		public void Add(T node) => Insert(items.Count, node);
		public void Insert(int index, T node)
		{
			items.Insert(index, node);
			node.Parent = owner;
			owner?.OnChanged(new NInsertChildEventArgs(node));
		}
		public void Clear()
		{
			items.ForEach(n => n.Parent = null);
			items.Clear();
			owner?.OnChanged(new NEventArgs());
		}
		public int IndexOf(T node) => items.IndexOf(node);
		internal void CopyFrom(NNodeCollection<T> source)
		{
			foreach (T n in source.items) { T c = (T)n.DeepClone(); items.Add(c); c.Parent = owner; }
		}
		public void SetDataBinding(NDataBinding binding) { binding.Target = this; }
		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
	}

	public class NEventArgs : EventArgs
	{
		public NNode TargetNode { get; internal set; }
		public NNode CurrentTargetNode { get; internal set; }
		public object Event { get; internal set; }
	}
	public class NInsertChildEventArgs : NEventArgs
	{
		public NInsertChildEventArgs(NNode child) { }
	}
	public class NValueChangeEventArgs : NEventArgs
	{
		public NValueChangeEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; }
		public object NewValue { get; }
	}
	public class NProperty
	{
		public NProperty(string name) { }
	}
	public class NSchema
	{
		public static NSchema Create(Type type, NSchema baseSchema) => new NSchema();
	}

	public abstract class NDataBinding
	{
		internal object Target;
	}
	public class NCreateItemNodeEventArgs<TNode, TItem> : NEventArgs
	{
		public NCreateItemNodeEventArgs(TItem item) { Item = item; }
		public TItem Item { get; }
		public TNode Node { get; set; }
	}
	public class NNodeCollectionDataBinding<TCollection, TNode, TItem> : NDataBinding where TCollection : NNodeCollection<TNode> where TNode : NNode
	{
		public DataStructures.NList<TItem> DataSource { get; set; }
		public event Function<NCreateItemNodeEventArgs<TNode, TItem>> CreateItemNode;
		public void RebuildTarget()
		{
			TCollection target = (TCollection)Target;
			target.Clear();
			if (DataSource == null) return;
			foreach (TItem item in DataSource)
			{
				var args = new NCreateItemNodeEventArgs<TNode, TItem>(item);
				CreateItemNode?.Invoke(args);
				if (args.Node == null) continue;
				args.Node.BoundItem = item;
				target.Add(args.Node);
			}
		}
		public static TItem GetDataBoundItem(TNode node) => node?.BoundItem is TItem item ? item : default;
	}
}
