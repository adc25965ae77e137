// Stand-in for Xamarin.Mac: reads the plain subset of Interface Builder's .xib that GalroVex's nibs use
// (Contents/Resources/<name>.xib), creates the objects, sets their attributes and outlets, calls AwakeFromNib.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CoreGraphics;

namespace Foundation
{
	public static class NibLoader
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly string[] skip = { "id", "customClass", "userLabel", "key", "systemMenu", "isSeparatorItem", "destination", "property" };

		public static List<NSObject> Load(string nibName, NSObject owner)
		{
			string path = Path.Combine(NSBundle.MainBundle.ResourcePath, nibName + ".xib");
			if (!File.Exists(path)) throw new FileNotFoundException("nib not found: " + path, path);
			var ids = new Dictionary<string, object> { ["-2"] = owner, ["-1"] = owner, ["-3"] = AppKit.NSApplication.SharedApplication };
			var created = new List<NSObject>();
			var links = new List<(object, XElement)>();
			var top = new List<NSObject>();
			// Every object is built and registered by id before any connection is made, so an
			// outlet or action may name an object listed after it.
			foreach (XElement e in XDocument.Load(path).Root.Element("objects").Elements())
			{
				string id = (string)e.Attribute("id");
				if (id == "-1" || id == "-3") continue;
				if (id == "-2") { if (e.Element("connections") != null) links.Add((owner, e.Element("connections"))); continue; }
				if (Build(e, ids, created, links) is NSObject o) top.Add(o);
			}
			foreach (var (obj, conns) in links)
			{
				foreach (XElement c in conns.Elements("outlet"))
					if (ids.TryGetValue((string)c.Attribute("destination") ?? "", out object dest)) SetMember(obj, (string)c.Attribute("property"), dest);
				// An action for the first responder ("-1") ends at the application, the last responder.
				foreach (XElement c in conns.Elements("action"))
					if (obj is AppKit.NSMenuItem item)
					{
						item.Action = (string)c.Attribute("selector");
						item.Target = (string)c.Attribute("target") == "-1" ? AppKit.NSApplication.SharedApplication : ids[(string)c.Attribute("target")] as NSObject;
					}
			}
			foreach (NSObject o in created) o.AwakeFromNib();
			owner?.AwakeFromNib();
			return top;
		}

		static object Build(XElement e, Dictionary<string, object> ids, List<NSObject> created, List<(object, XElement)> links)
		{
			object obj;
			if ((string)e.Attribute("isSeparatorItem") == "YES") obj = AppKit.NSMenuItem.SeparatorItem;
			else obj = Create(FindType((string)e.Attribute("customClass"), e.Name.LocalName));
			if (obj is NSObject n) created.Add(n);
			if (e.Attribute("id") != null) ids[(string)e.Attribute("id")] = obj;
			foreach (XAttribute a in e.Attributes())
				if (!skip.Contains(a.Name.LocalName)) SetMember(obj, a.Name.LocalName, a.Value, true);
			foreach (XElement c in e.Elements())
			{
				string name = c.Name.LocalName;
				if (name == "rect")
				{
					var r = new CGRect(Num(c, "x"), Num(c, "y"), Num(c, "width"), Num(c, "height"));
					if (!SetMember(obj, "Frame", r, true)) Call(obj, "SetFrame", r, true);
				}
				else if (name == "connections") links.Add((obj, c));
				else if (name == "subviews" || name == "items" || name == "tabViewItems" || name == "tableColumns")
				{
					foreach (XElement k in c.Elements())
					{
						object child = Build(k, ids, created, links);
						if (name == "subviews" && (obj is AppKit.NSScrollView || obj is AppKit.NSClipView && e.Parent?.Name.LocalName == "scrollView"))
							SetMember(obj is AppKit.NSClipView ? ids[(string)e.Parent.Attribute("id")] : obj, "DocumentView", child, true);
						else Call(obj, name == "subviews" ? "AddSubview" : name == "items" ? "AddItem" : name == "tableColumns" ? "AddColumn" : "Add", child);
					}
				}
				else if (c.Attribute("key") != null && c.Attribute("id") != null)
				{
					string key = (string)c.Attribute("key");
					SetMember(obj, char.ToUpperInvariant(key[0]) + key.Substring(1), Build(c, ids, created, links), true);
				}
			}
			return obj;
		}

