// Stand-in for Xamarin.Mac (ObjCRuntime): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace ObjCRuntime
{
	public class Selector
	{
		public string Name { get; }
		public Selector(string name) { Name = name; }
		public override string ToString() => Name;
	}
}