		static nfloat Num(XElement e, string attr) => (nfloat)double.Parse((string)e.Attribute(attr) ?? "0", CultureInfo.InvariantCulture);

		static Type FindType(string customClass, string element)
		{
			if (customClass != null)
			{
				if (types.TryGetValue(customClass, out Type t)) return t;
				var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null); } }).ToList();
				// A custom class is matched first by its Register name and then by a type name
				// deriving from NSObject, and the result is cached in types.
				t = all.FirstOrDefault(x => x.GetCustomAttribute<RegisterAttribute>(false)?.Name == customClass) ?? all.FirstOrDefault(x => x.Name == customClass && typeof(NSObject).IsAssignableFrom(x));
				return types[customClass] = t ?? throw new TypeLoadException("nib class not found: " + customClass);
			}
			if (element == "customObject") return typeof(NSObject);
			if (element == "customView") return typeof(AppKit.NSView);
			// Other elements map to the AppKit type named NS plus the capitalized element name, so
			// button gives NSButton.
			return typeof(NSObject).Assembly.GetType("AppKit.NS" + char.ToUpperInvariant(element[0]) + element.Substring(1)) ?? throw new TypeLoadException("nib element not known: " + element);
		}

		static object Create(Type t)
		{
			ConstructorInfo c = t.GetConstructor(All, null, new[] { typeof(NSCoder) }, null);
			// The coder passed in is empty, so a constructor taking one reads no archived values,
			// and nib attributes arrive only through SetMember afterwards.
			if (c != null) return c.Invoke(new object[] { new NSCoder() });
			c = t.GetConstructor(All, null, new[] { typeof(IntPtr) }, null);
			if (c != null) return c.Invoke(new object[] { IntPtr.Zero });
			return Activator.CreateInstance(t, true);
		}

		static void Call(object obj, string method, params object[] args)
		{
			MethodInfo m = obj.GetType().GetMethods(All).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length
				&& x.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
			m?.Invoke(obj, args);
		}

		static bool Matches(MemberInfo m, string name) => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
			|| m.GetCustomAttribute<ExportAttribute>()?.Selector == name || m.GetCustomAttribute<OutletAttribute>()?.Name == name;

		// Sets the property or field of that name (any visibility, walking base classes); a text value is converted.
		static bool SetMember(object obj, string name, object value, bool onlyIfFits = false)
		{
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				foreach (MemberInfo m in t.GetMembers(All | BindingFlags.DeclaredOnly).Where(x => x is PropertyInfo p && p.CanWrite && p.GetIndexParameters().Length == 0 || x is FieldInfo && !onlyIfFits).OrderBy(x => x is FieldInfo))
				{
					if (!Matches(m, name)) continue;
					Type mt = m is PropertyInfo pi ? pi.PropertyType : ((FieldInfo)m).FieldType;
					object v = value is string s && mt != typeof(string) ? Convert(s, mt) : value;
					if (v == null && value != null || v != null && !mt.IsInstanceOfType(v)) continue;
					if (m is PropertyInfo p2) p2.SetValue(obj, v); else ((FieldInfo)m).SetValue(obj, v);
					return true;
				}
			}
			if (!onlyIfFits) throw new MissingMemberException(obj.GetType().Name, name);
			return false;
		}

		static object Convert(string s, Type t)
		{
			var ci = CultureInfo.InvariantCulture;
			if (t == typeof(bool)) return s == "YES";
			if (t.IsEnum) return Enum.TryParse(t, s, true, out object e) ? e : null;
			if (t == typeof(nfloat)) return double.TryParse(s, NumberStyles.Float, ci, out double d) ? (nfloat)d : null;
			if (t == typeof(nint)) return long.TryParse(s, NumberStyles.Integer, ci, out long l) ? (nint)l : null;
			if (t == typeof(int) || t == typeof(double) || t == typeof(float) || t == typeof(long))
				try { return System.Convert.ChangeType(s, t, ci); } catch (FormatException) { return null; }
			if (t == typeof(NSString)) return new NSString(s);
			return null;
		}
	}
}
